/*
 * An operator: a label and an id that may be null.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class Operator(string label)
{
    public int? Id { get; set; }

    public string Label { get; set; } = label;
}
