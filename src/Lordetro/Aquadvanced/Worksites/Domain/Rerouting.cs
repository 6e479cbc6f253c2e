namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// A flow rerouted from a node of a sub-model to another for a period of a worksite.
/// </summary>
public class Rerouting(DateTime startDate, DateTime endDate, string reroutedSubModel, string reroutedNode,
    string destinationSubModel, string destinationNode, ReroutingMode mode, decimal value)
{
    public Guid? Id { get; set; }

    public DateTime StartDate { get; set; } = startDate;

    public DateTime EndDate { get; set; } = endDate;

    public string ReroutedSubModel { get; set; } = reroutedSubModel;

    public string ReroutedNode { get; set; } = reroutedNode;

    public string DestinationSubModel { get; set; } = destinationSubModel;

    public string DestinationNode { get; set; } = destinationNode;

    public ReroutingMode Mode { get; set; } = mode;

    public decimal Value { get; set; } = value;
}
