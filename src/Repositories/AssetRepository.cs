/*
 * Reads and synchronises the assets of one data container through the Entity Framework context.
 * The read methods share GetQuery, which eager-loads each asset's type and up to four ancestor
 * levels with their types, and they return untracked results mapped to domain objects. Update
 * treats the incoming list as the complete set for the container. It adds unknown ids and
 * overwrites stored ones. It deletes the remaining stored assets after detaching their children
 * and removing their configurations, then saves everything in one SaveChangesAsync call.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class AssetRepository(WorksitesDbContext context) : IAssetRepository
{
    public async Task<IEnumerable<Asset>> GetSelectableAssets(int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        // Selectable assets of other containers are filtered out, and AsNoTracking leaves the
        // returned graph detached from the context.
        return AssetEntityMapping.ToDomain(await GetQuery().Where(a => a.IsSelectable && a.DataContainerId == dataContainerId).AsNoTracking().ToListAsync());
    }

    public async Task<Asset?> GetById(Guid assetId, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        return AssetEntityMapping.ToDomain(await GetQuery().AsNoTracking().FirstOrDefaultAsync(a => a.Id == assetId && a.DataContainerId == dataContainerId));
    }

    /// <summary>
    /// Ancestors above the fourth Parent level are not loaded, so that Parent navigation stays
    /// null; deeper hierarchies need a longer ThenInclude chain.
    /// </summary>
    public IIncludableQueryable<AssetEntity, AssetTypeEntity?> GetQuery()
    {
        return context.Assets
            .Include(a => a.AssetType)
            .Include(a => a.Parent!).ThenInclude(a => a.AssetType)
            .Include(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.AssetType)
            .Include(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.AssetType)
            .Include(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.Parent!).ThenInclude(a => a.AssetType);
    }

    public async Task Update(IEnumerable<Asset> assets, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        List<AssetEntity> assetsEntities = AssetEntityMapping.ToEntities(assets, dataContainerId).ToList();
        // These are loaded with tracking, so FindAsync below returns these same instances from the
        // change tracker and the deletions act on them directly.
        List<AssetEntity> existingAssets = await context.Assets.Where(a => a.DataContainerId == dataContainerId).ToListAsync();

        HashSet<Guid> newAssetsIds = [];
        foreach (var assetEntity in assetsEntities)
        {
            AssetEntity? existingAsset = existingAssets.Find(s => s.Id == assetEntity.Id);
            if (existingAsset == null)
            {
                context.Entry(assetEntity).State = EntityState.Added;
            }
            else
            {
                object? trackedAsset = await context.FindAsync(existingAsset.GetType(), existingAsset.Id, existingAsset.DataContainerId);
                if (trackedAsset != null)
                {
                    // SetValues copies the incoming scalar values onto the tracked instance, and
                    // the Modified state writes every property on save.
                    context.Entry(trackedAsset).CurrentValues.SetValues(assetEntity);
                    context.Entry(trackedAsset).State = EntityState.Modified;
                }
            }

            newAssetsIds.Add(assetEntity.Id);
        }

        // Example: stored ids A, B, C and incoming A, D give D added, A updated, and B and C
        // removed.
        await RemoveAssetsAndProcessReferences([.. existingAssets.Where(m => !newAssetsIds.Contains(m.Id))], existingAssets, dataContainerId);

        await context.SaveChangesAsync();
    }

    private async Task RemoveAssetsAndProcessReferences(AssetEntity[] assetsToRemove, List<AssetEntity> existingAssets, int dataContainerId)
    {
        foreach (var assetEntity in assetsToRemove)
        {
            // Children are looked up among the stored assets only, so their ParentId is cleared
            // even when the incoming list still names the removed parent. A child already marked
            // Deleted stays deleted.
            var children = existingAssets.Where(a => a.ParentId == assetEntity.Id);
            foreach (var child in children)
            {
                object? childExist = await context.FindAsync(child.GetType(), child.Id, dataContainerId);
                if (childExist != null && context.Entry(childExist).State != EntityState.Deleted)
                {
                    var childCanBeUpdated = (AssetEntity)childExist;
                    // Clearing ParentId keeps the child as a root asset instead of deleting it.
                    childCanBeUpdated.ParentId = null;
                    context.Entry(childCanBeUpdated).State = EntityState.Modified;
                }
            }

            var confToRemove = context.Configurations.Where(c => c.DataContainerId == dataContainerId && c.AssetId == assetEntity.Id);
            // RemoveRange enumerates the query, so each removed asset costs one configuration
            // query; the rows are deleted only on save.
            context.Configurations.RemoveRange(confToRemove);
            // assetEntity is the tracked instance from existingAssets, so setting its state is
            // enough for it to be deleted on save.
            context.Entry(assetEntity).State = EntityState.Deleted;
        }
    }
}
