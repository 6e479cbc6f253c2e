/*
 * Helpers for a worksite repository. They look up a configuration or rerouting inside a loaded
 * worksite, and build expression-tree predicates for container, active flag, date overlap and
 * optional list membership. They also load a worksite set's configurations filtered by query
 * criteria, and copy assets, worksites, history rows and configurations into another data
 * container. Each clone reads source rows untracked, rewrites DataContainerId (and clamps dates),
 * then stages the rows with AddRangeAsync; nothing here calls SaveChanges, so the copies reach the
 * database only when the caller saves.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using System.Data;
using System.Linq.Expressions;


namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal partial class WorksiteRepository : IWorksiteRepository
{
    /// <summary>
    /// Iterator method: nothing runs until enumerated, and the exception is raised only after the
    /// whole Configurations list is walked without a match, so a caller that stops at the first
    /// item never reaches it. Every configuration matching both id and container is yielded, so
    /// duplicates come back more than once.
    /// </summary>
    private static IEnumerable<ConfigurationEntity> FindConfigurationInWorksite(WorksiteEntity worksite, Guid configurationId, int dataContainerId)
    {
        var found = false;

        foreach (var configuration in worksite.Configurations)
        {
            if (configuration.Id == configurationId && configuration.DataContainerId == dataContainerId)
            {
                found = true;
                yield return configuration;
            }
        }

        if (found ==  false)
        {
            throw new InvalidOperationException("Worksite doesn't contain configuration");
        }
    }

    private static ReroutingEntity FindReroutingInWorksite(WorksiteEntity worksite, Guid reroutingId, int dataContainerId)
    {
        // List.Find returns the first rerouting matching both id and container, or null when none
        // does.
        var found = worksite.Reroutings.Find(r => r.Id == reroutingId && r.DataContainerId == dataContainerId);

        if (found == null)
        {
            throw new InvalidOperationException("Worksite doesn't contain rerouting");
        }

        return found;
    }

    /// <summary>
    /// Builds entity.DataContainerId == dataContainerId; the property is looked up by name on
    /// whatever parameter is passed, so the clone methods can reuse it for history and
    /// configuration entities that also have an int DataContainerId.
    /// </summary>
    private static BinaryExpression GetDataContainerIdFilterExpression(
        Expression entityParameter,
        int dataContainerId) => Expression.Equal(Expression.Property(entityParameter, nameof(WorksiteEntity.DataContainerId)), Expression.Constant(dataContainerId));

    private static BinaryExpression GetWorksiteIsActiveFilterExpression(
    Expression entityParameter) => Expression.Equal(Expression.Property(entityParameter, nameof(WorksiteEntity.IsActive)), Expression.Constant(true));


    /// <summary>
    /// Builds an overlap test: (end is null || entity.StartDate &lt;= end) &amp;&amp; (start is
    /// null || entity.EndDate &gt;= start). A null bound disables its side. Example: an entity
    /// spanning days 3–6 passes a window of days 5–8, since 3 ≤ 8 and 6 ≥ 5.
    /// </summary>
    private static BinaryExpression GetDateFilterExpression(
        Expression entityParameter,
        DateTime? utcStartDate,
        DateTime? utcEndDate)
    {
        // The bounds and null are converted to DateTime? so each Equal compares operands of the
        // same type; the OrElse short-circuit means .Value is only reached when the bound is
        // present.
        var nullParameter = Expression.Constant(null);
        var utcEndDateCheck = Expression.Convert(Expression.Constant(utcEndDate), typeof(DateTime?));
        var utcStartDateCheck = Expression.Convert(Expression.Constant(utcStartDate), typeof(DateTime?));
        var convertedNull = Expression.Convert(nullParameter, typeof(DateTime?));

        return Expression.AndAlso(Expression.OrElse(
            Expression.Equal(utcEndDateCheck, convertedNull),
            Expression.LessThanOrEqual(Expression.Property(entityParameter, nameof(WorksiteEntity.StartDate)), Expression.Property(utcEndDateCheck, nameof(Nullable<DateTime>.Value)))),
            Expression.OrElse(
            Expression.Equal(utcStartDateCheck, convertedNull),
                Expression.GreaterThanOrEqual(Expression.Property(entityParameter, nameof(WorksiteEntity.EndDate)), Expression.Property(utcStartDateCheck, nameof(Nullable<DateTime>.Value)))));
    }

    /// <summary>
    /// Returns list == null || list.Count == 0 || list.Contains(propertyGetter(item)), so a null or
    /// empty list filters nothing out.
    /// </summary>
    private static Expression GetListFilterExpression<TE, TP>(
        List<TP> list,
        Expression item,
        Expression<Func<TE, TP>> propertyGetter)
    {
        var nullParameter = Expression.Constant(null);
        var listType = typeof(List<>).MakeGenericType(typeof(TP));
        var convertedList = Expression.Convert(Expression.Constant(list), listType);

        var listIsNull = Expression.Equal(convertedList, nullParameter);
        var listIsEmpty = Expression.Equal(Expression.Property(convertedList, nameof(List<TP>.Count)), Expression.Constant(0));
        var listContains = Expression.Call(convertedList, nameof(List<TP>.Contains), null, Expression.Invoke(propertyGetter, item));

        return Expression.OrElse(listIsNull, Expression.OrElse(listIsEmpty, listContains));
    }

    /// <summary>
    /// Loads configurations of the given worksites in one data container, narrowed by the
    /// criteria's assets, asset type labels and date range, with related asset, constraint, unit
    /// and custom field data included and change tracking off.
    /// </summary>
    private async Task<List<ConfigurationEntity>> GetWorksiteConfigurationAsync(WorksiteQueryCriteria criteria, IEnumerable<WorksiteEntity> worksites, int dataContainerId)
    {
        var worksiteIds = worksites.Select(w => w.Id);

        var configQuery = context.Configurations.Where(configuration => configuration.DataContainerId == dataContainerId
                        && worksiteIds.Contains(configuration.WorksiteId));

        // A null or empty criteria list skips that filter rather than matching nothing.
        if (criteria.AssetIds?.Any() == true)
        {
            configQuery = configQuery.Where(configuration => criteria.AssetIds.Contains(configuration.AssetId));
        }

        if (criteria.AssetTypes?.Any() == true)
        {
            configQuery = configQuery.Where(configuration => configuration.Asset != null && configuration.Asset.AssetType != null && criteria.AssetTypes.Contains(configuration.Asset.AssetType.Label));
        }

        // Same overlap rule as GetDateFilterExpression: a configuration is kept when it ends on or
        // after the start and starts on or before the end.
        if (criteria.StartDate != null)
        {
            var minDate = criteria.StartDate.Value;
            configQuery = configQuery.Where(configuration => configuration.EndDate >= minDate);
        }

        if (criteria.EndDate != null)
        {
            var maxDate = criteria.EndDate.Value;
            configQuery = configQuery.Where(configuration => configuration.StartDate <= maxDate);
        }

        var configurations = await configQuery.Include(conf => conf.Asset).ThenInclude(asset => asset.AssetType)
            .Include(conf => conf.Constraint).ThenInclude(constraint => constraint.AssetType)
            .Include(conf => conf.Unit)
            .Include(conf => conf.ConfigurationCustomFields)
            .ThenInclude(field => field.CustomFieldSetting)
            .AsNoTracking().ToListAsync().ConfigureAwait(false);

        // Custom-field selection runs in memory after loading and trims each configuration's field
        // list instead of dropping configurations, so a configuration with no matching field is
        // still returned with an empty list.
        if (criteria.ConfigurationCustomFieldIds?.Any() == true)
        {
            foreach (var config in configurations)
            {
                config.ConfigurationCustomFields = config.ConfigurationCustomFields?
                    .Where(field => field.CustomFieldSetting != null && criteria.ConfigurationCustomFieldIds.Contains(field.CustomFieldSetting.Id)).ToList();
            }
        }

        return configurations;
    }

    private async Task CloneAssets(int sourceDataContainerId, int newDataContainerId)
    {
        var assets = await context.Assets.Where(e => e.DataContainerId == sourceDataContainerId).AsNoTracking().ToListAsync();

        // The Select lambda runs while AddRangeAsync enumerates it, moving each read asset into
        // the new container before it is staged for insert.
        await context.Assets.AddRangeAsync(assets.Select(e =>
        {
            e.DataContainerId = newDataContainerId;

            return e;
        }));
    }

    /// <summary>
    /// Mutates the passed worksite instances in place, then stages them for insert. Dates are
    /// clamped into the window: a worksite spanning days 2–10 with minDate day 5 and maxDate day 8
    /// becomes days 5–8.
    /// </summary>
    private async Task CloneWorksites(IEnumerable<WorksiteEntity> worksites, int newDataContainerId, DateTime? minDate, DateTime? maxDate)
    {

        await context.Worksites.AddRangeAsync(worksites.Select(e =>
        {
            e.DataContainerId = newDataContainerId;
            if (minDate.HasValue)
            {
                if (e.StartDate < minDate.Value)
                {
                    e.StartDate = minDate.Value;
                }
            }
            if (maxDate.HasValue)
            {
                if (e.EndDate > maxDate.Value)
                {
                    e.EndDate = maxDate.Value;
                }
            }
            return e;
        }));
    }

    private async Task CloneWorksiteHistory(IEnumerable<WorksiteEntity> worksites, int sourceDataContainerId, int newDataContainerId)
    {
        var paramEntity = Expression.Parameter(typeof(WorksiteHistoryEntity));

        // Predicate: DataContainerId == source && (worksite id list empty || list contains
        // WorksiteId); an empty worksite set therefore copies every history row of the source
        // container.
        var filter = Expression.Lambda<Func<WorksiteHistoryEntity, bool>>(
            Expression.AndAlso(GetDataContainerIdFilterExpression(
                paramEntity,
                sourceDataContainerId),
            GetListFilterExpression(
                worksites.Select(w=>w.Id).ToList(),
                paramEntity,
                (WorksiteHistoryEntity e) => e.WorksiteId))
            , paramEntity);

        var worksiteHistories = await context.WorksitesHistory.Where(filter).AsNoTracking().ToListAsync();

        await context.WorksitesHistory.AddRangeAsync(worksiteHistories.Select(e =>
        {
            // Resetting Id to its default lets the copy be inserted as a new row with its own key
            // instead of reusing the source row's key.
            e.Id = default;
            e.DataContainerId = newDataContainerId;

            return e;
        }));
    }

    private async Task<IEnumerable<ConfigurationEntity>> CloneConfigurations(IEnumerable<WorksiteEntity> worksites, int sourceDataContainerId, int newDataContainerId, DateTime? minDate, DateTime? maxDate)
    {
        var paramEntity = Expression.Parameter(typeof(ConfigurationEntity));

        // Combines worksite membership, the source container and the date overlap with
        // minDate/maxDate, so only configurations touching the clone window are copied.
        var filter = Expression.Lambda<Func<ConfigurationEntity, bool>>(
            Expression.AndAlso(
                GetListFilterExpression(
                worksites.Select(w => w.Id).ToList(),
                paramEntity,
                (ConfigurationEntity e) => e.WorksiteId),
                Expression.AndAlso(
                    GetDataContainerIdFilterExpression(paramEntity, sourceDataContainerId),
                    GetDateFilterExpression(paramEntity, minDate, maxDate)
                    )
                ), paramEntity);

        var configurations = await context.Configurations.Where(filter).AsNoTracking().ToListAsync();

        await context.Configurations.AddRangeAsync(configurations.Select(e =>
        {
            e.DataContainerId = newDataContainerId;
            if (minDate.HasValue)
            {
                if (e.StartDate < minDate.Value)
                {
                    e.StartDate = minDate.Value;
                }
            }
            if (maxDate.HasValue)
            {
                if (e.EndDate > maxDate.Value)
                {
                    e.EndDate = maxDate.Value;
                }
            }
            return e;
        }));

        // Returns the same instances that were staged, now carrying the new container id and
        // clamped dates.
        return configurations; 
    }
}
