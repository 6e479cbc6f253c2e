/*
 * Declares reading units, all of them or one by nullable id, and writing them in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IUnitRepository
{
    Task<IEnumerable<Unit>> GetUnits();

    Task<Unit> GetById(int? unitId);

    Task Update(IEnumerable<Unit> units);
}
