/*
 * Declares reading reasons, all of them or one by id, and writing them in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IReasonRepository
{
    Task<Reason> GetById(int reasonId);

    Task<IEnumerable<Reason>> GetReasons();

    Task Update(IEnumerable<Reason> reasons);
}
