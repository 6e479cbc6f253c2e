/*
 * Declares the storage contract for worksites: creating, reading, updating and deleting them,
 * applying synchronization batches, managing their configurations and reroutings, making
 * templates, and copying or deleting whole data containers. Most calls take a data container id
 * that defaults to the same constant.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

/// <summary>
/// Stores the worksites of a data container (1 by default, -1 for the templates), with their
/// configurations, reroutings, custom fields and history.
/// </summary>
public interface IWorksiteRepository
{
    /// <summary>
    /// Returns the worksite as stored; the example reads its Id from this result rather than from
    /// the object passed in.
    /// </summary>
    Task<Worksite> Create(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task<Worksite> GetById(Guid worksiteId, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    /// <summary>
    /// Takes the name of the user making the change, unlike Create and Delete.
    /// </summary>
    Task Update(Worksite worksite, string userName, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task Delete(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task SynchronizeWorksitesAndConfigurations(SynchronizesContext context);

    Task InactiveWorksitesByExternIds(List<string> inactiveWorksitesIds);

    Task<IEnumerable<Worksite>> GetWorksites(DateTime startDate, DateTime endDate, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    /// <summary>
    /// Filters by a date range, and optionally by system statuses, with a null list meaning no
    /// status filter.
    /// </summary>
    Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(DateTime startDate, DateTime endDate, List<SystemStatus>? systemStatus = null, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    /// <summary>
    /// Filters with the criteria object instead, where each null date and each null or empty list
    /// leaves that filter off.
    /// </summary>
    Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(WorksiteQueryCriteria criteria, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task<List<RegisteredConstraint>> GetRegisteredConstraints(DateTime startDate, DateTime endDate, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    /// <summary>
    /// Neither overload takes a data container id.
    /// </summary>
    Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName);

    Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName, DateTime startDate, DateTime endDate);

    /// <summary>
    /// Returns the configurations that were added, as a read-only collection.
    /// </summary>
    Task<IReadOnlyCollection<Configuration>> AddWorksiteConfigurations(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId, bool isTemplate = false, bool forceWorksiteToInactive = false);

    /// <summary>
    /// Picks one configuration of the worksite by its Guid.
    /// </summary>
    Task UpdateWorksiteConfiguration(Worksite worksite, Guid configurationId, int dataContainerId = WorksiteConstants.DefaultDataContainerId, bool isTemplate = false, bool forceWorksiteToInactive = false);

    Task DeleteWorksiteConfigurations(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task<Rerouting> AddWorksiteRerouting(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task UpdateWorksiteRerouting(Worksite worksite, Guid reroutingId, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task DeleteWorksiteReroutings(Worksite worksite, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    /// <summary>
    /// Builds the template from a stored worksite id and returns it as a worksite.
    /// </summary>
    Task<Worksite> CreateWorksiteTemplate(Guid worksiteId, string userName, int dataContainerId = WorksiteConstants.DefaultDataContainerId);

    Task<IEnumerable<Worksite>> GetWorksiteTemplates();

    /// <summary>
    /// Copies from a source container into a new one; both date bounds are optional.
    /// </summary>
    Task CreateDataContainer(int sourceDataContainerId, int newDataContainerId, DateTime? minDate, DateTime? maxDate);

    Task DeleteDataContainer(int dataContainerId);
}
