using System;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Represents a data entity associated to an <see cref="Asset"/> domain entity.
/// </summary>
internal class AssetEntity : IReferentialDataEntity<Guid>
{
    public Guid Id { get; set; }

    public int DataContainerId { get; set; }

    public string Label { get; set; }

    /// <summary>
    /// Parent and ParentId describe the same link. ToEntity fills both from the domain parent, so
    /// keep them in step when assigning one by hand.
    /// </summary>
    public AssetEntity Parent { get; set; }

    public Guid? ParentId { get; set; }

    public AssetTypeEntity AssetType { get; set; }

    /// <summary>
    /// Nullable, so an asset can be stored without a type. AssetType and AssetTypeId are then both
    /// null.
    /// </summary>
    public int? AssetTypeId { get; set; }

    public bool IsSelectable { get; set; }
}
