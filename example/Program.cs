// Plays the host runtime, and no more: it registers the worksites data layer on a SQLite file (the
// path given as argument, else worksites.db), runs the startup tasks (the migration), then uses a
// few repositories, one scope per call as a host gives one per request.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

// The first command-line argument, when present, is the SQLite file path; with no arguments the
// file is worksites.db.
var databasePath = args.Length > 0 ? args[0] : "worksites.db";

var services = new ServiceCollection();
services.AddLogging();
// An entity store with no entities, registered as one shared instance before the layer is
// configured.
services.AddSingleton<IEntityStore>(new EntityStore());
// The runtime context wraps this same service collection, so everything the layer registers, its
// startup task included, ends up in the provider built below.
new RuntimeInitializationContext(services)
    .ConfigureWorksiteInfrastructureData(options => options.UseSqlite($"Data Source={databasePath}"));

using var provider = services.BuildServiceProvider();

// Startup tasks run before any repository call, so the schema is in place when the first scope
// opens.
foreach (var task in provider.GetServices<IStartupTask>())
{
    Console.WriteLine($"Startup task: {task.Name}");
    // A failure is printed and the loop goes on only when RethrowException is false; otherwise the
    // filter does not match and the exception ends the program.
    try
    {
        await task.ExecuteAsync();
    }
    catch (Exception exception) when (!task.RethrowException)
    {
        Console.WriteLine($"  failed: {exception.Message}");
    }
}

// Awaiting inside the using keeps the scope, and the services resolved from it, alive until the
// call's task has finished; returning the task without awaiting it would dispose the scope while
// the call still runs.
async Task<T> InScope<TPort, T>(Func<TPort, Task<T>> call) where TPort : notnull
{
    using var scope = provider.CreateScope();
    return await call(scope.ServiceProvider.GetRequiredService<TPort>());
}

// Seeds status 1, labelled Planned with system status Initial, before the initial status is asked
// for; returning true only fills InScope's result type.
await InScope<IStatusRepository, bool>(async statuses =>
{
    await statuses.Update([new Status("Planned", SystemStatus.Initial) { Id = 1 }]);
    return true;
});
foreach (var status in await InScope<IStatusRepository, IEnumerable<Status>>(statuses => statuses.GetStatus()))
{
    Console.WriteLine($"Status {status.Id}: {status.Label} ({status.SystemStatusId})");
}

var initialStatus = await InScope<IStatusRepository, Status>(statuses => statuses.GetInitialStatus());
// The end date is fourteen days after this start, both in UTC.
var startDate = new DateTime(2027, 3, 1, 0, 0, 0, DateTimeKind.Utc);
var worksite = new Worksite("Main street works", startDate, startDate.AddDays(14), "example", DateTime.UtcNow, initialStatus)
{
    Code = "MS-1",
    Description = "Pipe replacement",
    IsActive = true
};

// Later lines read created.Id!.Value, which throws if the returned worksite carries no Id.
var created = await InScope<IWorksiteRepository, Worksite>(worksites => worksites.Create(worksite));
Print("Created", created);

// Both changes are made on the object Create returned; the end moves from 14 to 21 days after the
// start.
created.Name = "Main street works, phase 2";
created.EndDate = created.EndDate.AddDays(7);
await InScope<IWorksiteRepository, bool>(async worksites =>
{
    await worksites.Update(created, "example");
    return true;
});

// Read back in a fresh scope, so the print shows what GetById returns, not the object edited
// above.
Print("Updated", await InScope<IWorksiteRepository, Worksite>(worksites => worksites.GetById(created.Id!.Value)));
foreach (var history in await InScope<IWorksiteHistoryRepository, IEnumerable<WorksiteHistory>>(histories => histories.GetWorksiteHistories(created.Id!.Value)))
{
    Console.WriteLine($"History: {history.FieldName} '{history.OldValue}' -> '{history.NewValue}' by {history.User}");
}

// Dates print as year-month-day; the status label comes from the worksite's Status, which the
// constructor requires.
static void Print(string title, Worksite worksite)
{
    Console.WriteLine($"{title} worksite {worksite.Id}: {worksite.Name} [{worksite.Code}] {worksite.StartDate:yyyy-MM-dd} to {worksite.EndDate:yyyy-MM-dd}, status {worksite.Status.Label}, active {worksite.IsActive}");
}
