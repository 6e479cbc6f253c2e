/*
 * Reads constraints together with their asset type, and brings the stored constraints in line with
 * an incoming list. Update maps the list to entities and loads the existing constraints untracked.
 * ReferentialDataHandler then adds or updates entries, and stored constraints missing from the
 * list are removed unless a worksite configuration still references them. One SaveChangesAsync
 * call writes all of it.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class ConstraintRepository : IConstraintRepository
{
    private readonly WorksitesDbContext context;

    public ConstraintRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    public async Task<IEnumerable<Constraint>> GetConstraintsByAssetTypeId(int assetTypeId)
    {
        // AssetType is included so the filter and the mapping can read it, and the results are
        // untracked.
        return ConstraintEntityMapping.ToDomain(await context.Constraints
            .Include(c => c.AssetType)
            .Where(c => c.AssetType!.Id == assetTypeId)
            .AsNoTracking()
            .ToListAsync());
    }

    /// <summary>
    /// A null constraintId matches no row, so FirstOrDefaultAsync passes null to the mapping.
    /// </summary>
    public async Task<Constraint?> GetById(int? constraintId)
    {
        return ConstraintEntityMapping.ToDomain(await context.Constraints
            .Include(c => c.AssetType)
            .AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == constraintId));
    }

    public async Task Update(IEnumerable<Constraint> constraints)
    {
        var constraintEntities = ConstraintEntityMapping.ToEntities(constraints).ToList();
        // Untracked, so these are detached instances, and RemoveRange attaches the ones it is
        // given in the Deleted state.
        var existingConstraints = await context.Constraints
            .AsNoTracking()
            .ToListAsync();
        var referentialDataHandler = new ReferentialDataHandler<int>(context, constraintEntities, existingConstraints);
        referentialDataHandler.AddOrUpdateReferentialData();
        // Example: stored ids 1, 2 and 3 with incoming ids 1 and 3 make 2 a candidate. It stays if
        // a configuration has ConstraintId 2 and is deleted otherwise.
        await RemoveConstraintsNotLinkedToWorksiteConfiguration(constraintEntities, existingConstraints);
        await context.SaveChangesAsync();
    }

    private async Task RemoveConstraintsNotLinkedToWorksiteConfiguration(
        IEnumerable<ConstraintEntity> constraints,
        IEnumerable<ConstraintEntity> existingConstraints)
    {
        var remainingIds = constraints.Select(c => c.Id);
        var constraintsToRemove = existingConstraints.Where(m => !remainingIds.Contains(m.Id));
        // Fetches only the ConstraintId values of configurations that point at a removal
        // candidate.
        var constraintsLinkedToWorksiteConfiguration = await context.Configurations
            .Where(c => constraintsToRemove.Select(u => u.Id).Contains(c.ConstraintId))
            .Select(c => c.ConstraintId)
            .ToListAsync();

        context.RemoveRange(constraintsToRemove.Where(s => !constraintsLinkedToWorksiteConfiguration.Contains(s.Id)));
    }
}
