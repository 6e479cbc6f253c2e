/*
 * Exercises IWorksiteRepository on an in-memory host: creation, reads, updates with history,
 * configurations, reroutings, synchronization, templates and data container copies.
 * InitializeAsync seeds the referential and the two statuses before each test, and DisposeAsync
 * disposes the host. The helpers default to container 1. Container 2 is used for copies and other
 * containers, and -1 is where templates and their assets are read. The assertions show a display
 * conversion: worksite reads give the limit as 2500 L/s, while GetRegisteredConstraints gives 2.5.
 * A configuration added with Value 3 is returned as 3 but registered as 0.003.
 */
using FendaVia.Em2s;
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Microsoft.Extensions.DependencyInjection;
using static Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests.Referential;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

public sealed class WorksiteRepositoryTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own host and database.
    /// </summary>
    private readonly TestHost host = new(null, Flow);
    /// <summary>
    /// This status is given a value other than Initial, so it stands apart from Planned in the
    /// status filter and the ordering tests.
    /// </summary>
    private readonly Status started = new("Started", (SystemStatus)1) { Id = 2 };
    /// <summary>
    /// It is assigned in InitializeAsync, which xUnit runs before each test.
    /// </summary>
    private Referential r = null!;

    public async Task InitializeAsync()
    {
        r = await Seed(host);
        // Update replaces the whole status list, so Planned has to be listed alongside started.
        await host.Call<IStatusRepository>(p => p.Update([r.Planned, started]));
    }

    public Task DisposeAsync()
    {
        host.Dispose();
        return Task.CompletedTask;
    }

    [Fact]
    public async Task Worksite_is_created_read_and_deleted_with_its_configurations_reroutings_and_custom_fields()
    {
        var created = await Create(r.NewWorksite());

        var read = await Get(created.Id!.Value);
        Assert.Equal(("Main street", "MS", "Planned", "Team A", "Leak", true), (read.Name, read.Code, read.Status.Label, read.Operator!.Label, read.Reason!.Label, read.IsActive));
        // Closure carries the custom field value V1 and limit carries none, which leaves a
        // trailing space after "limit".
        Assert.Equal(["closure V1", "limit "], read.Configurations.Select(c => $"{c.Label} {string.Join(",", c.CustomFields.Select(f => f.Text))}").Order());
        // The pattern binds the single rerouting to a variable so its three fields can be compared
        // as one tuple.
        Assert.Equal(("n1", "s1", 10m), Assert.Single(read.Reroutings) is var rerouting ? (rerouting.ReroutedNode, rerouting.DestinationNode, rerouting.Value) : default);
        Assert.Equal("ACME", Assert.Single(read.CustomFields).Text);

        await Worksites(p => p.Delete(read));
        Assert.Null(await Get(created.Id!.Value));
    }

    [Fact]
    public async Task A_configuration_without_a_constraint_is_created()
    {
        var worksite = r.NewWorksite();
        // The constraint is null on purpose; the configuration must still be created and read back
        // with no constraint.
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Leaf, "free", null!), false);

        var created = await Create(worksite);

        Assert.Null(created.Configurations.Single(c => c.Label == "free").Constraint);
    }

    [Fact]
    public async Task Update_writes_one_history_row_per_changed_field_and_custom_field_and_applies_them()
    {
        CustomFieldSetting budget = new("budget", "Budget", "Number", null), night = new("night", "Night", "Boolean", null);
        var teamB = new Operator("Team B") { Id = 2 };
        await host.Call<IWorksiteCustomFieldSettingRepository>(p => p.Update([r.WorksiteSetting, budget, night]));
        await host.Call<IOperatorRepository>(p => p.Update([r.Operator, teamB]));
        var worksite = r.NewWorksite();
        // Budget starts at 5 and is then left out of the replacement custom fields, so its history
        // row has an empty new value.
        worksite.CustomFields.Add(new CustomField(budget, 5, null, null, null));
        var created = await Create(worksite);
        created.Name = "Main street 2";
        created.Code = "MS2";
        created.Description = "Night works";
        created.StartDate = Day.AddDays(-1);
        created.EndDate = Day.AddDays(11);
        created.Operator = teamB;
        created.Status = started;
        created.SetReason(null, "Storm");
        created.CustomFields = [new CustomField(r.WorksiteSetting, null, "Other", null, null), new CustomField(night, null, null, null, true)];

        await Worksites(p => p.Update(created, "tester"));

        // There is one row per changed field or custom field, labelled by field name or setting
        // label. Dates print in round-trip format, and these rows show that NewWorksite spans Day
        // to Day+10.
        Assert.Equal([
            "Budget: 5 -> ", "Code: MS -> MS2", "Contractor: ACME -> Other", "Description:  -> Night works",
            "EndDate: 2027-03-11T00:00:00.0000000Z -> 2027-03-12T00:00:00.0000000Z", "Name: Main street -> Main street 2", "Night:  -> True",
            "Operator: Team A -> Team B", "Reason: Leak -> Storm", "StartDate: 2027-03-01T00:00:00.0000000Z -> 2027-02-28T00:00:00.0000000Z", "Status: Planned -> Started"],
            (await Histories(created.Id!.Value)).Select(h => $"{h.FieldName}: {h.OldValue} -> {h.NewValue}").Order());
        var read = await Get(created.Id!.Value);
        Assert.Equal(("Main street 2", "Started", "Team B", null, "Storm"), (read.Name, read.Status.Label, read.Operator!.Label, read.Reason, read.CustomReason));
        Assert.Equal(["Contractor Other", "Night True"], read.CustomFields.Select(f => $"{f.CustomFieldSetting.Label} {f.Text}{f.Boolean}").Order());
    }

    [Fact]
    public async Task Update_of_an_unknown_worksite_throws_not_found()
    {
        var worksite = r.NewWorksite();
        worksite.Id = Guid.NewGuid();

        // The id was never stored, so Update must throw NotFoundException rather than insert the
        // worksite.
        await Assert.ThrowsAsync<NotFoundException>(() => Worksites(p => p.Update(worksite, "tester")));
    }

    [Fact]
    public async Task Worksites_overlapping_the_dates_in_one_container_are_read_with_values_in_the_display_unit()
    {
        await Create(r.NewWorksite("in range"));
        await Create(new Worksite("later", Day.AddDays(20), Day.AddDays(30), "tester", Day, r.Planned));
        // Same dates as "in range", but in container 2, so the default-container query must not
        // return it.
        await Create(new Worksite("elsewhere", Day, Day.AddDays(10), "tester", Day, r.Planned), 2);

        // The range Day+9 to Day+15 overlaps only "in range" (Day to Day+10). "later" starts at
        // Day+20.
        var worksite = Assert.Single(await Worksites(p => p.GetWorksites(Day.AddDays(9), Day.AddDays(15))));

        Assert.Equal("in range", worksite.Name);
        AssertLimitInDisplayUnit(worksite);
    }

    [Fact]
    public async Task Worksites_with_custom_fields_leave_out_inactive_ones_and_filter_by_system_status()
    {
        await CreatePlannedAndRunning();
        var inactive = r.NewWorksite("inactive");
        inactive.IsActive = false;
        await Create(inactive);

        // The inactive worksite is left out even though its dates match.
        Assert.Equal(["planned", "running"], (await Worksites(p => p.GetWorksitesWithCustomFields(Day, Day.AddDays(1)))).Select(w => w.Name).Order());
        // Filtering on SystemStatus.Initial keeps only the worksite on the Planned status.
        var planned = Assert.Single(await Worksites(p => p.GetWorksitesWithCustomFields(Day, Day.AddDays(1), [SystemStatus.Initial])));
        Assert.Equal(("planned", "ACME", "V1"), (planned.Name, Assert.Single(planned.CustomFields).Text, planned.Configurations.Single(c => c.Label == "closure").CustomFields.Single().Text));
        AssertLimitInDisplayUnit(planned);
    }

    [Fact]
    public async Task Worksites_with_custom_fields_by_criteria_keep_the_configurations_and_custom_fields_asked_for()
    {
        CustomFieldSetting budget = new("budget", "Budget", "Number", null), valveType = new("valveType", "Valve type", "Text", null);
        await host.Call<IWorksiteCustomFieldSettingRepository>(p => p.Update([r.WorksiteSetting, budget]));
        await host.Call<IConfigurationCustomFieldSettingRepository>(p => p.Update([r.ConfigurationSetting, valveType]));
        var worksite = r.NewWorksite();
        worksite.CustomFields.Add(new CustomField(budget, 5, null, null, null));
        worksite.Configurations[0].CustomFields.Add(new CustomField(valveType, null, "gate", null, null));
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Middle, "sector", r.Closed), false);
        await Create(worksite);

        // Asking for Middle returns only the "sector" configuration and only the budget custom
        // field, out of the two the worksite holds.
        var byAsset = Assert.Single(await Worksites(p => p.GetWorksitesWithCustomFields(new WorksiteQueryCriteria { AssetIds = [r.Middle.Id!.Value], WorksiteCustomFieldIds = ["budget"] })));
        // Filtering by Pipe keeps closure and limit and drops "sector". Only ccf values remain on
        // configurations, so gate is dropped, while the worksite custom fields are not narrowed
        // and both stay.
        var byType = Assert.Single(await Worksites(p => p.GetWorksitesWithCustomFields(new WorksiteQueryCriteria { AssetTypes = ["Pipe"], ConfigurationCustomFieldIds = ["ccf"] })));

        Assert.Equal(("sector", 5), (Assert.Single(byAsset.Configurations).Label, Assert.Single(byAsset.CustomFields).Number));
        Assert.Equal(["closure", "limit"], byType.Configurations.Select(c => c.Label).Order());
        Assert.Equal("V1", Assert.Single(byType.Configurations.Single(c => c.Label == "closure").CustomFields).Text);
        Assert.Equal(2, byType.CustomFields.Count);
    }

    [Fact]
    public async Task Application_worksites_are_found_by_name_and_by_name_with_their_whole_span_in_the_range()
    {
        foreach (var (worksite, application) in new[] { (r.NewWorksite("short"), "gis"), (new Worksite("long", Day, Day.AddDays(40), "tester", Day, r.Planned), "gis"), (r.NewWorksite("other"), "scada") })
        {
            worksite.ExternApplication = application;
            await Create(worksite);
        }

        // Without dates, every worksite with the application name is returned; "other" belongs to
        // another application.
        Assert.Equal(["long", "short"], (await Worksites(p => p.GetApplicationWorksites("gis"))).Select(w => w.Name).Order());
        // "long" runs to Day+40 and so is not wholly inside Day to Day+20; overlapping the range
        // is not enough here.
        var inside = Assert.Single(await Worksites(p => p.GetApplicationWorksites("gis", Day, Day.AddDays(20))));
        Assert.Equal("short", inside.Name);
        AssertLimitInDisplayUnit(inside);
    }

    [Fact]
    public async Task Registered_constraints_are_the_configurations_of_overlapping_worksites_by_descending_status()
    {
        await CreatePlannedAndRunning();
        var later = new Worksite("later", Day.AddDays(20), Day.AddDays(30), "tester", Day, r.Planned);
        later.AddConfiguration(new Configuration(Day.AddDays(20), Day.AddDays(21), r.Leaf, "late", r.Closed), false);
        await Create(later);

        // The "late" configuration starts at Day+20, outside the range, so only the four
        // configurations of the two overlapping worksites are listed.
        var constraints = await Worksites(p => p.GetRegisteredConstraints(Day, Day.AddDays(1)));

        // This order is asserted without sorting: the worksite on started comes before the one on
        // Planned.
        Assert.Equal(["running", "running", "planned", "planned"], constraints.Select(c => c.WorksiteName));
        var limit = constraints.First(c => c.ConfigurationLabel == "limit");
        Assert.Equal(("Limited flow", (decimal?)2.5m, r.Leaf.Id!.Value), (limit.ConstraintLabel, limit.ConstraintValue, limit.AssetId));
    }

    [Fact]
    public async Task Configurations_are_added_from_the_display_unit_updated_unchanged_and_deleted()
    {
        var worksite = await Get((await Create(r.NewWorksite())).Id!.Value);
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Middle, "added", r.Limited) { Value = 3m }, false);

        Assert.Equal(3m, Assert.Single(await Worksites(p => p.AddWorksiteConfigurations(worksite))).Value);
        worksite = await Get(worksite.Id!.Value);
        var limit = worksite.Configurations.Single(c => c.Label == "limit");
        limit.Label = "limit 2";
        await Worksites(p => p.UpdateWorksiteConfiguration(worksite, limit.Id!.Value));
        // An id that is not among the worksite's configurations throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Worksites(p => p.UpdateWorksiteConfiguration(worksite, Guid.NewGuid())));

        Assert.Equal([("added", 0.003m), ("closure", null), ("limit 2", 2.5m)], (await Worksites(p => p.GetRegisteredConstraints(Day, Day))).Select(c => (c.ConfigurationLabel, c.ConstraintValue)).Order());
        worksite.Configurations.RemoveAll(c => c.Label == "added");
        // Configurations missing from the worksite's list are deleted, which removes "added".
        await Worksites(p => p.DeleteWorksiteConfigurations(worksite));
        Assert.Equal(["closure", "limit 2"], (await Get(worksite.Id!.Value)).Configurations.Select(c => c.Label).Order());
    }

    [Fact]
    public async Task Adding_configurations_copies_the_asset_chain_into_the_template_container_and_can_force_the_worksite_inactive_once()
    {
        var worksite = await Get((await Create(r.NewWorksite())).Id!.Value);
        worksite.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Middle, "added", r.Closed), false);

        // With forceWorksiteToInactive the worksite becomes inactive. Adding a configuration on
        // Middle copies Middle and its parent Network into container -1.
        await Worksites(p => p.AddWorksiteConfigurations(worksite, forceWorksiteToInactive: true));

        var read = await Get(worksite.Id!.Value);
        Assert.Equal((false, 3), (read.IsActive, read.Configurations.Count));
        Assert.Equal(["Network", "Sector"], await TemplateAssets());
        read.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Middle, "again", r.Closed), false);
        // A second forced add on a worksite that is already inactive throws
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Worksites(p => p.AddWorksiteConfigurations(read, forceWorksiteToInactive: true)));
    }

    [Fact]
    public async Task Reroutings_are_added_updated_and_deleted_and_an_id_the_worksite_does_not_hold_throws()
    {
        var worksite = await Get((await Create(r.NewWorksite())).Id!.Value);
        worksite.AddRerouting(new Rerouting(Day, Day.AddDays(1), "east", "e1", "west", "w1", 0, 5m));

        var added = await Worksites(p => p.AddWorksiteRerouting(worksite));
        worksite = await Get(worksite.Id!.Value);
        worksite.Reroutings.Single(x => x.Id == added.Id).Value = 7m;
        await Worksites(p => p.UpdateWorksiteRerouting(worksite, added.Id!.Value));
        await Assert.ThrowsAsync<InvalidOperationException>(() => Worksites(p => p.UpdateWorksiteRerouting(worksite, Guid.NewGuid())));
        // Removing the seeded rerouting (n1) from the list makes DeleteWorksiteReroutings delete
        // it, leaving only the one added here.
        worksite.Reroutings.RemoveAll(x => x.ReroutedNode == "n1");
        await Worksites(p => p.DeleteWorksiteReroutings(worksite));

        var rerouting = Assert.Single((await Get(worksite.Id!.Value)).Reroutings);
        Assert.Equal((added.Id, "e1", 7m), (rerouting.Id, rerouting.ReroutedNode, rerouting.Value));
    }

    [Fact]
    public async Task Synchronization_adds_updates_with_history_and_deletes_worksites_and_the_listed_configurations()
    {
        var updated = await Get((await Create(r.NewWorksite("updated"))).Id!.Value);
        var deleted = await Create(r.NewWorksite("deleted"));
        updated.Name = "updated 2";
        updated.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Leaf, "synced", r.Closed), false);

        // One call adds, updates and deletes worksites, and removes the listed configuration ids,
        // with UserName used as the history user.
        await Worksites(p => p.SynchronizeWorksitesAndConfigurations(new SynchronizesContext
        {
            UserName = "sync",
            WorksitesToAdd = [r.NewWorksite("added")],
            WorksitesToUpdate = [updated],
            WorksitesToDelete = [deleted],
            DeletedConfigurationIds = [updated.Configurations.Single(c => c.Label == "closure").Id!.Value]
        }));

        // "deleted" is gone, and the updated worksite has lost closure and gained synced.
        Assert.Equal(["added: closure, limit", "updated 2: limit, synced"],
            (await Worksites(p => p.GetWorksites(Day, Day))).Select(w => $"{w.Name}: {string.Join(", ", w.Configurations.Select(c => c.Label).Order())}").Order());
        // Only the name changed, so one history row is written, attributed to "sync".
        var history = Assert.Single(await Histories(updated.Id!.Value));
        Assert.Equal(("Name", "sync"), (history.FieldName, history.User));
    }

    [Fact]
    public async Task Inactivation_by_extern_ids_is_saved_by_the_unit_of_work()
    {
        // The third worksite has no extern id, so no entry in the list can match it.
        foreach (var (name, externId) in new[] { ("first", "E1"), ("second", "E2"), ("third", null) })
        {
            var worksite = r.NewWorksite(name);
            worksite.ExternId = externId;
            await Create(worksite);
        }

        // Inactivation does not save by itself, so the repository and the unit of work come from
        // one scope and SaveChangesAsync is called there.
        using (var scope = host.Provider.CreateScope())
        {
            // The duplicate and the null entry must not affect the result: only "first", matching
            // E1, turns inactive.
            await scope.ServiceProvider.GetRequiredService<IWorksiteRepository>().InactiveWorksitesByExternIds(["E1", null!, "E1"]);
            await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync();
        }

        Assert.Equal(["first False", "second True", "third True"], (await Worksites(p => p.GetWorksites(Day, Day))).Select(w => $"{w.Name} {w.IsActive}").Order());
    }

    [Fact]
    public async Task A_template_copies_the_worksite_over_the_whole_date_range_and_is_listed_for_the_configuration_calls()
    {
        var source = await Create(r.NewWorksite());

        var template = await Worksites(p => p.CreateWorksiteTemplate(source.Id!.Value, "designer"));

        var listed = Assert.Single(await Worksites(p => p.GetWorksiteTemplates()));
        // The template keeps the source's name and status but takes the given user as CreationUser
        // and copies no worksite custom fields.
        Assert.Equal((template.Id, "Main street", "designer", "Planned", 0), (listed.Id, listed.Name, listed.CreationUser, listed.Status.Label, listed.CustomFields.Count));
        // Template configurations are widened to the full UtcMinValue to UtcMaxValue range,
        // whatever the source dates were.
        Assert.All(listed.Configurations, c => Assert.Equal((DateTimeHelper.UtcMinValue, DateTimeHelper.UtcMaxValue), (c.StartDate, c.EndDate)));
        Assert.Equal(["Main pipe", "Network", "Sector"], await TemplateAssets());
        listed.AddConfiguration(new Configuration(Day, Day.AddDays(1), r.Leaf, "added", r.Closed), true);
        await Worksites(p => p.AddWorksiteConfigurations(listed, isTemplate: true));
        // The added configuration lands on the template in container -1, while the source in
        // container 1 keeps its two.
        Assert.Equal(3, (await Get(listed.Id!.Value, -1)).Configurations.Count);
        Assert.Equal(2, Assert.Single(await Worksites(p => p.GetWorksites(Day, Day))).Configurations.Count);
    }

    [Fact]
    public async Task Template_assets_no_configuration_uses_any_more_are_purged_when_configurations_move_or_go()
    {
        // Both calls share one scope, so the template is made from the worksite created in that
        // same call.
        await Worksites(async p => await p.CreateWorksiteTemplate((await p.Create(r.NewWorksite())).Id!.Value, "designer"));
        var template = Assert.Single(await Worksites(p => p.GetWorksiteTemplates()));

        template.Configurations.RemoveAll(c => c.Label == "limit");
        // Removing limit leaves all three template assets, because closure still uses Leaf and the
        // chain above it.
        await Worksites(p => p.DeleteWorksiteConfigurations(template, -1));
        Assert.Equal(["Main pipe", "Network", "Sector"], await TemplateAssets());
        var closure = template.Configurations.Single();
        closure.Asset = r.Middle;
        // Moving closure to Middle leaves Leaf unused in the template container, so it is purged
        // and only Network and Sector remain.
        await Worksites(p => p.UpdateWorksiteConfiguration(template, closure.Id!.Value, isTemplate: true));
        Assert.Equal(["Network", "Sector"], await TemplateAssets());
        Assert.Equal("Sector", Assert.Single((await Get(template.Id!.Value, -1)).Configurations).Asset.Label);
        await Worksites(p => p.Delete(template, -1));
        // Deleting the template removes the template assets its configurations held.
        Assert.Empty(await TemplateAssets());
    }

    [Fact]
    public async Task A_data_container_is_copied_with_dates_clipped_replacing_the_target_and_emptied_but_never_container_1()
    {
        var source = await Create(r.NewWorksite());
        source.Description = "Night works";
        await Worksites(p => p.Update(source, "tester"));
        // A first full copy into container 2 is made so the next call has to replace it rather
        // than add to it.
        await Worksites(p => p.CreateDataContainer(1, 2, null, null));

        // Copying again with Day+1 to Day+3 clips the worksite, its configurations and its
        // reroutings to that window.
        await Worksites(p => p.CreateDataContainer(1, 2, Day.AddDays(1), Day.AddDays(3)));

        var copy = Assert.Single(await Worksites(p => p.GetWorksites(Day, Day.AddDays(10), 2)));
        // The copy keeps the source id, so it is re-read by id in container 2 to get its custom
        // fields.
        copy = await Get(copy.Id!.Value, 2);
        Assert.Equal((Day.AddDays(1), Day.AddDays(3), "ACME"), (copy.StartDate, copy.EndDate, Assert.Single(copy.CustomFields).Text));
        // Limit's clipped span ends at Day+3 and closure's at Day+2. Only closure carries a
        // configuration custom field.
        Assert.Equal([("closure", Day.AddDays(1), Day.AddDays(2), 1), ("limit", Day.AddDays(1), Day.AddDays(3), 0)],
            copy.Configurations.Select(c => (c.Label, c.StartDate, c.EndDate, c.CustomFields.Count)).Order());
        Assert.Equal((Day.AddDays(1), Day.AddDays(1)), Assert.Single(copy.Reroutings) is var rerouting ? (rerouting.StartDate, rerouting.EndDate) : default);
        Assert.Equal(2, (await Histories(source.Id!.Value)).Count());
        // The asset chain is copied into container 2 together with the worksites.
        Assert.NotNull(await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Leaf.Id!.Value, 2)));

        await Worksites(p => p.DeleteDataContainer(2));

        Assert.Null(await Get(source.Id!.Value, 2));
        Assert.Null(await host.Call<IAssetRepository, Asset?>(p => p.GetById(r.Leaf.Id!.Value, 2)));
        // Container 1 cannot be deleted; DeleteDataContainer(1) throws ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => Worksites(p => p.DeleteDataContainer(1)));
    }

    /// <summary>
    /// Creates one worksite on Planned and one on started, both over the seeded dates.
    /// </summary>
    private async Task CreatePlannedAndRunning()
    {
        await Create(r.NewWorksite("planned"));
        var running = r.NewWorksite("running");
        running.Status = started;
        await Create(running);
    }

    private static void AssertLimitInDisplayUnit(Worksite worksite)
    {
        var limit = worksite.Configurations.Single(c => c.Label == "limit");
        // The seeded limit reads as 2500 in L/s, while GetRegisteredConstraints gives the same
        // limit as 2.5.
        Assert.Equal((2500m, "L/s"), (limit.Value, limit.QuantityUnitLabel));
    }

    private Task<T> Worksites<T>(Func<IWorksiteRepository, Task<T>> call) => host.Call(call);

    private Task Worksites(Func<IWorksiteRepository, Task> call) => host.Call(call);

    private Task<Worksite> Create(Worksite worksite, int dataContainerId = 1) => Worksites(p => p.Create(worksite, dataContainerId));

    private Task<Worksite> Get(Guid worksiteId, int dataContainerId = 1) => Worksites(p => p.GetById(worksiteId, dataContainerId));

    private Task<IEnumerable<WorksiteHistory>> Histories(Guid worksiteId) => host.Call<IWorksiteHistoryRepository, IEnumerable<WorksiteHistory>>(p => p.GetWorksiteHistories(worksiteId));

    /// <summary>
    /// Looks up each of the three seeded assets in container -1 and returns the labels of those
    /// found, sorted, so tests can compare which template assets exist.
    /// </summary>
    private async Task<List<string>> TemplateAssets()
    {
        var labels = new List<string>();
        foreach (var asset in new[] { r.Root, r.Middle, r.Leaf })
        {
            if (await host.Call<IAssetRepository, Asset?>(p => p.GetById(asset.Id!.Value, -1)) is { } template)
            {
                labels.Add(template.Label);
            }
        }
        return labels.Order().ToList();
    }
}
