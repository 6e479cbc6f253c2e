using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Application;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Constraint domain type entity mapper.
/// </summary>
internal static class ConstraintEntityMapping
{
    /// <summary>
    /// Converts an Constraint entity to the Constraint domain type.
    /// </summary>
    /// <param name="constraintEntity">ConstraintEntity.</param>
    /// <returns>The <see cref="Domain.Constraint"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.Constraint ToDomain(this ConstraintEntity constraintEntity)
    {
        // A null entity maps to null, which lets configurations without a loaded constraint map
        // cleanly.
        if (constraintEntity is null)
        {
            return null;
        }

       // Only UnitId and QuantityId are passed, not the Unit object. The asset type is mapped from
       // the loaded navigation and is null if it was not loaded.
       return new Lordetro.Aquadvanced.Worksites.Domain.Constraint(constraintEntity.Label,
                                                               constraintEntity.AssetType.ToDomain(),
                                                               constraintEntity.ConstraintConflictGroupID,
                                                               constraintEntity.ValueRequired,
                                                               constraintEntity.AllowNegative,
                                                               constraintEntity.TimeRoundedInMinute,
                                                               constraintEntity.UnitId,
                                                               constraintEntity.QuantityId)
        {
            Id = constraintEntity.Id
        };
    }

    /// <summary>
    /// Converts an enumeration of Constraints entities to an enumeration of Constraint.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="Domain.Constraint"/>.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.Constraint> ToDomain(this IEnumerable<ConstraintEntity> values)
    {
        // A null source yields an empty sequence. Conversion is deferred until enumeration.
        if (values is null)
        {
            yield break;
        }

        // Null entities become null and are skipped by the check below.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a Constraint domain type to the Constraint EF entity type.
    /// </summary>
    /// <param name="constraint">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.Constraint"/>.</param>
    /// <returns>The <see cref="ConstraintEntity"/> instance.</returns>
    public static ConstraintEntity ToEntity(this Lordetro.Aquadvanced.Worksites.Domain.Constraint constraint)
    {
        // A null domain constraint maps to null.
        if (constraint is null)
        {
            return null;
        }

        // The Unit navigation stays null and only UnitId is written. A null asset type maps to a
        // null AssetType. Unset Ids become 0.
        return new ConstraintEntity
        {
            Id = constraint.Id.GetValueOrDefault(),
            Label = constraint.Label,
            ValueRequired = constraint.ValueRequired,
            AllowNegative = constraint.AllowNegative,
            TimeRoundedInMinute = constraint.TimeRoundedInMinute,
            UnitId = constraint.UnitId,
            QuantityId = constraint.QuantityId,
            AssetType = constraint.AssetType.ToEntity(),
            AssetTypeId = constraint.AssetType?.Id ?? 0,
            ConstraintConflictGroupID = constraint.ConstraintConflictGroupID
        };
    }

    /// <summary>
    /// Converts an enumeration of Constraints entities to an enumeration of Constraint.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="ConstraintEntity"/>.</returns>
    public static IEnumerable<ConstraintEntity> ToEntities(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.Constraint> values)
    {
        // A null source yields an empty sequence.
        if (values is null)
        {
            yield break;
        }

        // Null results are skipped, so the output can be shorter than the input.
        foreach (var item in values.Select(ToEntity))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
