/*
 * Turns a custom field's value into a string by taking the first slot that is set: text, then the
 * date as UTC ISO text, then boolean, then number.
 */
using Lordetro.Aquadvanced.Worksites.Shared.ExtensionMethods;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
internal static class CustomFieldEntityExtensions
{
    public static string ToStringValue(this ICustomFieldEntity customFieldEntity)
    {
        if (customFieldEntity is not null)
        {
            // Returns null when no slot is set.
            return customFieldEntity.Text
                   ?? customFieldEntity.DateTime?.ToUtcIsoString()
                   ?? customFieldEntity.Boolean?.ToString()
                   ?? customFieldEntity.Number?.ToString();
        }

        return null;
    }
}
