using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

/// <summary>
/// Filters of a worksite query; a null date or a null or empty list leaves that filter off.
/// </summary>
public class WorksiteQueryCriteria
{
    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public List<SystemStatus>? SystemStatus { get; set; }

    public List<Guid>? AssetIds { get; set; }

    /// <summary>
    /// Labels of the asset types.
    /// </summary>
    public List<string>? AssetTypes { get; set; }

    public List<string>? WorksiteCustomFieldIds { get; set; }

    public List<string>? ConfigurationCustomFieldIds { get; set; }
}
