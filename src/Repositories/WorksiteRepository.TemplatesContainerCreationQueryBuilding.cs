/*
 * Reads template worksites, builds filtered worksite queries, and copies one data container's
 * worksite data into another. Template reading loads untracked worksites from the template
 * container with their configurations, units, constraints, assets, reason and status, then maps
 * them to domain objects along with per-worksite quantities. Copying clears the target container,
 * selects source worksites by container id and date range through an expression built at runtime,
 * and runs the clone steps in a fixed order. All added rows are written by a single save at the
 * end.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories
{
    internal partial class WorksiteRepository : IWorksiteRepository
    {
        public async Task<IEnumerable<Worksite>> GetWorksiteTemplates()
        {
            // Each Include of Configurations starts its own ThenInclude path, so every nested
            // branch is loaded. The entities are only mapped and never saved, so they are read
            // without change tracking.
            var worksitesEntities =  await context.Worksites
                .AsNoTracking()
                .Include(c => c.Configurations).ThenInclude(c => c.ConfigurationCustomFields).ThenInclude(cf => cf.CustomFieldSetting)
                .Include(c => c.Configurations).ThenInclude(c => c.Unit)
                .Include(c => c.Configurations).ThenInclude(c => c.Constraint).ThenInclude(c => c.Unit)
                .Include(c => c.Configurations).ThenInclude(c => c.Constraint).ThenInclude(c => c.AssetType)
                .Include(c => c.Configurations).ThenInclude(c => c.Asset).ThenInclude(a => a.AssetType)
                .Include(c => c.Configurations).ThenInclude(c => c.Asset).ThenInclude(c => c.Parent)
                .Include(c => c.Reason)
                .Include(c => c.Status)
                .Where(w => w.DataContainerId == WorksiteConstants.TemplateDataContainerId)
                .ToListAsync();
            // Quantities are computed from the loaded entity list before mapping, so both calls
            // see the same worksites.
            var quantities = GetQuantitiesByWorksiteEntity(worksitesEntities);
            return WorksiteEntityMapping.ToDomain(worksitesEntities, quantities, true);
        }

        public async Task CreateDataContainer(int sourceDataContainerId, int newDataContainerId,
            DateTime? minDate, DateTime? maxDate)
        {
            // The target container is cleared before anything is copied into it.
            await  DeleteDataContainer(newDataContainerId);
            var parameter = Expression.Parameter(typeof(WorksiteEntity));
            // Both sub-filters are built on the same parameter, so AndAlso yields one lambda that
            // EF can translate into SQL.
            var filter = Expression.Lambda<Func<WorksiteEntity, bool>>(
                Expression.AndAlso(GetDataContainerIdFilterExpression(parameter, sourceDataContainerId),
                    GetDateFilterExpression(parameter, minDate, maxDate)),
                parameter);
            var worksites = await context.Worksites.Where(filter).AsNoTracking()
                .ToListAsync();
            // When no source worksite matches, the dependent clone steps are skipped, but assets
            // are still cloned below.
            if (worksites.Any())
            {
                await CloneWorksites(worksites, newDataContainerId, minDate, maxDate);
                await CloneWorksiteHistory(worksites, sourceDataContainerId, newDataContainerId);
                await CloneWorksiteCustomFields(worksites, sourceDataContainerId, newDataContainerId);
                // The configurations returned here are the input for cloning configuration custom
                // fields, so this step must come first.
                var configurations =
                    await CloneConfigurations(worksites, sourceDataContainerId, newDataContainerId, minDate, maxDate);
                await CloneReroutings(worksites, sourceDataContainerId, newDataContainerId, minDate, maxDate);
                if (configurations.Any())
                {
                    await CloneConfigurationCustomFields(configurations, sourceDataContainerId, newDataContainerId);
                }
            }

            await CloneAssets(sourceDataContainerId, newDataContainerId);

            // Clone steps only queue additions, and this one save commits them all together.
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Groups configurations by WorksiteId and gives each worksite a new list. For example,
        /// configurations for A, A and B with worksites A, B and C leave A with two, B with one and
        /// C with an empty list. Custom fields are cut down to the requested ids only when the
        /// criteria lists any.
        /// </summary>
        private static List<WorksiteEntity> AssignConfigurationToWorksite(WorksiteQueryCriteria criteria,
            List<WorksiteEntity> worksites,
            List<ConfigurationEntity> configurations)
        {
            var configurationByWorksiteDictionary = configurations.GroupBy(configuration => configuration.WorksiteId)
                .ToDictionary(g => g.Key, w => new List<ConfigurationEntity>(w));

            // A null id list counts the same as an empty one: no custom field filtering.
            var worksiteCustomFieldRequest = criteria.WorksiteCustomFieldIds?.Any() ?? false;
            
            
            foreach (var worksite in worksites)
            {
                var configurationsForWorksite = new List<ConfigurationEntity>();

                if (configurationByWorksiteDictionary.TryGetValue(worksite.Id,
                        out List<ConfigurationEntity> configurationsFound))
                {
                    configurationsForWorksite.AddRange(configurationsFound);
                }

                worksite.Configurations = configurationsForWorksite;
                if (worksiteCustomFieldRequest && worksite.CustomFields.Any())
                {
                    worksite.CustomFields = worksite.CustomFields
                        .Where(field => criteria.WorksiteCustomFieldIds
                            .Contains(field.CustomFieldSettingId)).ToList();
                }
            }

            return worksites;
        }

        private IQueryable<WorksiteEntity> BuildWorksiteQuery(WorksiteQueryCriteria criteria,
            int dataContainerId)
        {
            // Only active worksites of the given container are eligible.
            var query = context.Worksites.Where(worksite =>
                worksite.IsActive && worksite.DataContainerId == dataContainerId);

            if (criteria.StartDate.HasValue)
            {
                // Together with the end-date check, this keeps worksites whose period overlaps the
                // requested range. For a range of 10 to 20, a worksite running 5 to 12 is kept
                // because 12 ≥ 10 and 5 ≤ 20.
                query = query.Where(worksite => worksite.EndDate >= criteria.StartDate.Value);
            }

            if (criteria.EndDate.HasValue)
            {
                query = query.Where(worksite => worksite.StartDate <= criteria.EndDate.Value);
            }

            // The status filter applies only when the list is non-null and non-empty.
            if (criteria.SystemStatus?.Any() ?? false)
            {
                query = query.Where(worksite => criteria.SystemStatus.Contains(worksite.Status.SystemStatusId));
            }

            return query;
        }

        private async Task CloneConfigurationCustomFields(IEnumerable<ConfigurationEntity> configurations,
            int sourceDataContainerId, int newDataContainerId)
        {
            var parameter = Expression.Parameter(typeof(ConfigurationCustomFieldEntity));
            // Selects custom fields in the source container whose ConfigurationId is among the
            // cloned configurations' ids.
            var filter = Expression.Lambda<Func<ConfigurationCustomFieldEntity, bool>>(
                Expression.AndAlso(GetDataContainerIdFilterExpression(parameter, sourceDataContainerId),
                    GetListFilterExpression<ConfigurationCustomFieldEntity, Guid>(
                        configurations.Select(w => w.Id).ToList(),
                        parameter,
                        e => e.ConfigurationId)),
                parameter);
            var configurationCustomFields = await context.ConfigurationCustomFields.Where(filter).AsNoTracking()
                .ToListAsync();
            // The rows are read untracked, so after DataContainerId is set to the target, adding
            // them queues them as new rows. All other values carry over unchanged. The Select is
            // lazy and runs when AddRangeAsync enumerates it.
            await context.ConfigurationCustomFields.AddRangeAsync(configurationCustomFields.Select(e =>
            {
                e.DataContainerId = newDataContainerId;
                return e;
            }));
        }
    }
}
