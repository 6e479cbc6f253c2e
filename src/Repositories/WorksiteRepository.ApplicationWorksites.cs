using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories
{
    internal partial class WorksiteRepository : IWorksiteRepository
    {
        /// <summary>
        /// Returns the worksites in the default data container whose external application equals
        /// applicationName, mapped to domain objects; no match gives an empty sequence.
        /// </summary>
        public async Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName)
        {
            // Both filters apply in the query, and the includes load each configuration's asset,
            // parent asset, constraint asset type and unit; AsNoTracking means the context won't
            // save edits to these entities.
            var worksitesEntities = await context.Worksites
                .Where(w => w.DataContainerId == WorksiteConstants.DefaultDataContainerId)
                .Include(w => w.Operator)
                .Include(w => w.Reason)
                .Include(w => w.Status)
                .Include(w => w.CustomFields)!.ThenInclude(c => c.CustomFieldSetting)
                .Include(w => w.Configurations)!.ThenInclude(c => c.Asset)!.ThenInclude(a => a.AssetType)
                .Include(w => w.Configurations)!.ThenInclude(c => c.Asset)!.ThenInclude(c => c.Parent)
                .Include(w => w.Configurations)!.ThenInclude(c => c.Constraint)!.ThenInclude(c => c.AssetType)
                .Include(w => w.Configurations)!.ThenInclude(c => c.Unit)
                .Where(w => w.ExternApplication == applicationName)
                .AsNoTracking()
                .ToListAsync();

            Dictionary<Guid, Quantity> quantityByQuantityId = GetQuantitiesByWorksiteEntity(worksitesEntities);

            return worksitesEntities.ToDomain(quantityByQuantityId, false);
        }
    }
}
