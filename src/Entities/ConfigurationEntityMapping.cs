using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Configuration entity EF mapper.
/// </summary>
internal static class ConfigurationEntityMapping
{
    /// <summary>
    /// Converts a ConfigurationEntity EF entity to the Configuration domain type.
    /// </summary>
    /// <param name="configurationEntity">The <see cref="ConfigurationEntity"/> instance.</param>
    /// <returns>The <see cref="Configuration"/> instance.</returns>
    public static Configuration ToDomain(this ConfigurationEntity configurationEntity, Dictionary<Guid, Quantity> quantities)
    {
        // A null entity maps to null before the quantities dictionary is touched.
        if (configurationEntity == null)
        {
            return null;
        }

        // The constraint's unit takes precedence over the configuration's own unit. The
        // configuration unit is used only when the constraint, or its unit, is absent.
        var configuration = new Configuration(configurationEntity.StartDate,
                                              configurationEntity.EndDate,
                                              configurationEntity.Asset.ToDomain(),
                                              configurationEntity.Label,
                                              configurationEntity.Constraint?.ToDomain())
        {
            Id = configurationEntity.Id,
            Label = configurationEntity.Label,
            Value = configurationEntity.Value,
            Unit = configurationEntity.Constraint?.Unit?.ToDomain() ?? configurationEntity.Unit.ToDomain(),
        };

        // Conversion happens only when the constraint has a QuantityId that is present in the
        // dictionary. The dictionary must be non-null whenever a constraint with a QuantityId is
        // mapped, because TryGetValue is called on it.
        if (configurationEntity.Constraint?.QuantityId is Guid quantityId && quantities.TryGetValue(quantityId, out var quantity))
        {
            // A null entry in the dictionary leaves the stored value and the unit label unchanged.
            if (quantity is not null)
            {
                (var value, var label) = quantity.GetConvertedDisplayValueAndUnitLabel((double?)configuration.Value);
                // The value round-trips through double for the conversion and back to decimal.
                // This can change digits beyond double precision, and it replaces the stored value
                // with the display value.
                configuration.QuantityUnitLabel = label;
                configuration.Value = (decimal?)value;
            }
        }

        // A null collection leaves CustomFields as the domain default rather than an empty list.
        if (configurationEntity.ConfigurationCustomFields != null)
        {
            // ToList forces the lazy conversion immediately, so the domain object does not depend
            // on the entity later.
            configuration.CustomFields = configurationEntity.ConfigurationCustomFields.ToDomain().ToList();
        }

        return configuration;
    }

    /// <summary>
    /// Converts a Configuration domain type to the Configuration EF entity type.
    /// </summary>
    /// <param name="configuration">The <see cref="Configuration"/> instance.</param>
    /// <returns>The <see cref="ConfigurationEntity"/> instance.</returns>
    public static ConfigurationEntity ToEntity(this Configuration configuration, Guid worksiteId, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        // The Id is computed before the null check, so the same value is stamped on every custom
        // field entity below.
        var configurationId = configuration?.Id ?? Guid.Empty;

        if (configuration is not null)
        {
            // The asset and the custom fields inherit dataContainerId. A null constraint maps to
            // a null Constraint and a ConstraintId of 0. Unit and Constraint navigations are set
            // alongside their foreign keys.
            return new ConfigurationEntity
            {
                Id = configurationId,
                DataContainerId = dataContainerId,
                StartDate = configuration.StartDate,
                EndDate = configuration.EndDate,
                Asset = configuration.Asset.ToEntity(dataContainerId),
                AssetId = configuration.Asset?.Id ?? Guid.Empty,
                Label = configuration.Label,
                Value = configuration.Value,
                Unit = configuration.Unit.ToEntity(),
                UnitId = configuration.Unit?.Id,
                Constraint = configuration.Constraint.ToEntity(),
                ConstraintId = configuration.Constraint?.Id ?? 0,
                WorksiteId = worksiteId,
                ConfigurationCustomFields = configuration.CustomFields.ToEntities(configurationId, dataContainerId).ToList()
            };
        }

        // A null domain configuration maps to null.
        return null;
    }

    /// <summary>
    /// Converts ConfigurationEntity EF entities, loaded with their worksite and constraint, to the
    /// RegisteredConstraint domain type, keeping their order.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="RegisteredConstraint"/>.</returns>
    public static IEnumerable<RegisteredConstraint> ToRegisteredConstraints(this IEnumerable<ConfigurationEntity> values)
    {
        // A null source yields an empty sequence. The result is lazy.
        if (values is null)
        {
            yield break;
        }

        foreach (var configuration in values)
        {
            var worksite = configuration.Worksite!;
            yield return new RegisteredConstraint
            {
                WorksiteCode = worksite.Code,
                WorksiteName = worksite.Name,
                WorksiteEndDate = worksite.EndDate,
                WorksiteStartDate = worksite.StartDate,
                WorksiteId = worksite.Id,
                WorksiteIsActive = worksite.IsActive,
                AssetId = configuration.AssetId,
                ConfigurationId = configuration.Id,
                ConfigurationStartDate = configuration.StartDate,
                ConfigurationEndDate = configuration.EndDate,
                ConstraintId = configuration.ConstraintId,
                ConstraintValue = configuration.Value,
                ConstraintLabel = configuration.Constraint.Label,
                ConfigurationLabel = configuration.Label,
                ConstraintConflictGroupID = configuration.Constraint.ConstraintConflictGroupID,
            };
        }
    }

    /// <summary>
    /// Converts an enumeration of Configuration domain types to an enumeration of Configuration.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="ConfigurationEntity"/>.</returns>
    public static IEnumerable<ConfigurationEntity> ToEntity(this IEnumerable<Configuration> values, Guid worksiteId, int dataContainerId)
    {
        // A null source yields an empty sequence. The result is lazy.
        if (values is null)
        {
            yield break;
        }

        // Every item shares the same worksiteId and dataContainerId. Null results are dropped.
        foreach (var item in values.Select(c => c.ToEntity(worksiteId, dataContainerId)))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
