/*
 * Checks the referential repositories (operators, reasons, statuses, units, constraints, asset
 * types, assets and custom field settings) and the worksite history through their ports. Each test
 * starts from its own host. It seeds data, often through Referential.Seed, then calls Update with
 * a new complete list. It then reads back to check that listed entries are added or overwritten
 * and missing ones are removed, except where a worksite, configuration, asset or constraint still
 * refers to them. Every host.Call resolves the port in a new scope, so each step is a separate
 * call into the layer.
 */
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

public class ReferentialTests
{
    [Fact]
    public async Task Operators_reasons_and_statuses_update_adds_overwrites_and_removes_the_missing_entries_no_worksite_uses()
    {
        // TestHost names its in-memory database with a new Guid, so this test shares no rows with
        // any other.
        using var host = new TestHost();
        await host.Call<IOperatorRepository>(p => p.Update([new("A") { Id = 1 }, new("B") { Id = 2 }, new("C") { Id = 3 }]));
        await host.Call<IReasonRepository>(p => p.Update([new("A") { Id = 1 }, new("B") { Id = 2 }, new("C") { Id = 3 }]));
        await host.Call<IStatusRepository>(p => p.Update([new("A", SystemStatus.Initial) { Id = 1 }, new("B", SystemStatus.Initial) { Id = 2 }, new("C", SystemStatus.Initial) { Id = 3 }]));
        // The worksite refers to status, operator and reason 3, which makes entry "C" the one in
        // use in each list.
        var worksite = new Worksite("Used", Referential.Day, Referential.Day, "tester", Referential.Day, new Status("C", SystemStatus.Initial) { Id = 3 })
        {
            Operator = new Operator("C") { Id = 3 }
        };
        // SetReason takes a reason entity or a free-text reason; passing null for the text leaves
        // only the entity set, as the Storm case in WorksiteRepositoryTests shows the other way
        // round.
        worksite.SetReason(new Reason("C") { Id = 3 }, null);
        await host.Call<IWorksiteRepository>(p => p.Create(worksite));

        // The new lists omit ids 2 and 3, rename 1 and add 4. The expected outcome is: 1 becomes
        // A2, 2 is removed because nothing uses it, 3 survives although it is unlisted, and 4 is
        // added.
        await host.Call<IOperatorRepository>(p => p.Update([new("A2") { Id = 1 }, new("D") { Id = 4 }]));
        await host.Call<IReasonRepository>(p => p.Update([new("A2") { Id = 1 }, new("D") { Id = 4 }]));
        await host.Call<IStatusRepository>(p => p.Update([new("A2", SystemStatus.Initial) { Id = 1 }, new("D", SystemStatus.Initial) { Id = 4 }]));

        // The strings are compared after Order(), so the repository's own ordering does not matter
        // here.
        string[] expected = ["1 A2", "3 C", "4 D"];
        Assert.Equal(expected, (await host.Call<IOperatorRepository, IEnumerable<Operator>>(p => p.GetOperators())).Select(o => $"{o.Id} {o.Label}").Order());
        Assert.Equal(expected, (await host.Call<IReasonRepository, IEnumerable<Reason>>(p => p.GetReasons())).Select(o => $"{o.Id} {o.Label}").Order());
        Assert.Equal(expected, (await host.Call<IStatusRepository, IEnumerable<Status>>(p => p.GetStatus())).Select(o => $"{o.Id} {o.Label}").Order());
        Assert.Equal("A2", (await host.Call<IOperatorRepository, Operator>(p => p.GetById(1))).Label);
        // Id 2 was dropped from the list and no worksite used it, so GetById returns null rather
        // than throwing.
        Assert.Null(await host.Call<IReasonRepository, Reason>(p => p.GetById(2)));
        Assert.Equal("D", (await host.Call<IStatusRepository, Status>(p => p.GetById(4))).Label);
    }

    [Fact]
    public async Task Initial_status_is_the_one_marked_initial_and_null_when_none_is()
    {
        using var host = new TestHost();
        // The cast value is some status other than SystemStatus.Initial, so with this single row
        // there is no initial status and the call yields null.
        await host.Call<IStatusRepository>(p => p.Update([new("Started", (SystemStatus)1) { Id = 1 }]));
        Assert.Null(await host.Call<IStatusRepository, Status>(p => p.GetInitialStatus()));

        // Update replaces the whole list, so Started has to be listed again next to the new
        // Planned row, which is marked Initial.
        await host.Call<IStatusRepository>(p => p.Update([new("Started", (SystemStatus)1) { Id = 1 }, new("Planned", SystemStatus.Initial) { Id = 2 }]));

        Assert.Equal("Planned", (await host.Call<IStatusRepository, Status>(p => p.GetInitialStatus())).Label);
    }

    [Fact]
    public async Task Units_constraints_and_asset_types_are_kept_while_a_configuration_asset_or_constraint_uses_them()
    {
        // The entities passed here go into the IEntityStore singleton that TestHost registers.
        using var host = new TestHost(null, Referential.Flow);
        var r = await Referential.Seed(host);
        await host.Call<IWorksiteRepository>(p => p.Create(r.NewWorksite()));
        AssetType valve = new("Valve", "VLV") { Id = 2 }, meter = new("Meter", "MTR") { Id = 3 }, gauge = new("Gauge", "GAU") { Id = 4 };
        var shut = new Constraint("Shut", valve, null, null, null, null, null, null) { Id = 3 };
        await host.Call<IAssetTypeRepository>(p => p.Update([r.Pipe, valve, meter, gauge]));
        await host.Call<IUnitRepository>(p => p.Update([r.Unit, new Unit("bar") { Id = 2 }]));
        // Shut points at valve and Read at gauge. Valve and gauge are only reachable through these
        // constraints.
        await host.Call<IConstraintRepository>(p => p.Update([r.Closed, r.Limited, shut, new Constraint("Read", gauge, null, null, null, null, null, null) { Id = 4 }]));
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Middle, r.Leaf,
            new Asset("Second pipe", true) { Id = Guid.NewGuid(), AssetType = r.Pipe },
            new Asset("Meter 1", true) { Id = Guid.NewGuid(), AssetType = meter }]));

        // An empty list removes every unused unit. The seeded unit (id 1) stays because the
        // worksite's configurations use it, and bar (id 2) goes.
        await host.Call<IUnitRepository>(p => p.Update([]));
        // Closed and Limited stay because the worksite's configurations use them, even though only
        // Shut is listed. Read is removed.
        await host.Call<IConstraintRepository>(p => p.Update([shut]));
        // The order of these updates matters. Gauge is removed only because Read, its single
        // constraint, was removed one line above. Valve stays through Shut, Meter through the
        // Meter 1 asset, and Pipe through its assets and constraints.
        await host.Call<IAssetTypeRepository>(p => p.Update([]));

        Assert.Equal([1], (await host.Call<IUnitRepository, IEnumerable<Unit>>(p => p.GetUnits())).Select(u => u.Id));
        Assert.Equal(["Closed", "Limited flow"], (await host.Call<IConstraintRepository, IEnumerable<Constraint>>(p => p.GetConstraintsByAssetTypeId(1))).Select(c => c.Label).Order());
        Assert.Equal("Shut", (await host.Call<IConstraintRepository, Constraint?>(p => p.GetById(3)))!.Label);
        Assert.Null(await host.Call<IConstraintRepository, Constraint?>(p => p.GetById(4)));
        Assert.Equal(["Meter", "Pipe", "Valve"], (await host.Call<IAssetTypeRepository, IEnumerable<AssetType?>>(p => p.GetAssetTypes())).Select(t => t!.Label).Order());
        // Only types of assets built with true as the second argument count here. That is Pipe and
        // Meter; Valve is used by a constraint alone.
        Assert.Equal(["Meter", "Pipe"], (await host.Call<IAssetTypeRepository, IEnumerable<AssetType>>(p => p.GetAssetTypesLinkedToSelectableAssets())).Select(t => t.Label).Order());
    }

    [Fact]
    public async Task A_constraint_without_an_asset_type_is_stored()
    {
        using var host = new TestHost();

        // The asset type is null on purpose, to check that a constraint can be stored without one.
        await host.Call<IConstraintRepository>(p => p.Update([new Constraint("Closed", null!, null, null, null, null, null, null) { Id = 1 }]));

        // The DbContext is read directly, bypassing the port, so the stored foreign key value
        // itself can be checked.
        using var scope = host.Provider.CreateScope();
        var stored = Assert.Single(scope.ServiceProvider.GetRequiredService<WorksitesDbContext>().Constraints);
        // A missing asset type is stored as AssetTypeId 0, not left out.
        Assert.Equal(("Closed", 0), (stored.Label, stored.AssetTypeId));
    }

    [Fact]
    public async Task Assets_are_read_with_their_parent_chain_and_type_and_selectable_ones_by_label()
    {
        using var host = new TestHost();
        var r = await Referential.Seed(host);
        // Air valve hangs under Middle and is built as selectable, which gives GetSelectableAssets
        // a second result.
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Middle, r.Leaf, new Asset("Air valve", true) { Id = Guid.NewGuid(), Parent = r.Middle }]));

        var leaf = await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Leaf.Id!.Value));

        // One read returns the whole chain: Leaf, then its parent Sector, then the grandparent
        // Network, plus the Pipe type.
        Assert.Equal(("Main pipe", "Pipe", "Sector", "Network"), (leaf!.Label, leaf.AssetType!.Label, leaf.Parent!.Label, leaf.Parent.Parent!.Label));
        // No Order() is applied here, so the repository itself must return the selectable assets
        // sorted by label.
        Assert.Equal(["Air valve", "Main pipe"], (await host.Call<IAssetRepository, IEnumerable<Asset>>(p => p.GetSelectableAssets())).Select(a => a.Label));
    }

    [Fact]
    public async Task Asset_update_removes_the_missing_assets_of_its_container_clearing_their_children_and_configurations()
    {
        using var host = new TestHost(null, Referential.Flow);
        var r = await Referential.Seed(host);
        var worksite = r.NewWorksite();
        // This configuration on Middle makes Middle an asset that a configuration uses in
        // container 1.
        worksite.AddConfiguration(new Configuration(Referential.Day, Referential.Day.AddDays(1), r.Middle, "on sector", r.Closed), false);
        var created = await host.Call<IWorksiteRepository, Worksite>(p => p.Create(worksite));
        // A copy of Middle with the same id is written into container 2, to check that the later
        // removal touches container 1 only.
        await host.Call<IAssetRepository>(p => p.Update([new Asset("Sector copy", false) { Id = r.Middle.Id }], 2));
        var hydrant = new Asset("Hydrant", true) { Id = Guid.NewGuid(), Parent = r.Root };
        // Renaming Leaf checks that a listed asset is overwritten while others are removed.
        r.Leaf.Label = "Main pipe 2";

        // Middle is missing from this list. It is removed from container 1 even though a
        // configuration uses it, Leaf loses its parent, and the "on sector" configuration is
        // deleted. Closure and limit remain.
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Leaf, hydrant]));

        Assert.Null(await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Middle.Id!.Value)));
        // With container 2 passed explicitly the copy is still found, so the update only cleared
        // the default container.
        Assert.NotNull(await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Middle.Id!.Value, 2)));
        var leaf = await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Leaf.Id!.Value));
        Assert.Equal(("Main pipe 2", null), (leaf!.Label, leaf.Parent));
        Assert.Equal("Network", (await host.Call<IAssetRepository, Asset?>(p => p.GetById(hydrant.Id!.Value)))!.Parent!.Label);
        var configurations = (await host.Call<IWorksiteRepository, Worksite>(p => p.GetById(created.Id!.Value))).Configurations;
        Assert.Equal(["closure", "limit"], configurations.Select(c => c.Label).Order());
    }

    /// <summary>
    /// Checks removal when an unlisted asset's unlisted parent must also go, whatever order the two
    /// are processed in.
    /// </summary>
    [Fact]
    public async Task Asset_update_removes_a_missing_child_listed_before_its_missing_parent()
    {
        using var host = new TestHost();
        var r = await Referential.Seed(host);
        var valve = new Asset("Valve", false) { Id = Guid.NewGuid() };
        // Leaf is re-parented under the new valve, which has no parent itself.
        r.Leaf.Parent = valve;
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Middle, r.Leaf, valve]));

        // Leaf and valve both drop out of the list. Leaf is expected to go without any error about
        // its parent.
        await host.Call<IAssetRepository>(p => p.Update([r.Root, r.Middle]));

        Assert.Null(await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Leaf.Id!.Value)));
    }

    [Fact]
    public async Task Custom_field_settings_update_adds_changes_and_removes_the_missing_ones_no_field_uses()
    {
        using var host = new TestHost(null, Referential.Flow);
        var r = await Referential.Seed(host);
        await host.Call<IWorksiteRepository>(p => p.Create(r.NewWorksite()));
        // Gone and kept are used by no field. Added carries a size of 4 and a default value of
        // "0", to check that those columns are written.
        CustomFieldSetting gone = new("gone", "Gone", "Text", null), kept = new("kept", "Kept", "Text", null), added = new("added", "Added", "Number", "0") { Size = 4 };
        await host.Call<IWorksiteCustomFieldSettingRepository>(p => p.Update([r.WorksiteSetting, gone, kept]));
        await host.Call<IConfigurationCustomFieldSettingRepository>(p => p.Update([r.ConfigurationSetting, gone, kept]));
        // Kept's label is changed between the two updates, so the second update has to overwrite
        // it.
        kept.Label = "Kept 2";

        // The lists leave out the seeded settings and gone. The seeded wcf and ccf stay because
        // the created worksite and its configuration hold values for them, while gone is removed.
        await host.Call<IWorksiteCustomFieldSettingRepository>(p => p.Update([kept, added]));
        await host.Call<IConfigurationCustomFieldSettingRepository>(p => p.Update([kept, added]));

        // A null Size or Value prints as empty, which is why unsized text settings end in two
        // spaces.
        string[] Describe(IEnumerable<CustomFieldSetting> settings) => settings.Select(s => $"{s.Id} {s.Label} {s.Type} {s.Size} {s.Value}").Order().ToArray();
        Assert.Equal(["added Added Number 4 0", "kept Kept 2 Text  ", "wcf Contractor Text  "], Describe(await host.Call<IWorksiteCustomFieldSettingRepository, IEnumerable<CustomFieldSetting>>(p => p.Get())));
        Assert.Equal(["added Added Number 4 0", "ccf Valve Text  ", "kept Kept 2 Text  "], Describe(await host.Call<IConfigurationCustomFieldSettingRepository, IEnumerable<CustomFieldSetting>>(p => p.Get())));
    }

    [Fact]
    public async Task History_lists_the_rows_an_update_wrote_for_that_worksite_only()
    {
        using var host = new TestHost(null, Referential.Flow);
        var r = await Referential.Seed(host);
        // Two worksites are created so the history query can be shown to filter by worksite id.
        var first = await host.Call<IWorksiteRepository, Worksite>(p => p.Create(r.NewWorksite("first")));
        var second = await host.Call<IWorksiteRepository, Worksite>(p => p.Create(r.NewWorksite("second")));
        first.Description = "Night works";

        // Only Description differs from what was created, so exactly one history row is expected.
        await host.Call<IWorksiteRepository>(p => p.Update(first, "tester"));

        var history = Assert.Single(await host.Call<IWorksiteHistoryRepository, IEnumerable<WorksiteHistory>>(p => p.GetWorksiteHistories(first.Id!.Value)));
        // The previous description was null, so OldValue is null, and the user is the name passed
        // to Update.
        Assert.Equal(("Description", null, "Night works", "tester"), (history.FieldName, history.OldValue, history.NewValue, history.User));
        Assert.Empty(await host.Call<IWorksiteHistoryRepository, IEnumerable<WorksiteHistory>>(p => p.GetWorksiteHistories(second.Id!.Value)));
    }
}
