/*
 * Carries the fields of a worksite, an asset, a configuration and a constraint as plain values, so
 * a reader needs no object graph. The text fields default to empty, and the ids and dates are
 * non-nullable here even where the domain types make them nullable; only the code, the value and
 * the conflict group may be null.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// A configuration of a worksite, flattened with its worksite and constraint.
/// </summary>
public class RegisteredConstraint
{
    public Guid WorksiteId { get; set; }

    public string? WorksiteCode { get; set; }

    public string WorksiteName { get; set; } = string.Empty;

    public DateTime WorksiteStartDate { get; set; }

    public DateTime WorksiteEndDate { get; set; }

    public bool WorksiteIsActive { get; set; }

    public Guid AssetId { get; set; }

    public Guid ConfigurationId { get; set; }

    public string ConfigurationLabel { get; set; } = string.Empty;

    public DateTime ConfigurationStartDate { get; set; }

    public DateTime ConfigurationEndDate { get; set; }

    public int ConstraintId { get; set; }

    public string ConstraintLabel { get; set; } = string.Empty;

    public decimal? ConstraintValue { get; set; }

    public int? ConstraintConflictGroupID { get; set; }
}
