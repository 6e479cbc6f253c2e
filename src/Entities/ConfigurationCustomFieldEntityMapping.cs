using System;
using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// CustomField domain type mapper.
/// </summary>
internal static class ConfigurationCustomFieldEntityMapping
{
    /// <summary>
    /// Converts a ConfigurationCustomField to a CustomField domain type.
    /// </summary>
    /// <param name="customFieldEntity">The ConfigurationCustomFieldEntity.</param>
    /// <returns>The <see cref="CustomField"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.CustomField ToDomain(this ConfigurationCustomFieldEntity customFieldEntity)
    {
        // A null entity maps to null.
        if (customFieldEntity == null)
        {
            return null;
        }

        // The setting navigation must be loaded, or the domain field gets a null setting. All four
        // value columns are passed as they are.
        return new Lordetro.Aquadvanced.Worksites.Domain.CustomField(customFieldEntity.CustomFieldSetting.ToDomain(),
                                                                 customFieldEntity.Number,
                                                                 customFieldEntity.Text,
                                                                 customFieldEntity.DateTime,
                                                                 customFieldEntity.Boolean);
    }

    /// <summary>
    /// Converts a ConfigurationCustomFieldEntity EF entity to the ConfigurationCustomField CustomField domain type.
    /// </summary>
    /// <param name="values">The <see cref="ConfigurationCustomFieldEntity"/> instance.</param>
    /// <returns>The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomField"/> instance.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomField> ToDomain(this IEnumerable<ConfigurationCustomFieldEntity> values)
    {
        // A null source yields an empty sequence.
        if (values is null)
        {
            yield break;
        }

        // Null entities are filtered out after conversion.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a CustomField CustomField domain Domain to the ConfigurationCustomField EF entity type.
    /// </summary>
    /// <param name="customField">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomField"/> instance.</param>
    /// <returns>The <see cref="ConfigurationCustomFieldEntity"/> instance.</returns>
    public static ConfigurationCustomFieldEntity ToConfigurationCustomFieldEntity(this Lordetro.Aquadvanced.Worksites.Domain.CustomField customField, Guid configurationId, int dataContainerId)
    {

        // A null domain field maps to null. Otherwise customField.CustomFieldSetting.Id is read,
        // so a field without a setting throws.
        if (customField is not null)
        {
            return new ConfigurationCustomFieldEntity
            {
                CustomFieldSetting = customField.CustomFieldSetting.ToConfigurationCustomFieldSettingEntity(),
                CustomFieldSettingId = customField.CustomFieldSetting.Id,
                ConfigurationId = configurationId,
                DataContainerId = dataContainerId,
                Number = customField.Number,
                Text = customField.Text,
                DateTime = customField.DateTime,
                Boolean = customField.Boolean
            };
        }

        // Reached only for a null input.
        return null;
    }

    /// <summary>
    /// Converts an enumeration of ConfigurationCustomField domain types to an enumeration of ConfigurationCustomFields.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="ConfigurationCustomFieldEntity"/>.</returns>
    public static IEnumerable<ConfigurationCustomFieldEntity> ToEntities(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomField> values, Guid configurationId, int dataContainerId)
    {
        // A null source yields an empty sequence. The result is lazy.
        if (values is null)
        {
            yield break;
        }

        // Every field gets the same configurationId and dataContainerId.
        foreach (var item in values.Select(c => c.ToConfigurationCustomFieldEntity(configurationId, dataContainerId)))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
