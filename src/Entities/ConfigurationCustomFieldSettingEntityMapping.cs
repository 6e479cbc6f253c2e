using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Application;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Configuration CustomFieldSettingEntity EF mapper.
/// </summary>
internal static class ConfigurationCustomFieldSettingEntityMapping
{
    /// <summary>
    /// Converts a ConfigurationCustomFieldSettingEntity EF entity to the ConfigurationCustomFieldSetting domain type.
    /// </summary>
    /// <param name="configurationCustomFieldSettingEntity">The <see cref="ConfigurationCustomFieldSettingEntity"/> instance.</param>
    /// <returns>The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting ToDomain(this ConfigurationCustomFieldSettingEntity configurationCustomFieldSettingEntity)
    {
        // A null entity maps to null. Custom field mapping relies on this when the setting is not
        // loaded.
        if (configurationCustomFieldSettingEntity == null)
        {
            return null;
        }

        // Id, Label, Type and Value are constructor arguments. Size is assigned afterwards and may
        // stay null.
        return new Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting(configurationCustomFieldSettingEntity.Id,
                                                 configurationCustomFieldSettingEntity.Label,
                                                 configurationCustomFieldSettingEntity.Type,
                                                 configurationCustomFieldSettingEntity.Value)
        {
            Size = configurationCustomFieldSettingEntity.Size
        };
    }

    /// <summary>
    /// Converts an enumeration of ConfigurationCustomFieldSettings entities to an enumeration of ConfigurationCustomFieldSetting.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/>.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting> ToDomain(this IEnumerable<ConfigurationCustomFieldSettingEntity> values)
    {
        // A null source yields an empty sequence.
        if (values is null)
        {
            yield break;
        }

        // Null entities are converted to null and filtered out below.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a ConfigurationCustomFieldSetting domain type to the ConfigurationCustomFieldSetting EF entity type.
    /// </summary>
    /// <param name="customFieldSetting">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/> instance.</param>
    /// <returns>The <see cref="ConfigurationCustomFieldSettingEntity"/> instance.</returns>
    public static ConfigurationCustomFieldSettingEntity ToConfigurationCustomFieldSettingEntity(this Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting customFieldSetting)
    {

        // A null domain setting maps to null. All five fields are copied unchanged.
        if (customFieldSetting is not null)
        {
            return new ConfigurationCustomFieldSettingEntity
            {
                Id = customFieldSetting.Id,
                Label = customFieldSetting.Label,
                Type = customFieldSetting.Type,
                Size = customFieldSetting.Size,
                Value = customFieldSetting.Value
            };
        }

        // Reached only for a null input.
        return null;
    }

    /// <summary>
    /// Converts an enumeration of ConfigurationCustomFieldSettingEntity domain types to an enumeration of ConfigurationCustomFieldSetting.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="ConfigurationCustomFieldSettingEntity"/>.</returns>
    public static IEnumerable<ConfigurationCustomFieldSettingEntity> ToConfigurationCustomFieldsSettingsEntities(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting> values)
    {
        // A null source yields an empty sequence. The result is lazy.
        if (values is null)
        {
            yield break;
        }

        // Null items are skipped.
        foreach (var item in values.Select(ToConfigurationCustomFieldSettingEntity))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
