/*
 * Reads units from the worksites database context and saves a full replacement set of units,
 * mapping between entities and domain objects. Update maps the incoming units and loads the stored
 * ones without tracking. ReferentialDataHandler then adds or updates them, stored units missing
 * from the input are deleted unless a configuration still references them, and one
 * SaveChangesAsync commits all changes.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class UnitRepository(WorksitesDbContext context) : IUnitRepository
{
    public async Task<IEnumerable<Unit>> GetUnits()
    {
        return UnitEntityMapping.ToDomain(await GetUnitsEntities());
    }

    public async Task<Unit> GetById(int? unitId)
    {
        return UnitEntityMapping.ToDomain(await context.Units
            .AsNoTracking().FirstOrDefaultAsync(u => u.Id == unitId));
    }

    public async Task Update(IEnumerable<Unit> units)
    {
        var unitsEntities = UnitEntityMapping.ToEntities(units).ToList();
        var existingUnits = (await GetUnitsEntities()).ToList();

        var referentialDataHandler = new ReferentialDataHandler<int>(context, unitsEntities, existingUnits);
        referentialDataHandler.AddOrUpdateReferentialData();

        // This must run before SaveChangesAsync so that deletions commit together with the
        // additions and updates.
        await RemoveUnitsNotLinkedToWorksiteConfiguration(unitsEntities, existingUnits);

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Gets the units entities.
    /// </summary>
    private async Task<IEnumerable<UnitEntity>> GetUnitsEntities()
    {
        return await context.Units
            .AsNoTracking().ToListAsync();
    }

        /// <summary>
        /// Removes the units not linked to worksite configuration.
        /// </summary>
        /// <param name="units">The units.</param>
        /// <param name="existingUnits">The existing units.</param>
        private async Task RemoveUnitsNotLinkedToWorksiteConfiguration(IEnumerable<UnitEntity> units, IEnumerable<UnitEntity> existingUnits)
        {
            var remainingIds = units.Select(c => c.Id);
            // Example: input ids {1, 2} against stored {1, 2, 3} make unit 3 a candidate for
            // removal.
            var unitsToRemove = existingUnits.Where(m => !remainingIds.Contains(m.Id));

            // Collects the ids of candidates that a configuration still references, so those units
            // are kept.
            var unitsLinkedToWorksiteConfiguration = await context.Configurations.Where(c => c.UnitId != null && unitsToRemove.Select(u => u.Id).Contains((int)c.UnitId)).Select(c => c.UnitId).ToListAsync();

            // The untracked entities are attached by RemoveRange and marked Deleted.
            context.RemoveRange(unitsToRemove.Where(s => !unitsLinkedToWorksiteConfiguration.Contains(s.Id)));
        }
}
