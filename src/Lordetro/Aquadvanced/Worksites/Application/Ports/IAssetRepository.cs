using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IAssetRepository
{
    Task<IEnumerable<Asset>> GetSelectableAssets(int dataContainerId = 1);

    Task<Asset?> GetById(Guid assetId, int dataContainerId = 1);

    Task Update(IEnumerable<Asset> assets, int dataContainerId = 1);
}
