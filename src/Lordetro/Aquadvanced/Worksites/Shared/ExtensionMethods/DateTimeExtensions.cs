using System.Globalization;

namespace Lordetro.Aquadvanced.Worksites.Shared.ExtensionMethods;

public static class DateTimeExtensions
{
    /// <summary>
    /// The date in UTC, in the ISO 8601 round-trip format, e.g. 2024-03-01T08:00:00.0000000Z.
    /// </summary>
    public static string ToUtcIsoString(this DateTime dateTime)
    {
        return dateTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
    }
}
