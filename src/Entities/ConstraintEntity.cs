/*
 * Describes a constraint: its label, asset type, conflict group, value rules, time rounding, and
 * optional unit and quantity.
 */
using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an <see cref="Constraint"/> domain entity.
/// </summary>
internal class ConstraintEntity : IReferentialDataEntity<int>
{
    public int Id { get; set; }

    public string Label { get; set; }

    public AssetTypeEntity AssetType { get; set; }

    public int AssetTypeId { get; set; }

    public int? ConstraintConflictGroupID { get; set; }

    public bool? ValueRequired { get; set; }

    public bool? AllowNegative { get; set; }

    public int? TimeRoundedInMinute { get; set; }

    public int? UnitId { get; set; }

    public UnitEntity Unit { get; set; }

    /// <summary>
    /// ConfigurationEntityMapping looks this id up in its quantities dictionary to convert a
    /// configuration's value and unit label for display.
    /// </summary>
    public Guid? QuantityId { get; set; }
}
