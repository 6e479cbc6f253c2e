using System;
using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// CustomField domain type mapper.
/// </summary>
internal static class WorksiteCustomFieldEntityMapping
{
    /// <summary>
    /// Converts a  WorksiteCustomFieldEntity to a CustomField domain type.
    /// </summary>
    /// <param name="customFieldEntity">The WorksiteCustomFieldEntity.</param>
    /// <returns>The <see cref="CustomField"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.CustomField ToDomain(this WorksiteCustomFieldEntity customFieldEntity)
    {
        // A null entity maps to null.
        if (customFieldEntity == null)
        {
            return null;
        }

        // An unloaded setting navigation gives the domain field a null setting.
        return new Lordetro.Aquadvanced.Worksites.Domain.CustomField(customFieldEntity.CustomFieldSetting.ToDomain(),
                                       customFieldEntity.Number,
                                       customFieldEntity.Text,
                                       customFieldEntity.DateTime,
                                       customFieldEntity.Boolean);
    }

    /// <summary>
    /// Converts a WorksiteCustomFieldEntity EF entity to the WorksiteCustomField CustomField domain type.
    /// </summary>
    /// <param name="values">The <see cref="WorksiteCustomFieldEntity"/> instance.</param>
    /// <returns>The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomField"/> instance.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomField> ToDomain(this IEnumerable<WorksiteCustomFieldEntity> values)
    {
        // A null source yields an empty sequence.
        if (values is null)
        {
            yield break;
        }

        // Null entities are dropped after conversion.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a CustomField CustomField domain Domain to the WorksiteCustomField EF entity type.
    /// </summary>
    /// <param name="customField">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.CustomField"/> instance.</param>
    /// <returns>The <see cref="WorksiteCustomFieldEntity"/> instance.</returns>
    public static WorksiteCustomFieldEntity ToWorksiteCustomFieldEntity(this Lordetro.Aquadvanced.Worksites.Domain.CustomField customField, Guid worksiteId, int dataContainerId)
    {
        // A null domain field maps to null. Otherwise the setting Id is read, so a field without a
        // setting throws.
        if (customField is not null)
        {
            return new WorksiteCustomFieldEntity
            {
                CustomFieldSetting = customField.CustomFieldSetting.ToWorksiteCustomFieldSettingEntity(),
                CustomFieldSettingId = customField.CustomFieldSetting.Id,
                WorksiteId = worksiteId,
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
    /// Converts an enumeration of WorksiteCustomField domain types to an enumeration of WorksiteCustomFields.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="WorksiteCustomFieldEntity"/>.</returns>
    public static IEnumerable<WorksiteCustomFieldEntity> ToEntity(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.CustomField> values, Guid worksiteId, int dataContainerId)
    {
        // A null source yields an empty sequence. The result is lazy.
        if (values is null)
        {
            yield break;
        }

        // Every field is stamped with the same worksiteId and dataContainerId.
        foreach (var item in values.Select(c => c.ToWorksiteCustomFieldEntity(worksiteId, dataContainerId)))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
