using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an <see cref="CustomFieldSetting"/> domain entity.
/// </summary>
internal class ConfigurationCustomFieldSettingEntity : ICustomFieldSettingEntity, IReferentialDataEntity<string>
{
    /// <summary>
    /// String key, unlike the integer keys of the other referential entities.
    /// </summary>
    public string Id { get; set; }

    public string Label { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// An optional size; null means none is recorded.
    /// </summary>
    public int? Size { get; set; }

    public string? Value { get; set; }
}
