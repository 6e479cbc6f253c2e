/*
 * Reads and replaces the worksite custom field settings, converting between stored entities and
 * CustomFieldSetting domain objects. Update passes the mapped incoming settings, the stored ones
 * and the WorksiteCustomFields set to a CustomFieldsSettingsHandler, then saves the context.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class WorksiteCustomFieldSettingRepository : IWorksiteCustomFieldSettingRepository
{
    private readonly WorksitesDbContext context;

    public WorksiteCustomFieldSettingRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    public async Task<IEnumerable<CustomFieldSetting>> Get()
    {
        return WorksiteCustomFieldSettingEntityMapping.ToDomain(await context.WorksiteCustomFieldsSettings.ToListAsync());
    }

    public async Task Update(IEnumerable<CustomFieldSetting> worksiteCustomFieldsSettings)
    {
        var worksiteCustomFieldsSettingsEntities = WorksiteCustomFieldSettingEntityMapping.ToWorksiteCustomFieldsSettingsEntities(worksiteCustomFieldsSettings).ToList();
        // Loaded tracked, so changes made to these instances are picked up by SaveChangesAsync.
        var existingWorksiteCustomFieldsSettings = await context.WorksiteCustomFieldsSettings.ToListAsync();
        var customFieldsSettingsHandler = new CustomFieldsSettingsHandler<WorksiteCustomFieldEntity>(context, context.WorksiteCustomFields, worksiteCustomFieldsSettingsEntities, existingWorksiteCustomFieldsSettings);
        await customFieldsSettingsHandler.UpdateCustomFieldsSettings();
        // Runs after the handler completes, so its changes are written together.
        await context.SaveChangesAsync();
    }
}
