/*
 * Declares reading asset types, all of them or those linked to selectable assets, and writing them
 * in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IAssetTypeRepository
{
    Task<IEnumerable<AssetType>> GetAssetTypesLinkedToSelectableAssets();

    Task<IEnumerable<AssetType?>> GetAssetTypes();

    Task Update(IEnumerable<AssetType?> assetTypes);
}
