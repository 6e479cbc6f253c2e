/*
 * Supports the worksite repository with four helpers: loading the quantities that configuration
 * constraints refer to, listing the configurations whose date range overlaps a window, converting
 * a configuration value from its quantity's display unit, and marking a worksite inactive.
 * GetQuantitiesByWorksiteEntity returns a dictionary of the shape ConvertValueFromDisplayUnit
 * takes. The date query reads without tracking. ForceWorksiteToInactive changes a tracked entity,
 * so a later save must persist it.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using System.Linq.Expressions;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal partial class WorksiteRepository : IWorksiteRepository
{
        private Dictionary<Guid, Quantity> GetQuantitiesByWorksiteEntity(List<WorksiteEntity>? worksites)
        {
            // A null list gives an empty dictionary rather than null.
            if (worksites == null)
                return [];

            var configurations = worksites.SelectMany(worksite => worksite.Configurations);
            // Configurations without a constraint or quantity are dropped; repeated ids do no harm
            // because they are only used with Contains.
            var quantityIdsInWorksite = configurations
                .Select(configuration => configuration.Constraint?.QuantityId)
                .Where(quantityId => quantityId != null)
                .Cast<Guid>()
                .ToArray();

            // Quantities come from the in-memory entity store, not the database, keyed by Id.
            return entityStore.Entities.OfType<Quantity>()
                .Where(quantity => quantityIdsInWorksite.Contains(quantity.Id))
                .ToDictionary(quantityInWorksite => quantityInWorksite.Id, c => c);
        }

        private async Task<List<RegisteredConstraint>> GetWorksitesConfigurationsWithinDatesAsync(int dataContainerId, DateTime startDate, DateTime endDate)
        {
            // Stored dates are compared in UTC, so the window bounds are converted first.
            var configurationUtcStartDate = startDate.ToUniversalTime();
            var configurationUtcEndDate = endDate.ToUniversalTime();
            // A configuration overlaps when it starts on or before the window end and ends on or
            // after the window start; UtcMinValue and UtcMaxValue mark open ends. With a window of
            // 10 to 20 January, 15 January to 1 March matches, while one starting 21 January does
            // not.
            return await context.Worksites
                .Where(ws => ws.DataContainerId == dataContainerId)
                .Include(w => w.Configurations)
                .Where(wo => wo.Configurations
                    .Any(c => (c.StartDate == DateTimeHelper.UtcMinValue || c.StartDate <= configurationUtcEndDate)
                              && (c.EndDate == DateTimeHelper.UtcMaxValue || c.EndDate >= configurationUtcStartDate)))
                .SelectMany(w => w.Configurations.AsQueryable()
                    .Where(c => (c.StartDate == DateTimeHelper.UtcMinValue || c.StartDate <= configurationUtcEndDate)
                                && (c.EndDate == DateTimeHelper.UtcMaxValue || c.EndDate >= configurationUtcStartDate)), (wo, config) => new RegisteredConstraint
                {
                    WorksiteCode = wo.Code,
                    WorksiteName = wo.Name,
                    WorksiteEndDate = wo.EndDate,
                    WorksiteStartDate = wo.StartDate,
                    WorksiteId = wo.Id,
                    WorksiteIsActive = wo.IsActive,
                    AssetId = config.AssetId,
                    ConfigurationId = config.Id,
                    ConfigurationStartDate = config.StartDate,
                    ConfigurationEndDate = config.EndDate,
                    ConstraintId = config.ConstraintId,
                    ConstraintValue = config.Value,
                    ConstraintLabel = config.Constraint.Label,
                    ConfigurationLabel = config.Label,
                    ConstraintConflictGroupID = config.Constraint.ConstraintConflictGroupID,
                })
                .AsNoTracking()
                .ToListAsync();
        }

        private static void ConvertValueFromDisplayUnit(ConfigurationEntity configuration, Dictionary<Guid, Quantity> quantityByQuantityId)
        {
            // With no matching key, or a null constraint, the default pair gives a null quantity
            // and the value is left unchanged.
            var quantity = quantityByQuantityId.FirstOrDefault(c => configuration.Constraint?.QuantityId == c.Key).Value;
            if (quantity != null)
            {
                // The conversion works on double and is cast back to decimal.
                configuration.Value = (decimal?)quantity.ConvertFromDisplayUnit((double?)configuration.Value);
            }
        }

        private void ForceWorksiteToInactive(WorksiteEntity worksiteEntity, bool forceWorksiteToInactive)
        {
            // The inactive check runs only when forcing is requested.
            if (!forceWorksiteToInactive) return;
            if (!worksiteEntity.IsActive)
                throw new InvalidOperationException("Worksite is already inactive");
            worksiteEntity.IsActive = false;
            // Flags only IsActive as modified so the update writes that column.
            context.Entry(worksiteEntity).Property(x => x.IsActive).IsModified = true;
        }
}
