/*
 * Holds one custom field value for a configuration, tied to its setting, configuration and data
 * container, with the value kept in one of four nullable typed slots.
 */
using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an ConfigurationCustomField domain entity.
/// </summary>
internal class ConfigurationCustomFieldEntity : ICustomFieldEntity
{
    public ConfigurationCustomFieldSettingEntity CustomFieldSetting { get; set; }

    public string CustomFieldSettingId { get; set; }

    public Guid ConfigurationId { get; set; }

    public int DataContainerId { get; set; }

    /// <summary>
    /// ToStringValue reads these slots in the order Text, DateTime, Boolean, Number and uses the
    /// first one that is set.
    /// </summary>
    public int? Number { get; set; }

    public string? Text { get; set; }

    public System.DateTime? DateTime { get; set; }

    public bool? Boolean { get; set; }
}
