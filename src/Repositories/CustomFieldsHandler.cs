/*
 * Reconciles incoming custom field entities with stored ones on the EF Core context, matching them
 * by CustomFieldSettingId. A matched stored entity takes the incoming values and is marked
 * modified, and an unmatched incoming entity is marked added. Stored entities with no incoming
 * match are queued for removal. Only change-tracker states are set here; nothing is saved.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class CustomFieldsHandler
{
    private readonly WorksitesDbContext context;
    private readonly IEnumerable<ICustomFieldEntity> customFields;
    private readonly IEnumerable<ICustomFieldEntity> existingCustomFields;

    public CustomFieldsHandler(WorksitesDbContext context, IEnumerable<ICustomFieldEntity> customFields,
        IEnumerable<ICustomFieldEntity> existingCustomFields)
    {
        this.context = context;
        this.customFields = customFields;
        this.existingCustomFields = existingCustomFields;
    }

    public void UpdateCustomFields()
    {
        // Removal still runs when the incoming set is empty, so in that case every existing field
        // is deleted.
        if (customFields.Any())
        {
            AddOrUpdateCustomFields();
        }

        RemoveCustomFieldsToDelete();
    }

    private void AddOrUpdateCustomFields()
    {
        foreach (ICustomFieldEntity? customField in customFields)
        {
            ICustomFieldEntity? existingCustomField =
                existingCustomFields.FirstOrDefault(e => e.CustomFieldSettingId == customField.CustomFieldSettingId);
            if (existingCustomField != null)
            {
                // The stored, tracked entity keeps its identity and receives the incoming property
                // values; the incoming instance itself is not attached.
                context.Entry(existingCustomField).CurrentValues.SetValues(customField);
                context.Entry(existingCustomField).State = EntityState.Modified;
            }
            else
            {
                context.Entry(customField).State = EntityState.Added;
            }
        }
    }

    private void RemoveCustomFieldsToDelete()
    {
        List<string>? remainingIds = customFields.Select(c => c.CustomFieldSettingId)
            .ToList();

        List<ICustomFieldEntity>? customFieldsToDelete =
            existingCustomFields.Where(m => !remainingIds.Contains(m.CustomFieldSettingId))
                .ToList();

        context.RemoveRange(customFieldsToDelete);
    }
}
