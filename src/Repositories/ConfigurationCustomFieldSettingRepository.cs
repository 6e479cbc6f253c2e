/*
 * Reads and replaces the configuration custom field settings held in WorksitesDbContext,
 * converting between stored entities and CustomFieldSetting domain objects. Update maps the
 * incoming settings to entities, loads the stored ones, and passes both, with the
 * ConfigurationCustomFields set, to a CustomFieldsSettingsHandler, and the save that follows
 * writes the result.
 */
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class ConfigurationCustomFieldSettingRepository : IConfigurationCustomFieldSettingRepository
{
    private readonly WorksitesDbContext context;

    public ConfigurationCustomFieldSettingRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    public async Task<IEnumerable<CustomFieldSetting>> Get()
    {
        // Loads every stored setting row with no filter before mapping them to domain objects.
        return ConfigurationCustomFieldSettingEntityMapping.ToDomain(await context.ConfigurationCustomFieldsSettings.ToListAsync());
    }

    public async Task Update(IEnumerable<CustomFieldSetting> configurationsCustomFieldsSettings)
    {
        var configurationCustomFieldsSettingsEntities =
            ConfigurationCustomFieldSettingEntityMapping.ToConfigurationCustomFieldsSettingsEntities(configurationsCustomFieldsSettings).ToList();
        // Loaded without AsNoTracking, so the context tracks these instances and any change made
        // to them is written by SaveChangesAsync.
        var existingConfigurationCustomFieldsSettings = await context.ConfigurationCustomFieldsSettings.ToListAsync();
        var customFieldsSettingsHandler = new CustomFieldsSettingsHandler<ConfigurationCustomFieldEntity>(context, context.ConfigurationCustomFields, configurationCustomFieldsSettingsEntities, existingConfigurationCustomFieldsSettings);
        await customFieldsSettingsHandler.UpdateCustomFieldsSettings();
        // Runs only after the handler has finished, so all its changes go out in a single save.
        await context.SaveChangesAsync();
    }
}
