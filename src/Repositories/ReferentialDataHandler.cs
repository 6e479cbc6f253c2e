/*
 * Merges incoming referential entities into an EF Core context by Id. Incoming entities with no
 * matching existing Id are tracked as Added. Otherwise the instance found by the existing entity's
 * type and Id takes the incoming values and is marked Modified. Nothing is saved here.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class ReferentialDataHandler<TIdType>
{
    private readonly DbContext context;
    private readonly IEnumerable<IReferentialDataEntity<TIdType>> referentialDataEntities;
    private readonly IEnumerable<IReferentialDataEntity<TIdType>> existingReferentialDataEntities;

    public ReferentialDataHandler(DbContext context, IEnumerable<IReferentialDataEntity<TIdType>> referentialDataEntities, IEnumerable<IReferentialDataEntity<TIdType>> existingReferentialDataEntities)
    {
        this.context = context;
        this.referentialDataEntities = referentialDataEntities;
        this.existingReferentialDataEntities = existingReferentialDataEntities;
    }

    public void AddOrUpdateReferentialData()
    {
        foreach (var referentialDataEntity in referentialDataEntities)
        {
            // Ids match through the default equality comparer, so if the existing set holds
            // duplicates, the first one wins.
            var existingReferentialDataEntity = existingReferentialDataEntities.FirstOrDefault(s => EqualityComparer<TIdType>.Default.Equals(s.Id, referentialDataEntity.Id));

            if (existingReferentialDataEntity == null)
            {
                // Create new EM2S entity instance
                context.Entry(referentialDataEntity).State = EntityState.Added;
            }
            else
            {
                // Find the EM2S entity instance by identifier
                var existingEm2sEntity = context.Find(existingReferentialDataEntity.GetType(), existingReferentialDataEntity.Id);

                // If Find returns null even though the existing set has a match, the incoming
                // entity is skipped.
                if (existingEm2sEntity != null)
                {
                    // Update properties of the existing EM2S entity instance with properties of the DTO instance
                    context.Entry(existingEm2sEntity).CurrentValues.SetValues(referentialDataEntity);
                    // Setting Modified marks every property as changed, so the update writes all
                    // columns.
                    context.Entry(existingEm2sEntity).State = EntityState.Modified;
                }
            }
        }
    }
}
