/*
 * Describes a constraint on assets of one type: its label, conflict group, whether a value is
 * required and whether it may be negative, time rounding in minutes, unit and quantity. Apart from
 * the label and the asset type, every setting, and the id too, is nullable.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class Constraint(string label, AssetType assetType, int? constraintConflictGroupID, bool? valueRequired,
    bool? allowNegative, int? timeRoundedInMinute, int? unitId, Guid? quantityId)
{
    public int? Id { get; set; }

    public string Label { get; set; } = label;

    public AssetType AssetType { get; set; } = assetType;

    public int? ConstraintConflictGroupID { get; set; } = constraintConflictGroupID;

    public bool? ValueRequired { get; set; } = valueRequired;

    public bool? AllowNegative { get; set; } = allowNegative;

    public int? TimeRoundedInMinute { get; set; } = timeRoundedInMinute;

    public int? UnitId { get; set; } = unitId;

    /// <summary>
    /// The quantity in whose display unit the values of this constraint are given.
    /// </summary>
    public Guid? QuantityId { get; set; } = quantityId;
}
