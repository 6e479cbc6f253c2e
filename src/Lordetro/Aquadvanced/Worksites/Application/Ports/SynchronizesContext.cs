/*
 * Carries one synchronization's worksites to add, update and delete, the removed configuration ids
 * and the acting user; the lists and the name start empty rather than null.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

/// <summary>
/// The changes of one synchronization, written together.
/// </summary>
public class SynchronizesContext
{
    public string UserName { get; set; } = string.Empty;

    public List<Worksite> WorksitesToAdd { get; set; } = [];

    public List<Worksite> WorksitesToUpdate { get; set; } = [];

    public List<Worksite> WorksitesToDelete { get; set; } = [];

    public List<Guid> DeletedConfigurationIds { get; set; } = [];
}
