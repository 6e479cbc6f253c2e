using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Application;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Worksite CustomFieldSettingEntity EF mapper.
/// </summary>
internal static class WorksiteCustomFieldSettingEntityMapping
{
    /// <summary>
    /// Converts a WorksiteCustomFieldSettingEntity EF entity to the WorksiteCustomFieldSetting domain type.
    /// </summary>
    /// <param name="worksiteCustomFieldSettingEntity">The <see cref="WorksiteCustomFieldSettingEntity"/> instance.</param>
    /// <returns>The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting ToDomain(this WorksiteCustomFieldSettingEntity worksiteCustomFieldSettingEntity)
    {
        // A null entity maps to null, so an unloaded setting navigation gives a null setting on
        // the custom field.
        if (worksiteCustomFieldSettingEntity == null)
        {
            return null;
        }

        // Id, Label, Type and Value are constructor arguments. Size is set afterwards.
        return new Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting(worksiteCustomFieldSettingEntity.Id,
                                                                        worksiteCustomFieldSettingEntity.Label,
                                                                        worksiteCustomFieldSettingEntity.Type,
                                                                        worksiteCustomFieldSettingEntity.Value)
        {
            Size = worksiteCustomFieldSettingEntity.Size
        };
    }

    /// <summary>
    /// Converts an enumeration of WorksiteCustomFieldSettings entities to an enumeration of WorksiteCustomFieldSetting.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/>.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting> ToDomain(this IEnumerable<WorksiteCustomFieldSettingEntity> values)
    {
        // A null source yields an empty sequence.
        if (values is null)
        {
            yield break;
        }

        // Null entities are converted to null and dropped below.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a WorksiteCustomFieldSetting domain type to the WorksiteCustomFieldSetting EF entity type.
    /// </summary>
    /// <param name="customFieldSetting">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting"/> instance.</param>
    /// <returns>The <see cref="WorksiteCustomFieldSettingEntity"/> instance.</returns>
    public static WorksiteCustomFieldSettingEntity ToWorksiteCustomFieldSettingEntity(this Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting customFieldSetting)
    {

        // A null domain setting maps to null. The fields are copied one to one.
        if (customFieldSetting is not null)
        {
            return new WorksiteCustomFieldSettingEntity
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
    /// Converts an enumeration of WorksiteCustomFieldSettingEntity domain types to an enumeration of WorksiteCustomFieldSetting.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="WorksiteCustomFieldSettingEntity"/>.</returns>
    public static IEnumerable<WorksiteCustomFieldSettingEntity> ToWorksiteCustomFieldsSettingsEntities(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomFieldSetting> values)
    {
        // A null source yields an empty sequence. Conversion is deferred until enumeration.
        if (values is null)
        {
            yield break;
        }

        // Null items are skipped.
        foreach (var item in values.Select(ToWorksiteCustomFieldSettingEntity))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
