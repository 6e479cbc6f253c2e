/*
 * Reads, deletes and copies worksite rows that are grouped by data container id, all through the
 * repository's shared EF Core context. GetApplicationWorksites loads one external application's
 * worksites from the default container, with their related data, and maps them to domain objects
 * along with computed quantities. DeleteDataContainer queues removal of a non-default container's
 * rows from seven sets and commits them in one save. CreateWorksiteTemplate copies an existing
 * worksite into the template container and returns the saved copy mapped as a domain worksite.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Lordetro.Aquadvanced.Worksites.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories
{
    internal partial class WorksiteRepository : IWorksiteRepository
    {
        /// <summary>
        /// A worksite is returned only if it lies entirely inside the window. For example, with a
        /// window from day 1 to day 31, a worksite running from day 20 to day 35 is excluded
        /// because its end date falls after endDate.
        /// </summary>
        public async Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName, DateTime startDate, DateTime endDate)
        {
            // Each Configurations branch repeats its Include because a ThenInclude chain follows
            // one navigation path. AsNoTracking fits because the loaded entities are only read and
            // mapped here.
            var entities = await context.Worksites.Where(w => w.DataContainerId == WorksiteConstants.DefaultDataContainerId)
                                                  .Include(w => w.Operator)
                                                  .Include(w => w.Reason)
                                                  .Include(w => w.Status)
                                                  .Include(w => w.CustomFields).ThenInclude(c => c.CustomFieldSetting)
                                                  .Include(w => w.Configurations).ThenInclude(c => c.Asset).ThenInclude(a => a.AssetType)
                                                  .Include(w => w.Configurations).ThenInclude(c => c.Asset).ThenInclude(c => c.Parent)
                                                  .Include(w => w.Configurations).ThenInclude(c => c.Constraint).ThenInclude(c => c.AssetType)
                                                  .Include(w => w.Configurations).ThenInclude(c => c.Unit)
                                                  .Include(w => w.Configurations).ThenInclude(c => c.ConfigurationCustomFields).ThenInclude(cf => cf.CustomFieldSetting)
                                                  .Where(w => w.ExternApplication == applicationName)
                                                  .Where(w => w.StartDate >= startDate && w.EndDate <= endDate)
                                                  .AsNoTracking()
                                                  .ToListAsync();

			var quantities = GetQuantitiesByWorksiteEntity(entities);
            // The mapping flag is false here, while the template path passes true.
            return WorksiteEntityMapping.ToDomain(entities, quantities, false);
        }

        public async Task DeleteDataContainer(int dataContainerId)
        {
            // The default container can never be deleted, so a caller cannot wipe the main
            // worksite data through this method.
            if (dataContainerId == WorksiteConstants.DefaultDataContainerId)
                throw new ArgumentException($"Data container with id {WorksiteConstants.DefaultDataContainerId} cannot be deleted");
            // Each RemoveRange only marks the matched rows for deletion. Nothing is deleted until
            // the single SaveChangesAsync, so dependent rows and their worksites are committed in
            // one save.
            context.WorksitesHistory.RemoveRange(context.WorksitesHistory.Where(e => e.DataContainerId == dataContainerId));
            context.ConfigurationCustomFields.RemoveRange(context.ConfigurationCustomFields.Where(e => e.DataContainerId == dataContainerId));
            context.WorksiteCustomFields.RemoveRange(context.WorksiteCustomFields.Where(e => e.DataContainerId == dataContainerId));
            context.Configurations.RemoveRange(context.Configurations.Where(e => e.DataContainerId == dataContainerId));
            context.Reroutings.RemoveRange(context.Reroutings.Where(e => e.DataContainerId == dataContainerId));
            context.Assets.RemoveRange(context.Assets.Where(e => e.DataContainerId == dataContainerId));
            context.Worksites.RemoveRange(context.Worksites.Where(e => e.DataContainerId == dataContainerId));
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// dataContainerId selects the container to copy from. The copy always goes into the
        /// template container.
        /// </summary>
        public async Task<Worksite> CreateWorksiteTemplate(Guid worksiteId, string userName, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
        {
			WorksiteEntity existingWorksite = await GetEntityById(worksiteId, dataContainerId);
			// A missing source throws before anything is added to the context.
			if (existingWorksite == null) throw new InvalidOperationException("Worksite not found");
            
            // Only the fields listed here are copied. Reason and Status are looked up by id in the
            // context. Reason stays null when the source has no ReasonId.
            var newWorksite = new WorksiteEntity()
            {
                Configurations = TranslateTemplateConfigurationEntities(existingWorksite.Configurations, dataContainerId).ToList(),
                CreationDate = ThreadContext.UtcNow,
                CreationUser = userName,
                CustomReason = existingWorksite.CustomReason,
                DataContainerId = WorksiteConstants.TemplateDataContainerId,
                EndDate = existingWorksite.EndDate,
                Name = existingWorksite.Name,
                Reason = existingWorksite.ReasonId.HasValue ? await context.Reasons.FindAsync(existingWorksite.ReasonId) : null,
                Status = await context.Status.FindAsync(existingWorksite.StatusId),
                StartDate = existingWorksite.StartDate
            };

            context.Worksites.Add(newWorksite);
            // The quantities are computed after the save, from the entity just inserted.
            await context.SaveChangesAsync();

			var quantities = GetQuantitiesByWorksiteEntity(newWorksite);

            return WorksiteEntityMapping.ToDomain(newWorksite, quantities, true);
        }
    }
}
