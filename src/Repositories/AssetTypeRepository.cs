/*
 * Reads asset types and replaces the stored set with an incoming one. Update hands the incoming
 * and stored lists to ReferentialDataHandler. It then marks for deletion each stored type missing
 * from the incoming list, unless an asset or constraint still points to it, and saves once.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class AssetTypeRepository(WorksitesDbContext context) : IAssetTypeRepository
{
    public async Task<IEnumerable<AssetType>> GetAssetTypesLinkedToSelectableAssets()
    {
        // Projecting the type columns and applying Distinct returns each type once even when
        // several selectable assets share it.
        return AssetTypeMapping.ToDomain(await context.Assets.Where(a => a.IsSelectable && a.AssetType != null)
            .Select(a => new AssetTypeEntity { Id = a.AssetType!.Id, Label = a.AssetType.Label, AssetCode = a.AssetType.AssetCode, CssClassIcon = a.AssetType.CssClassIcon }).AsNoTracking().Distinct().ToListAsync());
    }

    public async Task<IEnumerable<AssetType?>> GetAssetTypes()
    {
        return AssetTypeMapping.ToDomain(await context.AssetTypes.AsNoTracking().ToListAsync());
    }

    public async Task Update(IEnumerable<AssetType?> assetTypes)
    {
        List<AssetTypeEntity> assetTypesEntities = AssetTypeMapping.ToEntities(assetTypes).ToList();
        // These are read without tracking, so the types removed later are attached and marked
        // Deleted by RemoveRange instead of being taken from the tracker.
        List<AssetTypeEntity> existingAssetTypes = await context.AssetTypes.AsNoTracking().ToListAsync();

        ReferentialDataHandler<int> referentialDataHandler = new(context, assetTypesEntities, existingAssetTypes);
        referentialDataHandler.AddOrUpdateReferentialData();

        await RemoveAssetTypesNotLinkedToAssetOrConstraint(assetTypesEntities, existingAssetTypes);

        await context.SaveChangesAsync();
    }

    private async Task RemoveAssetTypesNotLinkedToAssetOrConstraint(IEnumerable<AssetTypeEntity> assetTypes, IEnumerable<AssetTypeEntity> existingAssetTypes)
    {
        var remainingIds = assetTypes.Select(c => c.Id);
        var assetTypesToRemove = existingAssetTypes.Where(m => !remainingIds.Contains(m.Id));

        List<int?> assetTypesLinkedToAsset = await context.Assets.Where(c => c.AssetTypeId != null && assetTypesToRemove.Select(u => u.Id).Contains(c.AssetTypeId.Value)).Select(c => c.AssetTypeId).ToListAsync();
        List<int> assetTypesLinkedToConstraint = await context.Constraints.Where(c => assetTypesToRemove.Select(u => u.Id).Contains(c.AssetTypeId)).Select(c => c.AssetTypeId).ToListAsync();

        // Example: stored 1, 2, 3, incoming 1, and an asset using type 2 give only type 3 removed;
        // type 2 stays stored although it is absent from the incoming list.
        context.RemoveRange(assetTypesToRemove
            .Where(s => !assetTypesLinkedToAsset.Contains(s.Id)
                        && !assetTypesLinkedToConstraint.Contains(s.Id)));
    }
}
