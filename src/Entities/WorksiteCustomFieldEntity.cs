using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
/// <summary>
/// Represents a data entity associated to an WorksiteCustomField domain entity.
/// </summary>
internal class WorksiteCustomFieldEntity : ICustomFieldEntity
{
    public WorksiteCustomFieldSettingEntity CustomFieldSetting { get; set; }

    public string CustomFieldSettingId { get; set; }

    /// <summary>
    /// Filled from the worksite Id passed to the mapper. It is the counterpart of ConfigurationId
    /// on configuration fields.
    /// </summary>
    public Guid WorksiteId { get; set; }

    public int DataContainerId { get; set; }

    /// <summary>
    /// The value columns are all nullable. Number is an int, so fractional values cannot be stored
    /// here.
    /// </summary>
    public int? Number { get; set; }

    public string? Text { get; set; }

    public System.DateTime? DateTime { get; set; }

    public bool? Boolean { get; set; }
}
