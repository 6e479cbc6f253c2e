using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an <see cref="CustomFieldSetting"/> domain entity.
/// </summary>
internal class WorksiteCustomFieldSettingEntity : ICustomFieldSettingEntity, IReferentialDataEntity<string>
{
    /// <summary>
    /// String key shared in shape with the configuration setting entity. They are stored
    /// separately.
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
