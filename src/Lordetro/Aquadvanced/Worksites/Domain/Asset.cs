/*
 * Models an asset: label, optional parent forming a chain, optional type, selectability and a
 * nullable Guid.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class Asset(string label, bool isSelectable)
{
    public Guid? Id { get; set; }

    public string Label { get; set; } = label;

    public Asset? Parent { get; set; }

    public AssetType? AssetType { get; set; }

    public bool IsSelectable { get; set; } = isSelectable;
}
