/*
 * Tests how the layer is hosted: registration through the runtime context and the swap to another
 * database, the migration startup task run against real SQLite files, and the design-time factory
 * scripting SQL Server tables. The first test builds a container directly, the second starts a
 * TestHost twice on one file, and the third uses the factory alone. Schema turns a SQLite file
 * into comparable text, one entry per table.
 */
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

public class HostingTests
{
    [Fact]
    public void Registration_gives_every_port_and_the_swap_replaces_the_database_and_drops_the_migration_task()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IEntityStore>(new EntityStore());
        var context = new RuntimeInitializationContext(services)
            .ConfigureWorksiteInfrastructureData(o => o.UseSqlServer("Server=localhost;Database=Worksites"));
        // Before the swap, exactly one startup task descriptor is registered.
        Assert.Single(services, s => s.ServiceType == typeof(IStartupTask));

        // Called on the context returned by the first configuration, after it; the empty task list
        // below shows that the swap removed the startup task as well.
        context.ConfigureWorksiteDatabaseInfrastructure(o => o.UseInMemoryDatabase(nameof(HostingTests)));

        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        Assert.Empty(provider.GetServices<IStartupTask>());
        Assert.True(scope.ServiceProvider.GetRequiredService<WorksitesDbContext>().Database.IsInMemory());
        // Every exported interface in the ports namespace, IUnitOfWork included, must resolve from
        // a scope, so adding a port without registering it makes this test fail.
        foreach (var port in typeof(IUnitOfWork).Assembly.GetExportedTypes().Where(t => t.IsInterface && t.Namespace == typeof(IUnitOfWork).Namespace))
        {
            Assert.NotNull(scope.ServiceProvider.GetRequiredService(port));
        }
    }

    [Fact]
    public async Task Startup_task_migrates_a_new_database_to_the_model_and_a_second_start_applies_nothing()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Pooling is off so that no pooled connection keeps either file open when the folder is
        // deleted.
        var migrated = $"Data Source={Path.Combine(folder, "migrated.db")};Pooling=False";
        var created = $"Data Source={Path.Combine(folder, "created.db")};Pooling=False";

        // Two starts run on the same file; afterwards exactly one migration must be recorded as
        // applied.
        for (var start = 0; start < 2; start++)
        {
            using var host = new TestHost(o => o.UseSqlite(migrated));
            await host.RunStartupTasks();
        }
        // The reference file is built by EnsureCreated straight from the model, with no migration.
        using (var context = new WorksitesDbContext(new DbContextOptionsBuilder<WorksitesDbContext>().UseSqlite(created).Options))
        {
            context.Database.EnsureCreated();
        }
        using (var context = new WorksitesDbContext(new DbContextOptionsBuilder<WorksitesDbContext>().UseSqlite(migrated).Options))
        {
            Assert.Single(context.Database.GetAppliedMigrations());
        }

        Assert.Equal(Schema(created), Schema(migrated));
        // The migrated file holds 16 tables, so adding or removing an entity table changes this
        // count.
        Assert.Equal(16, Schema(migrated).Count);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void Design_time_factory_scripts_the_migration_for_sql_server_without_a_server()
    {
        // No arguments are passed; the assertions show the factory alone chooses SQL Server.
        using var context = new WorksitesDbContextFactory().CreateDbContext([]);

        // With no arguments, GenerateScript scripts every migration from an empty database, which
        // needs no open connection.
        var script = context.GetService<IMigrator>().GenerateScript();

        Assert.True(context.Database.IsSqlServer());
        // Distinct is needed because several entity types can map to one table.
        foreach (var table in context.Model.GetEntityTypes().Select(e => e.GetTableName()).Distinct())
        {
            // SQL Server quotes identifiers with square brackets.
            Assert.Contains($"CREATE TABLE [{table}]", script);
        }
    }

    /// <summary>
    /// Each table of a SQLite file with the lines of its statement, in order: columns, types,
    /// nullability, keys, foreign keys, check constraints and defaults.
    /// </summary>
    private static List<string> Schema(string connectionString)
    {
        using var connection = new SqliteConnection(connectionString);
        connection.Open();
        using var command = connection.CreateCommand();
        // SQLite's own tables and the migration history are left out, since only the migrated file
        // has a history; ordering by name aligns the two lists.
        command.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' AND name <> '__EFMigrationsHistory' ORDER BY name";
        using var reader = command.ExecuteReader();
        var tables = new List<string>();
        while (reader.Read())
        {
            // Each line of the statement is trimmed, loses any trailing comma, and the lines are
            // sorted, so the column order and which item is last do not matter: "Id INTEGER NOT
            // NULL," and "Id INTEGER NOT NULL" compare equal.
            tables.Add(string.Join("\n", reader.GetString(0).Split('\n').Select(l => l.Trim().TrimEnd(',')).Order()));
        }
        return tables;
    }
}
