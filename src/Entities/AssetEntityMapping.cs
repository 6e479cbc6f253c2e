using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Application;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// Asset domain type entity mapper.
/// </summary>
internal static class AssetEntityMapping
{
    /// <summary>
    /// Converts a Asset entity to the Asset domain type.
    /// </summary>
    /// <param name="assetEntity">AssetEntity.</param>
    /// <returns>The <see cref="Lordetro.Aquadvanced.Worksites.Domain.Asset"/> instance.</returns>
    public static Domain.Asset ToDomain(this AssetEntity assetEntity)
    {
        // A null entity maps to null. This also ends the recursive parent mapping at the root
        // asset, whose Parent is null.
        if (assetEntity is null)
        {
            return null;
        }

        // Label and IsSelectable go to the constructor and are set again in the initializer.
        // Parent is mapped recursively, so the whole ancestor chain is built in memory. This only
        // covers the ancestors that were loaded with the entity.
        return new Lordetro.Aquadvanced.Worksites.Domain.Asset(assetEntity.Label, assetEntity.IsSelectable)
        {
            Id = assetEntity.Id,
            Label = assetEntity.Label,
            Parent = ToDomain(assetEntity.Parent),
            AssetType = AssetTypeMapping.ToDomain(assetEntity.AssetType),
            IsSelectable = assetEntity.IsSelectable
        };
    }

    /// <summary>
    /// Converts an enumeration of Asset entities to an enumeration of Asset domain types, ordered by label.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="Lordetro.Aquadvanced.Worksites.Domain.Asset"/>.</returns>
    public static IEnumerable<Domain.Asset> ToDomain(this IEnumerable<AssetEntity> values)
    {
        // A null source yields an empty sequence rather than throwing.
        if (values is null)
        {
            yield break;
        }

        // OrderBy buffers every converted item on first enumeration and sorts by Label with the
        // default string comparer. Nothing runs until the result is enumerated.
        foreach (var item in values.Select(ToDomain).OrderBy(c => c.Label))
        {
            // Only non-null domain objects are passed on.
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts a Asset entity to the Asset EF entity type.
    /// </summary>
    /// <param name="asset">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.Asset"/>.</param>
    /// <returns>The <see cref="AssetEntity"/> instance.</returns>
    public static AssetEntity ToEntity(this Domain.Asset asset, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        // A null domain asset maps to null, which also ends the recursive parent conversion.
        if (asset is null)
        {
            return null;
        }

        // asset.Id.Value throws if the domain Id has no value. The asset itself gets
        // dataContainerId, but its parent is always converted with container 1 whatever the
        // argument. The navigation and the foreign key are both filled, from the same domain
        // objects.
        return new AssetEntity
        {
            Id = asset.Id.Value,
            DataContainerId = dataContainerId,
            Label = asset.Label,
            Parent = ToEntity(asset.Parent, WorksiteConstants.DefaultDataContainerId), // NOTE:  Assets are cross-site
            ParentId = asset.Parent?.Id,
            AssetType = asset.AssetType.ToEntity(),
            AssetTypeId = asset.AssetType?.Id,
            IsSelectable = asset.IsSelectable
        };
    }

    /// <summary>
    /// Converts an enumeration of Asset domain types to an enumeration of AssetEntities.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="AssetEntity"/>.</returns>
    public static IEnumerable<AssetEntity> ToEntities(this IEnumerable<Domain.Asset> values, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
    {
        // A null source yields an empty sequence. The method is lazy, so conversion happens only
        // during enumeration.
        if (values is null)
        {
            yield break;
        }

        // Every item gets the same dataContainerId. Null domain items convert to null and are
        // skipped below.
        foreach (var item in values.Select(e => ToEntity(e, dataContainerId)))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
