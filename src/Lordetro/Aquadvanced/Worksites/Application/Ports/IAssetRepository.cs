/*
 * Declares reading selectable assets, or one asset by Guid, which may yield null, and writing
 * assets in batches, each call scoped to a data container.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IAssetRepository
{
    Task<IEnumerable<Asset>> GetSelectableAssets(int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task<Asset?> GetById(Guid assetId, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task Update(IEnumerable<Asset> assets, int dataContainerId = WorksiteConstants.DefaultDataContainerId);
}
