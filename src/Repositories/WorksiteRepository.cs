using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal partial class WorksiteRepository(
	WorksitesDbContext context,
	IEntityStore entityStore
) : IWorksiteRepository
{
	private readonly WorksitesDbContext context = context;
	private readonly IEntityStore entityStore = entityStore;

	public async Task<Worksite> Create(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		return await Create(worksite, true, dataContainerId);
	}

	/// <summary>
	/// When commit is false, nothing reaches the database here, and the returned Worksite reflects
	/// the entity state before any save. Synchronization relies on this to batch several creates
	/// into one SaveChangesAsync.
	/// </summary>
	private async Task<Worksite> Create(Worksite worksite, bool commit, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		WorksiteEntity worksiteEntity = WorksiteEntityMapping
			.ToEntity(worksite, dataContainerId);
		// Setting Entry(...).State changes only that one entity and does not walk the graph. So
		// each configuration, rerouting and custom field must be marked Added on its own, or it
		// would not be inserted with the worksite.
		if (worksite.Configurations.Count > 0)
		{
			foreach (var configurationEntity in worksiteEntity.Configurations)
			{
				context.Entry(configurationEntity).State = EntityState.Added;
				if (configurationEntity.ConfigurationCustomFields != null)
				{
					AddConfigurationCustomFields(configurationEntity.ConfigurationCustomFields);
				}
			}
		}
		if (worksite.Reroutings.Count > 0)
		{
			foreach (var reroutingEntity in worksiteEntity.Reroutings)
			{
				context.Entry(reroutingEntity).State = EntityState.Added;
			}
		}
		if (worksiteEntity.CustomFields?.Count > 0)
		{
			AddWorksiteCustomFields(worksiteEntity.CustomFields);
		}
		// The root is marked last, but all Added entries go into the same SaveChangesAsync, and EF
		// orders the inserts by their relationships.
		context.Entry(worksiteEntity).State = EntityState.Added;
		if (commit)
		{
			await context.SaveChangesAsync().ConfigureAwait(false);
		}
		var quantityByQuantityId = GetQuantitiesByWorksiteEntity(worksiteEntity);
		// The template flag is true only when dataContainerId equals the template container id.
		// For every other container it is false.
		return WorksiteEntityMapping.ToDomain(worksiteEntity, quantityByQuantityId, dataContainerId == WorksiteConstants.TemplateDataContainerId);
	}

	/// <summary>
	/// The parameter named context hides the field, so the DbContext is reached through
	/// this.context throughout this method. Adds, updates, configuration additions and deletions
	/// are only queued until the single save at the end.
	/// </summary>
	public async Task SynchronizeWorksitesAndConfigurations(SynchronizesContext context)
	{
		foreach (var worksiteToAdd in context.WorksitesToAdd)
		{
			await Create(worksiteToAdd, false);
		}

		foreach (var worksiteToUpdate in context.WorksitesToUpdate)
		{
			await UpdateOnSynchronize(worksiteToUpdate, context.UserName);
			// Runs after the update so that configurations still carrying an empty Id are added as
			// new rows next to the modified worksite.
			AddWorksiteConfigurationsOnSynchronize(worksiteToUpdate);
		}
		foreach (var worksite in context.WorksitesToDelete)
		{
			// A deletion needs no database read: a freshly mapped entity carrying the key is
			// attached as Deleted.
			var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, WorksiteConstants.DefaultDataContainerId);
			this.context.Entry(worksiteEntity).State = EntityState.Deleted;
		}
		await DeleteWorksiteConfigurationsOnSynchronize(context.DeletedConfigurationIds);
		await this.context.SaveChangesAsync();
	}

	private async Task UpdateOnSynchronize(Worksite worksite, string userName, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		// worksite.Id must have a value. A null Id makes .Value throw InvalidOperationException
		// before any query runs.
		WorksiteEntity? existingWorksiteEntity = await GetEntityById(worksite.Id!.Value, dataContainerId).ConfigureAwait(false);
		if (existingWorksiteEntity == null)
		{
			throw new NotFoundException();
		}
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);
		// History is built by comparing the stored entity with the incoming one, and this happens
		// before the incoming entity is tracked as Modified.
		await AddWorksiteHistories(existingWorksiteEntity, worksiteEntity, userName, dataContainerId);
		// Modified marks every scalar property as changed, so the stored row is overwritten with
		// all incoming values, not only the ones that differ.
		context.Entry(worksiteEntity).State = EntityState.Modified;

		await HandleWorksiteCustomFields(worksiteEntity, dataContainerId);
	}

	private void AddWorksiteConfigurationsOnSynchronize(Worksite worksite)
	{
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, WorksiteConstants.DefaultDataContainerId);
		// Guid.Empty identifies configurations that have not been stored yet. Configurations that
		// already have an id are left to the worksite update.
		List<ConfigurationEntity> addedConfigurations = worksiteEntity.Configurations
			.Where(c => c.Id == Guid.Empty)
			.ToList();
		foreach (var configurationEntity in addedConfigurations)
		{
			context.Entry(configurationEntity).State = EntityState.Added;
			if (configurationEntity.ConfigurationCustomFields != null)
			{
				AddConfigurationCustomFields(configurationEntity.ConfigurationCustomFields);
			}
		}
	}

	private async Task DeleteWorksiteConfigurationsOnSynchronize(IEnumerable<Guid> configurationIds)
	{
		// Contains becomes an IN filter. An empty id list loads nothing and queues no deletions.
		var toDelete = await context.Configurations.Where(c => configurationIds.Contains(c.Id))
			.ToListAsync();
		foreach (var configuration in toDelete)
		{
			context.Entry(configuration).State = EntityState.Deleted;
		}
	}

	public async Task InactiveWorksitesByExternIds(List<string> inactiveWorksitesIds)
	{
		// Null ids are dropped and duplicates collapse, so ["A", null, "A"] becomes {"A"}. Only
		// worksites that are still active are loaded, and only their IsActive column is flagged as
		// modified.
		var worksitesToInactiveIds = inactiveWorksitesIds.Where(x => x is not null).ToHashSet();
		var worksitesToInactive = await context.Worksites.Where(w => worksitesToInactiveIds.Contains(w.ExternId) && w.IsActive == true).ToListAsync().ConfigureAwait(false);
		foreach (var worksiteEntity in worksitesToInactive)
		{
			worksiteEntity.IsActive = false;
			context.Entry(worksiteEntity).Property(x => x.IsActive).IsModified = true;
		}
	}

	public async Task<Worksite> GetById(Guid worksiteId, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		var entity = await GetEntityById(worksiteId, dataContainerId);
		var quantityByQuantityId = GetQuantitiesByWorksiteEntity(entity);
		return WorksiteEntityMapping.ToDomain(entity, quantityByQuantityId, dataContainerId == WorksiteConstants.TemplateDataContainerId);
	}

	public async Task Update(Worksite worksite, string userName, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		WorksiteEntity? existingWorksiteEntity = await GetEntityById(worksite.Id!.Value, dataContainerId).ConfigureAwait(false);
		if (existingWorksiteEntity == null)
		{
			throw new NotFoundException();
		}
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);
		await AddWorksiteHistories(existingWorksiteEntity, worksiteEntity, userName, dataContainerId);
		context.Entry(worksiteEntity).State = EntityState.Modified;

		await HandleWorksiteCustomFields(worksiteEntity, dataContainerId);
		await context.SaveChangesAsync().ConfigureAwait(false);
	}

	public async Task<IReadOnlyCollection<Configuration>> AddWorksiteConfigurations(
		Worksite worksite,
		int dataContainerId = WorksiteConstants.DefaultDataContainerId,
		bool isTemplate = false,
		bool forceWorksiteToInactive = false
	)
	{
		// isTemplate redirects the mapping and lookups to the template container, but the asset
		// hierarchy call still receives the original dataContainerId. For example, with isTemplate
		// true and dataContainerId 5, the configurations are written to the template container
		// while the hierarchy call gets 5.
		var currentDataContainerId = isTemplate ? WorksiteConstants.TemplateDataContainerId : dataContainerId;
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, currentDataContainerId);
		ForceWorksiteToInactive(worksiteEntity, forceWorksiteToInactive);

		var toReturn = new List<Configuration>();
		var quantityByQuantityId = GetQuantitiesByWorksiteEntity(worksiteEntity);
		// Passing Guid.Empty selects the configurations of the mapped worksite that have not been
		// stored yet in the current container.
		var configurationsToAdd = FindConfigurationInWorksite(worksiteEntity, Guid.Empty, currentDataContainerId);
		foreach (var configurationToAdd in configurationsToAdd)
		{
			GetOrCreateAllAssetHierarchyInTemplateDataContainer(
				dataContainerId: dataContainerId,
				searchedAssetId: configurationToAdd.AssetId
			);
			// Values are converted out of display units before tracking, so the stored values and
			// the returned domain object both come from the converted entity and the same quantity
			// lookup.
			ConvertValueFromDisplayUnit(configurationToAdd, quantityByQuantityId);
			context.Entry(configurationToAdd).State = EntityState.Added;
			if (configurationToAdd.ConfigurationCustomFields != null)
			{
				AddConfigurationCustomFields(configurationToAdd.ConfigurationCustomFields);
			}
			toReturn.Add(ConfigurationEntityMapping.ToDomain(configurationToAdd, quantityByQuantityId));
		}
		await context.SaveChangesAsync().ConfigureAwait(false);
		return toReturn;
	}

	public async Task<Rerouting> AddWorksiteRerouting(
		Worksite worksite,
		int dataContainerId = WorksiteConstants.DefaultDataContainerId
	)
	{
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);

		var reroutingToAdd = FindReroutingInWorksite(worksiteEntity, Guid.Empty, dataContainerId);

		context.Entry(reroutingToAdd).State = EntityState.Added;
		await context.SaveChangesAsync().ConfigureAwait(false);

		return ReroutingEntityMapping.ToDomain(reroutingToAdd);
	}

	public async Task UpdateWorksiteConfiguration(
		Worksite worksite,
		Guid configurationId,
		int dataContainerId = WorksiteConstants.DefaultDataContainerId,
		bool isTemplate = false,
		bool forceWorksiteToInactive = false
	)
	{
		var currentDataContainerId = isTemplate ? WorksiteConstants.TemplateDataContainerId : dataContainerId;
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, currentDataContainerId);
		ForceWorksiteToInactive(worksiteEntity, forceWorksiteToInactive);
		// First() throws if the worksite holds no configuration with this id in the current
		// container.
		var configurationToUpdate = FindConfigurationInWorksite(worksiteEntity, configurationId, currentDataContainerId).First();
		ConvertValueFromDisplayUnit(configurationToUpdate, GetQuantitiesByWorksiteEntity(worksiteEntity));
		// The previous asset id is read with AsNoTracking, so no tracked instance with the same
		// key clashes with the mapped configuration that is attached as Modified below.
		var previousAssetId = context.Configurations
			.AsNoTracking()
			.FirstOrDefault(c => c.Id == configurationToUpdate.Id && c.DataContainerId == currentDataContainerId)
			?.AssetId;
		GetOrCreateAllAssetHierarchyInTemplateDataContainer(
			dataContainerId: dataContainerId,
			searchedAssetId: configurationToUpdate.AssetId
		);
		context.Entry(configurationToUpdate).State = EntityState.Modified;
		await HandleConfigurationCustomFields(configurationToUpdate, currentDataContainerId);

		// Assets are purged only when the configuration moved to a different asset, and only when
		// the current container is the template container.
		if (previousAssetId != configurationToUpdate.AssetId)
		{
			PurgeAssetsIfTemplateDataContainer(currentDataContainerId, [configurationToUpdate.Id]);
		}

		await context.SaveChangesAsync().ConfigureAwait(false);
	}

	public async Task UpdateWorksiteRerouting(Worksite worksite, Guid reroutingId, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		// The rerouting is taken from the incoming worksite and written back in full as Modified,
		// with no read of the stored row.
		var toUpdate = FindReroutingInWorksite(WorksiteEntityMapping.ToEntity(worksite, dataContainerId), reroutingId, dataContainerId);

		context.Entry(toUpdate).State = EntityState.Modified;
		await context.SaveChangesAsync().ConfigureAwait(false);
	}

	public async Task DeleteWorksiteConfigurations(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		//Get worksite from the database in order to get Configuration
		WorksiteEntity foundWorksite = await GetEntityById(worksite.Id!.Value, dataContainerId) ?? throw new InvalidOperationException("Worksite not found");

		var updatedWorksite = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);
		var remainingIds = new HashSet<Guid>(updatedWorksite.Configurations.Select(c => c.Id));
		var deletedConfigs = new List<Guid>();
		// For example, if the stored ids are {A, B, C} and the incoming ids are {A, C}, then B is
		// marked Deleted and passed to the asset purge.
		foreach (var configuration in foundWorksite.Configurations.Where(configuration => !remainingIds.Contains(configuration.Id)))
		{
			context.Entry(configuration).State = EntityState.Deleted;
			deletedConfigs.Add(configuration.Id);
		}

		PurgeAssetsIfTemplateDataContainer(dataContainerId, [.. deletedConfigs]);

		await context.SaveChangesAsync().ConfigureAwait(false);
	}
	public async Task DeleteWorksiteReroutings(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		//Get worksite from the database in order to get Reroutings
		WorksiteEntity foundWorksite = await GetEntityById(worksite.Id!.Value, dataContainerId) ?? throw new InvalidOperationException("Worksite not found");

		var updatedWorksite = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);
		// remainingIds is a lazy query and is evaluated again for each stored rerouting. ToList
		// fixes the set to delete before any state changes.
		var remainingIds = updatedWorksite.Reroutings.Select(c => c.Id);
		foreach (var rerouting in foundWorksite.Reroutings.Where(r => !remainingIds.Contains(r.Id)).ToList())
		{
			context.Entry(rerouting).State = EntityState.Deleted;
		}

		await context.SaveChangesAsync().ConfigureAwait(false);
	}

	public async Task Delete(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
	{
		var worksiteEntity = WorksiteEntityMapping.ToEntity(worksite, dataContainerId);
		context.Entry(worksiteEntity).State = EntityState.Deleted;
		// Every configuration must have an Id, or .Value throws before SaveChangesAsync runs,
		// leaving the worksite marked Deleted but not saved.
		PurgeAssetsIfTemplateDataContainer(dataContainerId, [.. worksite.Configurations.Select(c => c.Id!.Value)]);
		await context.SaveChangesAsync().ConfigureAwait(false);
	}

}
