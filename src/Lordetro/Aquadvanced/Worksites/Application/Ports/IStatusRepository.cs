/*
 * Declares reading all statuses, the initial one or one by id, and writing them in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IStatusRepository
{
    Task<IEnumerable<Status>> GetStatus();

    Task<Status> GetInitialStatus();

    Task<Status> GetById(int statusId);

    Task Update(IEnumerable<Status> status);
}
