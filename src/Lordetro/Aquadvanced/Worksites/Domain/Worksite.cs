namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// A period of works, with its configurations on assets, its reroutings, custom fields and history.
/// </summary>
public class Worksite(string name, DateTime startDate, DateTime endDate, string creationUser, DateTime creationDate, Status status)
{
    public Guid? Id { get; set; }

    public string Name { get; set; } = name;

    public string? Code { get; set; }

    public string? Description { get; set; }

    public DateTime StartDate { get; set; } = startDate;

    public DateTime EndDate { get; set; } = endDate;

    public string CreationUser { get; set; } = creationUser;

    public DateTime CreationDate { get; set; } = creationDate;

    public Status Status { get; set; } = status;

    public Operator? Operator { get; set; }

    public Reason? Reason { get; private set; }

    public string? CustomReason { get; private set; }

    public List<CustomField> CustomFields { get; set; } = [];

    public List<WorksiteHistory> Histories { get; set; } = [];

    public List<Configuration> Configurations { get; } = [];

    public List<Rerouting> Reroutings { get; } = [];

    public string? ExternApplication { get; set; }

    public string? ExternId { get; set; }

    public bool IsActive { get; set; }

    public void SetReason(Reason? reason, string? customReason)
    {
        Reason = reason;
        CustomReason = customReason;
    }

    /// <summary>
    /// Refuses a configuration whose dates fall outside the worksite's dates, unless the check is
    /// skipped (templates carry configurations over the whole date range).
    /// </summary>
    public void AddConfiguration(Configuration configuration, bool skipConfigurationDateRangeValidation)
    {
        if (!skipConfigurationDateRangeValidation
            && (configuration.StartDate < StartDate || configuration.EndDate > EndDate))
        {
            throw new ArgumentException("The configuration dates fall outside the worksite dates", nameof(configuration));
        }

        Configurations.Add(configuration);
    }

    public void AddRerouting(Rerouting rerouting)
    {
        Reroutings.Add(rerouting);
    }
}
