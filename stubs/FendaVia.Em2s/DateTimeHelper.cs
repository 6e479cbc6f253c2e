// Stand-in for the Em2s runtime framework (not the real package): the bounds of the UTC date range.
namespace FendaVia.Em2s;

public static class DateTimeHelper
{
    public static DateTime UtcMinValue { get; } = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

    public static DateTime UtcMaxValue { get; } = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc);
}
