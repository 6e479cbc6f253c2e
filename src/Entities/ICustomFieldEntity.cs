/*
 * Shape for a custom-field value tied to a setting id, with one nullable slot each for number,
 * text, date and boolean.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

internal interface ICustomFieldEntity
{
    string CustomFieldSettingId { get; set; }
    int? Number { get; set; }
    string? Text { get; set; }
    DateTime? DateTime { get; set; }
    bool? Boolean { get; set; }
}
