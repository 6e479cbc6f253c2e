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
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal partial class WorksiteRepository : IWorksiteRepository
{
    public async Task<IEnumerable<Worksite>> GetWorksites(DateTime startDate, DateTime endDate, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
       // ToUniversalTime treats a DateTime of Unspecified kind as local time and leaves a Utc
       // value unchanged, so callers passing Unspecified dates get a local-to-UTC shift.
       var utcStartDate = startDate.ToUniversalTime();
       var utcEndDate = endDate.ToUniversalTime();

       // The overlap test keeps a worksite when StartDate <= window end and EndDate >= window
       // start. For a window of the 1st to the 10th, a worksite from the 8th to the 15th passes (8
       // <= 10, 15 >= 1), and one ending exactly on the 1st also passes.
       var worksites = await context.Worksites
           .Where(ws => ws.DataContainerId == dataContainerId)
           .Include(c => c.Configurations).ThenInclude(c => c.Asset).ThenInclude(a => a.AssetType)
           .Include(w => w.Configurations).ThenInclude(c => c.Asset).ThenInclude(c => c.Parent)
           .Include(w => w.Configurations).ThenInclude(c => c.Constraint).ThenInclude(c => c.AssetType)
           .Include(w => w.Configurations).ThenInclude(c => c.Unit)
           .Where(w => w.StartDate <= utcEndDate && w.EndDate >= utcStartDate)
           .Select(w => new WorksiteEntity
           {
               Code = w.Code,
               Description = w.Description,
               CustomReason = w.CustomReason,
               Name = w.Name,
               EndDate = w.EndDate,
               CreationUser = w.CreationUser,
               CreationDate = w.CreationDate,
               Operator = w.Operator,
               OperatorId = w.OperatorId,
               Id = w.Id,
               Reason = w.Reason,
               ReasonId = w.ReasonId,
               StartDate = w.StartDate,
               Status = w.Status,
               StatusId = w.StatusId,
               Configurations = w.Configurations,
               Histories = w.Histories,
               ExternApplication = w.ExternApplication,
               ExternId = w.ExternId,
               IsActive = w.IsActive
           })
           .AsNoTracking()
           .ToListAsync();

        // Quantities are derived from the materialized entity list, so they are computed after the
        // database query completes.
        var quantities = GetQuantitiesByWorksiteEntity(worksites);
        return WorksiteEntityMapping.ToDomain(worksites, quantities, false);
    }

    /// <summary>
    /// Wraps the date bounds and status filter into a WorksiteQueryCriteria; a null status list is
    /// passed through unchanged.
    /// </summary>
    public Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(DateTime startDate, DateTime endDate, List<SystemStatus>? systemStatus = null, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        var criteria = new WorksiteQueryCriteria
        {
            StartDate = startDate,
            EndDate = endDate,
            SystemStatus = systemStatus
        };

        return GetWorksitesWithCustomFields(criteria, dataContainerId);
    }

    public async Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(WorksiteQueryCriteria criteria, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        // BuildWorksiteQuery applies the criteria. The includes load operator, reason, status,
        // reroutings and each custom field with its setting. ConfigureAwait(false) lets the
        // continuation resume on any thread.
        var worksites = await BuildWorksiteQuery(criteria, dataContainerId)
            .Include(w => w.Operator)
            .Include(w => w.Reason)
            .Include(w => w.Status)
            .Include(w => w.Reroutings)
            .Include(w => w.CustomFields).ThenInclude(field => field.CustomFieldSetting)
            .AsNoTracking()
            .ToListAsync()
            .ConfigureAwait(false);

        // Configurations are fetched with the already loaded worksites and then attached. The list
        // returned by AssignConfigurationToWorksite replaces the original one and feeds both the
        // quantities and the mapping.
        var configurations = await GetWorksiteConfigurationAsync(criteria, worksites, dataContainerId);
        worksites = AssignConfigurationToWorksite(criteria, worksites, configurations);

        var quantities = GetQuantitiesByWorksiteEntity(worksites);
        return WorksiteEntityMapping.ToDomain(worksites, quantities, false);
    }

    public async Task<List<RegisteredConstraint>> GetRegisteredConstraints(DateTime startDate, DateTime endDate, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        var utcStartDate = startDate.ToUniversalTime();
        var utcEndDate = endDate.ToUniversalTime();

        // Only configurations that have both a constraint and an asset are kept, using the same
        // UTC overlap test on their worksite. Ordering by StatusId descending puts higher status
        // ids first.
        var configurationEntities = await context.Configurations
            .Where(c => c.Worksite!.DataContainerId == dataContainerId
                && c.Constraint != null && c.Asset != null &&
                c.Worksite!.StartDate <= utcEndDate && c.Worksite.EndDate >= utcStartDate)
            .Include(c => c.Constraint).ThenInclude(c => c!.AssetType)
            .Include(c => c.Asset!).ThenInclude(a => a.AssetType)
            .Include(c => c.Unit)
            .Include(c => c.Worksite).ThenInclude(w => w!.Status)
            .OrderByDescending(c => c.Worksite!.StatusId)
            .AsNoTracking()
            .ToListAsync();

        // AsList produces a List from the mapped sequence to match the return type.
        return ConfigurationEntityMapping.ToRegisteredConstraints(configurationEntities).AsList();
    }
}
