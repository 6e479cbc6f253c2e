/*
 * A reason: a label and an id that may be null.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class Reason(string label)
{
    public int? Id { get; set; }

    public string Label { get; set; } = label;
}
