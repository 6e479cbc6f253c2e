/*
 * Declares reading the recorded field changes of one worksite, given its Guid.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IWorksiteHistoryRepository
{
    Task<IEnumerable<WorksiteHistory>> GetWorksiteHistories(Guid worksiteId);
}
