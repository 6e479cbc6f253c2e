/*
 * Models an asset type: label, asset code, optional icon class and a nullable id.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public class AssetType(string label, string assetCode)
{
    public int? Id { get; set; }

    public string Label { get; set; } = label;

    public string AssetCode { get; set; } = assetCode;

    public string? CssClassIcon { get; set; }
}
