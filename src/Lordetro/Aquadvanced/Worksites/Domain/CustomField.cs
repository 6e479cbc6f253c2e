namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// The value of a custom field; which value is used depends on the setting's type.
/// </summary>
public class CustomField(CustomFieldSetting customFieldSetting, int? number, string? text, DateTime? dateTime, bool? boolean)
{
    public CustomFieldSetting CustomFieldSetting { get; set; } = customFieldSetting;

    public int? Number { get; set; } = number;

    public string? Text { get; set; } = text;

    public DateTime? DateTime { get; set; } = dateTime;

    public bool? Boolean { get; set; } = boolean;
}
