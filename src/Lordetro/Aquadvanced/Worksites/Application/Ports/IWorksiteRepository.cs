using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

/// <summary>
/// Stores the worksites of a data container (1 by default, -1 for the templates), with their
/// configurations, reroutings, custom fields and history.
/// </summary>
public interface IWorksiteRepository
{
    Task<Worksite> Create(Worksite worksite, int dataContainerId = 1);

    Task<Worksite> GetById(Guid worksiteId, int dataContainerId = 1);

    Task Update(Worksite worksite, string userName, int dataContainerId = 1);

    Task Delete(Worksite worksite, int dataContainerId = 1);

    Task SynchronizeWorksitesAndConfigurations(SynchronizesContext context);

    Task InactiveWorksitesByExternIds(List<string> inactiveWorksitesIds);

    Task<IEnumerable<Worksite>> GetWorksites(DateTime startDate, DateTime endDate, int dataContainerId = 1);

    Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(DateTime startDate, DateTime endDate, List<SystemStatus>? systemStatus = null, int dataContainerId = 1);

    Task<IEnumerable<Worksite>> GetWorksitesWithCustomFields(WorksiteQueryCriteria criteria, int dataContainerId = 1);

    Task<List<RegisteredConstraint>> GetRegisteredConstraints(DateTime startDate, DateTime endDate, int dataContainerId = 1);

    Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName);

    Task<IEnumerable<Worksite>> GetApplicationWorksites(string applicationName, DateTime startDate, DateTime endDate);

    Task<IReadOnlyCollection<Configuration>> AddWorksiteConfigurations(Worksite worksite, int dataContainerId = 1, bool isTemplate = false, bool forceWorksiteToInactive = false);

    Task UpdateWorksiteConfiguration(Worksite worksite, Guid configurationId, int dataContainerId = 1, bool isTemplate = false, bool forceWorksiteToInactive = false);

    Task DeleteWorksiteConfigurations(Worksite worksite, int dataContainerId = 1);

    Task<Rerouting> AddWorksiteRerouting(Worksite worksite, int dataContainerId = 1);

    Task UpdateWorksiteRerouting(Worksite worksite, Guid reroutingId, int dataContainerId = 1);

    Task DeleteWorksiteReroutings(Worksite worksite, int dataContainerId = 1);

    Task<Worksite> CreateWorksiteTemplate(Guid worksiteId, string userName, int dataContainerId = 1);

    Task<IEnumerable<Worksite>> GetWorksiteTemplates();

    Task CreateDataContainer(int sourceDataContainerId, int newDataContainerId, DateTime? minDate, DateTime? maxDate);

    Task DeleteDataContainer(int dataContainerId);
}
