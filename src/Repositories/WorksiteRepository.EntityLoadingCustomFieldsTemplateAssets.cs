/*
 * Partial repository helpers that load one worksite and its related graph within a data container,
 * and reconcile worksite and configuration custom fields by passing the incoming list and the
 * stored rows to CustomFieldsHandler. They also queue history rows built from the old and new
 * worksite, and rebase configurations into the template data container. Rebasing walks the asset's
 * hierarchy chain and adds template copies of any asset missing there. No method here calls
 * SaveChanges directly.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Lordetro.Aquadvanced.Worksites.Shared;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories
{
	internal partial class WorksiteRepository : IWorksiteRepository
	{
		/// <summary>
		/// Returns null when no worksite has this id in the given container. The graph is
		/// untracked, so edits to it are not saved unless it is attached again. Configurations is
		/// included once per branch because each ThenInclude chain loads a single path.
		/// </summary>
		private async Task<WorksiteEntity?> GetEntityById(Guid worksiteId, int dataContainerId)
		{
			return await context.Worksites
				.Where(ws => ws.DataContainerId == dataContainerId)
				.Include(w => w.Operator)
				.Include(w => w.Reason)
				.Include(w => w.Status)
				.Include(w => w.CustomFields!)
				.ThenInclude(c => c.CustomFieldSetting)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.Asset)
						.ThenInclude(a => a.AssetType)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.Asset)
						.ThenInclude(c => c.Parent)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.Constraint)
						.ThenInclude(c => c.AssetType)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.Constraint)
						.ThenInclude(c => c.Unit)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.Unit)
				.Include(w => w.Configurations!)
					.ThenInclude(c => c.ConfigurationCustomFields!)
						.ThenInclude(c => c.CustomFieldSetting!)
				.Include(w => w.Reroutings)
				.AsNoTracking()
				.FirstOrDefaultAsync(w => w.Id == worksiteId);
		}

		private async Task HandleWorksiteCustomFields(WorksiteEntity worksiteEntity, int dataContainerId)
		{
			List<WorksiteCustomFieldEntity> customFields = new();

			// A null collection is passed on as an empty list.
			if (worksiteEntity.CustomFields is not null)
			{
				customFields.AddRange(worksiteEntity.CustomFields);
			}

			// Stored rows are read untracked for this worksite and container, giving the handler
			// the current database state to compare with the incoming list.
			List<WorksiteCustomFieldEntity> dbCustomFields = await context.WorksiteCustomFields
				.Where(w => w.WorksiteId == worksiteEntity.Id && w.DataContainerId == dataContainerId)
				.AsNoTracking()
				.ToListAsync();

			var customFieldsHandler = new CustomFieldsHandler(context, customFields, dbCustomFields);
			customFieldsHandler.UpdateCustomFields();
		}

		private async Task AddWorksiteHistories(WorksiteEntity? existingWorksite, WorksiteEntity updatedWorksiteEntity, string userName, int dataContainerId)
		{
			// existingWorksite may be null. AddRangeAsync only marks the rows as added.
			var worksiteHistoryEntities = new WorksiteHistoryBuilder(existingWorksite, updatedWorksiteEntity, userName, dataContainerId).Build();
			await context.WorksitesHistory.AddRangeAsync(worksiteHistoryEntities);
		}

		private async Task HandleConfigurationCustomFields(ConfigurationEntity configuration, int dataContainerId)
		{
			List<ConfigurationCustomFieldEntity> customFields = new();

			if (configuration.ConfigurationCustomFields is not null)
			{
				customFields.AddRange(configuration.ConfigurationCustomFields);
			}

			List <ConfigurationCustomFieldEntity > dbCustomFields = await context.ConfigurationCustomFields
				.Where(c => c.ConfigurationId == configuration.Id && c.DataContainerId == dataContainerId)
				.AsNoTracking()
				.ToListAsync();

			var customFieldsHandler = new CustomFieldsHandler(context, customFields, dbCustomFields);
			customFieldsHandler.UpdateCustomFields();
		}

		private void AddConfigurationCustomFields(List<ConfigurationCustomFieldEntity> configurationCustomFields)
		{
			foreach (var configurationCustomField in configurationCustomFields)
			{
				// Forcing the Added state makes each field an insert on the next save, even if it
				// already has a key.
				context.Entry(configurationCustomField).State = EntityState.Added;
			}
		}

		/// <summary>
		/// This is a lazy iterator, so the changes and any asset creation run only as results are
		/// enumerated. Configurations whose asset yields no template copy are dropped. The passed
		/// objects are changed in place.
		/// </summary>
		private IEnumerable<ConfigurationEntity> TranslateTemplateConfigurationEntities(IEnumerable<ConfigurationEntity> configurations, int dataContainerId)
		{
			foreach (var configuration in configurations)
			{
				var asset = GetOrCreateAllAssetHierarchyInTemplateDataContainer(dataContainerId, configuration.AssetId);
				if (asset is not null)
				{
					configuration.Id = Guid.NewGuid();
					configuration.DataContainerId = WorksiteConstants.TemplateDataContainerId;
					configuration.Asset = asset;
					configuration.ConfigurationCustomFields = configuration.ConfigurationCustomFields?.Select(cf =>
					{
						// Find checks tracked entities before querying the database.
						cf.CustomFieldSetting = context.ConfigurationCustomFieldsSettings.Find(cf.CustomFieldSettingId);
						cf.DataContainerId = WorksiteConstants.TemplateDataContainerId;
						return cf;
					}).ToList();
					configuration.Constraint = context.Constraints.Find(configuration.ConstraintId);
					configuration.Unit = configuration.UnitId.HasValue ? context.Units.Find(configuration.UnitId.Value) : null;
					configuration.StartDate = DateTimeHelper.UtcMinValue;
					configuration.EndDate = DateTimeHelper.UtcMaxValue;
					yield return configuration;
				}
			}
		}

		private AssetEntity? GetOrCreateAllAssetHierarchyInTemplateDataContainer(int dataContainerId, Guid searchedAssetId)
		{
			// When the asset has no path, the chain is empty, the loop is skipped and null is
			// returned. Otherwise the template of the last id is returned. For example, with chain
			// A, B, C, it returns C's template after creating whichever of A, B and C were
			// missing.
			var assetHierarchyChainIds = context.GetAssetPath(dataContainerId, new[] { searchedAssetId }).FirstOrDefault() ?? Array.Empty<Guid>();
			AssetEntity? assetTemplate = null;
			foreach (var id in assetHierarchyChainIds)
			{
				assetTemplate = context.Assets.Find(id, WorksiteConstants.TemplateDataContainerId);
				if (assetTemplate is null)
				{
					// Each id on the path is expected to exist in the source container.
					var foundAsset = context.Assets.Find(id, dataContainerId)!;
					assetTemplate = new AssetEntity
					{
						Id = foundAsset.Id,
						DataContainerId = WorksiteConstants.TemplateDataContainerId,
						AssetTypeId = foundAsset.AssetTypeId,
						IsSelectable = foundAsset.IsSelectable,
						Label = foundAsset.Label,
						ParentId = foundAsset.ParentId
					};

					// Once added, the copy is tracked, so later Find calls see it and a shared
					// parent is created only once across configurations.
					context.Assets.Add(assetTemplate);
				}
			}
			return assetTemplate;
		}

		private Dictionary<Guid, Quantity> GetQuantitiesByWorksiteEntity(WorksiteEntity? worksite)
		{
			// A null worksite yields an empty dictionary. Otherwise the worksite is passed to the
			// collection overload.
			if (worksite is null)
			{
				return [];
			}
			else
			{
				return GetQuantitiesByWorksiteEntity([worksite]);
			}
		}
	}
}
