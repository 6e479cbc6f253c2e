/*
 * Declares reading constraints by asset type id or by a nullable id, and writing them in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IConstraintRepository
{
    Task<IEnumerable<Constraint>> GetConstraintsByAssetTypeId(int assetTypeId);

    Task<Constraint?> GetById(int? constraintId);

    Task Update(IEnumerable<Constraint> constraints);
}
