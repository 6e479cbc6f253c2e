/*
 * Copies the reroutings and worksite custom fields of a set of worksites from one data container
 * into another. It also removes assets that are no longer referenced in the template data
 * container. Each clone reads the matching rows untracked, points them at the new container and
 * queues them as inserts. Nothing is saved here, so the writes happen on a later save of the
 * shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal partial class WorksiteRepository : IWorksiteRepository
{
    #region Declarations

    private async Task CloneReroutings(
        IEnumerable<WorksiteEntity> worksites,
        int sourceDataContainerId,
        int newDataContainerId,
        DateTime? minDate,
        DateTime? maxDate)
    {
        var param = Expression.Parameter(typeof(ReroutingEntity));
        // The worksite, container and date conditions are combined as an expression tree so that
        // Entity Framework can translate the filter into the query.
        var filter = Expression.Lambda<Func<ReroutingEntity, bool>>(Expression.AndAlso(
            GetListFilterExpression(worksites.Select(w => w.Id).ToList(), param, (ReroutingEntity e) => e.WorksiteId),
            Expression.AndAlso(
                GetDataContainerIdFilterExpression(param, sourceDataContainerId),
                GetDateFilterExpression(param, minDate, maxDate))), param);

        // Because the rows are loaded without tracking, changing them and adding them queues new
        // Added entries rather than modifications of the source rows.
        var entities = await context.Reroutings.Where(filter).AsNoTracking().ToListAsync();

        // The projection is lazy, so each entity is retargeted and clamped as AddRangeAsync
        // enumerates it.
        await context.Reroutings.AddRangeAsync(entities.Select(e =>
        {
            e.DataContainerId = newDataContainerId;
            // Cloned periods are clipped to the requested window: with a window of days 10 to 20,
            // a rerouting running from day 5 to day 25 is copied as day 10 to day 20.
            if (minDate.HasValue && e.StartDate < minDate.Value)
                e.StartDate = minDate.Value;
            if (maxDate.HasValue && e.EndDate > maxDate.Value)
                e.EndDate = maxDate.Value;

            return e;
        }));
    }

    private async Task CloneWorksiteCustomFields(
        IEnumerable<WorksiteEntity> worksites,
        int sourceDataContainerId,
        int newDataContainerId)
    {
        var param = Expression.Parameter(typeof(WorksiteCustomFieldEntity));
        var filter =
            Expression.Lambda<Func<WorksiteCustomFieldEntity, bool>>(Expression.AndAlso(
                GetDataContainerIdFilterExpression(param, sourceDataContainerId),
                GetListFilterExpression(worksites.Select(w => w.Id).ToList(), param,
                    (WorksiteCustomFieldEntity e) => e.WorksiteId)), param);

        var entities = await context.WorksiteCustomFields.Where(filter).AsNoTracking().ToListAsync();

        await context.WorksiteCustomFields.AddRangeAsync(entities.Select(e =>
        {
            e.DataContainerId = newDataContainerId;
            return e;
        }));
    }
    private void PurgeAssetsIfTemplateDataContainer(int dataContainerId, params Guid[] removedConfigurationIds)
    {
        // Only the template container is purged; any other container returns at once.
        if (dataContainerId != WorksiteConstants.TemplateDataContainerId)
            return;

        // Counts stored configurations, leaving out those being removed by the caller.
        var usedAssetIds = new HashSet<Guid>(context.Configurations
            .Where(c => c.DataContainerId == dataContainerId && !removedConfigurationIds.Contains(c.Id))
            .Select(a => a.AssetId));
        // A configuration changed in this context counts with its new asset, not the stored one.
        usedAssetIds.AddRange(context.ChangeTracker.Entries<ConfigurationEntity>()
            .Where(e => e.State != EntityState.Deleted && e.Entity.DataContainerId == dataContainerId)
            .Select(e => e.Entity.AssetId));

        // Assets on the paths returned for the used assets are kept as well.
        usedAssetIds.AddRange(context.GetAssetPath(dataContainerId, usedAssetIds).SelectMany(p => p));

        var assets = context.Assets
            .Where(a => a.DataContainerId == dataContainerId && !usedAssetIds.Contains(a.Id)).ToDictionary(a => a.Id);
        context.Assets.RemoveRange(assets.Values);
    }

    private void AddWorksiteCustomFields(IEnumerable<WorksiteCustomFieldEntity> customFields)
    {
        // Setting the state directly marks each entity for insertion, whatever its key value.
        foreach (var customField in customFields)
            context.Entry(customField).State = EntityState.Added;
    }

    #endregion
}
