using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

/// <summary>
/// Implements the worksites history repository.
/// </summary>
/// <seealso cref="Lordetro.Aquadvanced.Worksites.Application.Ports.IWorksiteHistoryRepository" />
internal class WorksiteHistoryRepository(WorksitesDbContext context) : IWorksiteHistoryRepository
{
    /// <summary>
    /// Gets the worksite histories.
    /// </summary>
    /// <param name="worksiteId">The worksite identifier.</param>
    public async Task<IEnumerable<WorksiteHistory>> GetWorksiteHistories(Guid worksiteId)
    {
        // Only rows of the given worksite are returned; an unknown id yields an empty list, not an
        // error.
        return WorksiteHistoryEntityMapping.ToDomain(await context.WorksitesHistory.Where(w => w.WorksiteId == worksiteId).ToListAsync());
    }
}
