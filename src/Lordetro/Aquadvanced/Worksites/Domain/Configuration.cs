namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// A constraint set on an asset for a period of a worksite.
/// </summary>
public class Configuration(DateTime startDate, DateTime endDate, Asset asset, string label, Constraint constraint)
{
    public Guid? Id { get; set; }

    public DateTime StartDate { get; set; } = startDate;

    public DateTime EndDate { get; set; } = endDate;

    public Asset Asset { get; set; } = asset;

    public string Label { get; set; } = label;

    public Constraint Constraint { get; set; } = constraint;

    public decimal? Value { get; set; }

    public Unit? Unit { get; set; }

    /// <summary>
    /// The label of the display unit, when the value is given in the unit of the constraint's quantity.
    /// </summary>
    public string? QuantityUnitLabel { get; set; }

    public List<CustomField> CustomFields { get; set; } = [];
}
