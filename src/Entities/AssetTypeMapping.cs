using System.Collections.Generic;
using System.Linq;
using Lordetro.Aquadvanced.Worksites.Application;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

/// <summary>
/// AssetType domain type entity mapper.
/// </summary>
internal static class AssetTypeMapping
{
    /// <summary>
    /// Converts an AssetType entity to the AssetType domain type.
    /// </summary>
    /// <param name="assetTypeEntity">AssetTypeEntity.</param>
    /// <returns>The <see cref="Domain.AssetType"/> instance.</returns>
    public static Lordetro.Aquadvanced.Worksites.Domain.AssetType ToDomain(this AssetTypeEntity assetTypeEntity)
    {
        // A null entity maps to null, which lets callers pass an unloaded navigation straight
        // through.
        if (assetTypeEntity is null)
        {
            return null;
        }

        // Label and AssetCode are constructor arguments. Id and CssClassIcon are assigned
        // afterwards.
        return new Lordetro.Aquadvanced.Worksites.Domain.AssetType(assetTypeEntity.Label, assetTypeEntity.AssetCode)
        {
            Id = assetTypeEntity.Id,
            CssClassIcon = assetTypeEntity.CssClassIcon
        };
    }

    /// <summary>
    /// Converts an enumeration of AssetType entities to an enumeration of AssetType domain types.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="Domain.AssetType"/>.</returns>
    public static IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.AssetType> ToDomain(this IEnumerable<AssetTypeEntity> values)
    {
        // A null source yields an empty sequence. Input order is kept; unlike assets, no sorting
        // is applied.
        if (values is null)
        {
            yield break;
        }

        // Null entities become null domain objects and are filtered out by the check below.
        foreach (var item in values.Select(ToDomain))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Converts an AssetType domain type to the AssetType EF entity type.
    /// </summary>
    /// <param name="assetType">The <see cref="Lordetro.Aquadvanced.Worksites.Domain.AssetType"/>.</param>
    /// <returns>The <see cref="AssetTypeEntity"/> instance.</returns>
    public static AssetTypeEntity ToEntity(this Lordetro.Aquadvanced.Worksites.Domain.AssetType assetType)
    {
        // A null domain asset type maps to null, so optional asset types on assets and constraints
        // stay null.
        if (assetType is null)
        {
            return null;
        }

        // GetValueOrDefault turns an unset domain Id into 0 instead of throwing.
        return new AssetTypeEntity
        {
            Id = assetType.Id.GetValueOrDefault(),
            Label = assetType.Label,
            AssetCode = assetType.AssetCode,
            CssClassIcon = assetType.CssClassIcon
        };
    }

    /// <summary>
    /// Converts an enumeration of AssetTypes entities to an enumeration of AssetType.
    /// </summary>
    /// <param name="values">Values to convert.</param>
    /// <returns>An enumeration of <see cref="AssetTypeEntity"/>.</returns>
    public static IEnumerable<AssetTypeEntity> ToEntities(this IEnumerable<Lordetro.Aquadvanced.Worksites.Domain.AssetType> values)
    {
        // A null source yields an empty sequence. Conversion is deferred until enumeration.
        if (values is null)
        {
            yield break;
        }

        // Null items are skipped, so the output can be shorter than the input.
        foreach (var item in values.Select(ToEntity))
        {
            if (item is not null)
            {
                yield return item;
            }
        }
    }
}
