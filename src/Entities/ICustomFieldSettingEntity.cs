namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// The settings of worksite and configuration custom fields, keyed by a string id.
/// </summary>
internal interface ICustomFieldSettingEntity : IReferentialDataEntity<string>
{
}
