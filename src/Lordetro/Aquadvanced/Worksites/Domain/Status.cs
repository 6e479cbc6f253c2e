namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// A worksite status, tied to a fixed system status.
/// </summary>
public class Status(string label, SystemStatus systemStatusId)
{
    public int? Id { get; set; }

    public string Label { get; set; } = label;

    public SystemStatus SystemStatusId { get; set; } = systemStatusId;
}
