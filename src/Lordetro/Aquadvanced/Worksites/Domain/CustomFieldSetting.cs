/*
 * Defines a custom field: a string id, a label, a type given as text, and an optional value and
 * size.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class CustomFieldSetting(string id, string label, string type, string? value)
{
    public string Id { get; set; } = id;

    public string Label { get; set; } = label;

    public string Type { get; set; } = type;

    public string? Value { get; set; } = value;

    public int? Size { get; set; }
}
