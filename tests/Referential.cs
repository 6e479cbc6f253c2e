using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

/// <summary>
/// Referential data stored through its own repositories: a status, an operator, a reason, a unit,
/// an asset type, two constraints (one on a quantity of factor 1000), a three-level asset chain
/// and one custom field setting of each kind.
/// </summary>
internal sealed class Referential
{
    public static readonly DateTime Day = new(2027, 3, 1, 0, 0, 0, DateTimeKind.Utc);

    public static Quantity Flow { get; } = new(Guid.NewGuid(), "L/s", 1000);
    public Status Planned { get; } = new("Planned", SystemStatus.Initial) { Id = 1 };
    public Operator Operator { get; } = new("Team A") { Id = 1 };
    public Reason Reason { get; } = new("Leak") { Id = 1 };
    public Unit Unit { get; } = new("m3/s") { Id = 1 };
    public AssetType Pipe { get; } = new("Pipe", "PIP") { Id = 1 };
    public Constraint Closed { get; }
    public Constraint Limited { get; }
    public Asset Root { get; }
    public Asset Middle { get; }
    public Asset Leaf { get; }
    public CustomFieldSetting WorksiteSetting { get; } = new("wcf", "Contractor", "Text", null);
    public CustomFieldSetting ConfigurationSetting { get; } = new("ccf", "Valve", "Text", null);

    private Referential()
    {
        Closed = new Constraint("Closed", Pipe, null, false, false, null, null, null) { Id = 1 };
        Limited = new Constraint("Limited flow", Pipe, null, true, false, null, Unit.Id, Flow.Id) { Id = 2 };
        Root = new Asset("Network", false) { Id = Guid.NewGuid() };
        Middle = new Asset("Sector", false) { Id = Guid.NewGuid(), Parent = Root };
        Leaf = new Asset("Main pipe", true) { Id = Guid.NewGuid(), Parent = Middle, AssetType = Pipe };
    }

    public static async Task<Referential> Seed(TestHost host)
    {
        var r = new Referential();
        await host.Call<IStatusRepository>(p => p.Update([r.Planned]));
        await host.Call<IOperatorRepository>(p => p.Update([r.Operator]));
        await host.Call<IReasonRepository>(p => p.Update([r.Reason]));
        await host.Call<IUnitRepository>(p => p.Update([r.Unit]));
        await host.Call<IAssetTypeRepository>(p => p.Update([r.Pipe]));
        await host.Call<IConstraintRepository>(p => p.Update([r.Closed, r.Limited]));
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Middle, r.Leaf]));
        await host.Call<IWorksiteCustomFieldSettingRepository>(p => p.Update([r.WorksiteSetting]));
        await host.Call<IConfigurationCustomFieldSettingRepository>(p => p.Update([r.ConfigurationSetting]));
        return r;
    }

    /// <summary>
    /// An active worksite over ten days from <see cref="Day"/>, with one configuration of each
    /// constraint on the leaf asset, one rerouting and one custom field of each kind.
    /// </summary>
    public Worksite NewWorksite(string name = "Main street")
    {
        var worksite = new Worksite(name, Day, Day.AddDays(10), "tester", Day.AddDays(-1), Planned)
        {
            Code = "MS",
            Operator = Operator,
            IsActive = true,
            CustomFields = [new CustomField(WorksiteSetting, null, "ACME", null, null)]
        };
        worksite.SetReason(Reason, null);
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(2), Leaf, "closure", Closed)
        {
            CustomFields = [new CustomField(ConfigurationSetting, null, "V1", null, null)]
        }, false);
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(5), Leaf, "limit", Limited) { Value = 2.5m, Unit = Unit }, false);
        worksite.AddRerouting(new Rerouting(Day, Day.AddDays(1), "north", "n1", "south", "s1", 0, 10m));
        return worksite;
    }
}
