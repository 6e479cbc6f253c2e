// Stand-in for the Em2s runtime framework (not the real package): a physical quantity whose values
// are stored in its base unit and shown in its display unit.
namespace FendaVia.Em2s;

/// <summary>
/// A value in the display unit is the stored value multiplied by <paramref name="displayFactor"/>.
/// </summary>
public class Quantity(Guid id, string displayUnitLabel, double displayFactor)
{
    public Guid Id { get; } = id;

    /// <summary>
    /// Converts a stored value to the display unit and gives the display unit's label.
    /// </summary>
    public (double? Value, string UnitLabel) GetConvertedDisplayValueAndUnitLabel(double? value)
    {
        return (value * displayFactor, displayUnitLabel);
    }

    /// <summary>
    /// Converts a value given in the display unit back to the stored unit.
    /// </summary>
    public double? ConvertFromDisplayUnit(double? displayValue)
    {
        return displayValue / displayFactor;
    }
}
