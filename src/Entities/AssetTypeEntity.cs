namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an <see cref="AssetType"/> domain entity.
/// </summary>
internal class AssetTypeEntity : IReferentialDataEntity<int>
{
    /// <summary>
    /// Integer key. Mapping from the domain writes 0 here when the domain Id is unset.
    /// </summary>
    public int Id { get; set; }

    public string Label { get; set; }

    public string AssetCode { get; set; }

    public string? CssClassIcon { get; set; }
}
