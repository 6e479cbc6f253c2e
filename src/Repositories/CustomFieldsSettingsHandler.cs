using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories
{
    /// <summary>
    /// Generic handler for managing custom field settings and their associated custom fields
    /// Handles both adding/updating settings and removing obsolete settings along with their associated data
    /// </summary>
    /// <typeparam name="TCustomFieldEntity">The specific custom field entity type that implements ICustomFieldEntity</typeparam>
    internal class CustomFieldsSettingsHandler<TCustomFieldEntity> where TCustomFieldEntity : class, ICustomFieldEntity
    {
        private readonly DbContext context;
        /// <summary>
        /// Queried directly against the database, so field rows added or removed in this context
        /// but not yet saved are not seen when deciding which settings are in use.
        /// </summary>
        private readonly DbSet<TCustomFieldEntity> customFieldsDbSet;
        /// <summary>
        /// May be enumerated several times (Any, Select, and the handler below), so a lazy query
        /// here would run again on each pass.
        /// </summary>
        private readonly IEnumerable<ICustomFieldSettingEntity> customFieldsSettings;
        /// <summary>
        /// Only settings in this sequence can be removed; settings in the database but absent here
        /// are never touched.
        /// </summary>
        private readonly IEnumerable<ICustomFieldSettingEntity> existingCustomFieldsSettings;

        /// <summary>
        /// Initializes a new instance of the CustomFieldsSettingsHandler
        /// </summary>
        /// <param name="context">Database context</param>
        /// <param name="customFieldsDbSet">DbSet for the specific custom field entity type</param>
        /// <param name="customFieldsSettings">New or updated custom field settings to process</param>
        /// <param name="existingCustomFieldsSettings">Existing custom field settings currently in database</param>
        public CustomFieldsSettingsHandler(
            DbContext context,
            DbSet<TCustomFieldEntity> customFieldsDbSet,
            IEnumerable<ICustomFieldSettingEntity> customFieldsSettings,
            IEnumerable<ICustomFieldSettingEntity> existingCustomFieldsSettings)
        {
            this.context = context;
            this.customFieldsSettings = customFieldsSettings;
            this.existingCustomFieldsSettings = existingCustomFieldsSettings;
            this.customFieldsDbSet = customFieldsDbSet;
        }

        /// <summary>
        /// Updates custom field settings by adding/updating new settings and removing obsolete ones
        /// Also removes associated custom fields for settings that are no longer needed
        /// </summary>
        /// <returns>Task that completes when all operations are done</returns>
        public async Task UpdateCustomFieldsSettings()
        {
            // An empty supplied list skips add/update only; the removal step below still runs.
            if (customFieldsSettings.Any())
            {
                // The handler works on the same context, so its additions and updates are tracked
                // alongside the removals made afterwards and saved together.
                var referentialDataHandler = new ReferentialDataHandler<string>(context, customFieldsSettings, existingCustomFieldsSettings);
                referentialDataHandler.AddOrUpdateReferentialData();
            }

            // Removal runs even when no settings were supplied, so an empty input deletes every
            // existing setting that no field references.
            await RemoveCustomFieldsSettingsToDeleteAndCustomFieldsAssociated();
        }

        /// <summary>
        /// Removes obsolete custom field settings and their associated custom fields
        /// This ensures data consistency when configuration changes
        /// </summary>
        /// <returns>Task that completes when removal is done</returns>
        private async Task RemoveCustomFieldsSettingsToDeleteAndCustomFieldsAssociated()
        {
            // Find settings that should be removed (not needed anymore)
            List<ICustomFieldSettingEntity> customFieldsSettingsToRemove = await FindCustomFieldsSettingsToRemove();

            // Remove associated custom fields first (to maintain referential integrity)
            await RemoveCustomFieldsAssociatedToSettings(customFieldsSettingsToRemove);

            // Remove the obsolete settings
            context.RemoveRange(customFieldsSettingsToRemove);
        }

        /// <summary>
        /// Identifies custom field settings that should be removed
        /// These are existing settings that are not in the new/updated settings list
        /// and are not being used by any custom fields
        /// </summary>
        /// <returns>List of custom field settings to remove</returns>
        private async Task<List<ICustomFieldSettingEntity>> FindCustomFieldsSettingsToRemove()
        {
            // Get IDs of settings currently used by custom fields
            var usedCustomFieldSettingIds = await customFieldsDbSet.Select(f => f.CustomFieldSettingId).Distinct().ToArrayAsync();

            // Get IDs of settings that should be kept (both new and existing ones still in use)
            var idsOfFieldToKeep = usedCustomFieldSettingIds.Concat(customFieldsSettings.Select(c => c.Id)).ToHashSet();

            // Find existing settings that should be removed
            var customFieldsSettingsToRemove = existingCustomFieldsSettings
                .Where(m => !idsOfFieldToKeep.Contains(m.Id))
                .ToList();

            // Nothing is deleted yet: RemoveRange in the callers only marks entities as Deleted,
            // and the caller must call SaveChanges for the changes to reach the database.
            return customFieldsSettingsToRemove;
        }

        /// <summary>
        /// Removes custom fields that are associated with settings being removed
        /// This maintains referential integrity by cleaning up orphaned data
        /// </summary>
        /// <param name="customFieldsSettingsToRemove">Settings that are being removed and whose custom fields need cleanup</param>
        /// <returns>Task that completes when cleanup is done</returns>
        private async Task RemoveCustomFieldsAssociatedToSettings(IEnumerable<ICustomFieldSettingEntity> customFieldsSettingsToRemove)
        {
            // Materialised as a list so EF Core can translate Contains into a SQL IN clause; an
            // empty list matches no rows.
            var customFieldSettingIdsToRemove = customFieldsSettingsToRemove.Select(w => w.Id).ToList();

            // Find all custom fields associated with the settings being removed
            var customFieldsToRemove = await customFieldsDbSet
                .Where(w => customFieldSettingIdsToRemove.Contains(w.CustomFieldSettingId))
                .ToListAsync();

            // Remove the custom fields to maintain data integrity
            context.RemoveRange(customFieldsToRemove);
        }
    }
}
