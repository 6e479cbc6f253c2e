/*
 * Gives each test its own service provider, built with a fresh in-memory database unless the
 * options callback chooses another provider, and disposes it with the host. Call and its typed
 * form open a new scope, resolve the requested port, and await the delegate before the scope is
 * disposed, so scoped services live for exactly one call. Startup tasks do not run by themselves;
 * a test that needs them, such as the SQLite migration, must await RunStartupTasks after
 * construction.
 */
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

/// <summary>
/// Joins the layer as the host runtime does: a RuntimeInitializationContext, an IEntityStore,
/// ConfigureWorksiteInfrastructureData, and a fresh scope for each call.
/// </summary>
internal sealed class TestHost : IDisposable
{
    public TestHost(Action<DbContextOptionsBuilder>? options = null, params object[] entities)
    {
        // The name is captured once, so every scope of this provider reaches the same in-memory
        // store, while another TestHost gets a different one.
        var databaseName = Guid.NewGuid().ToString();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IEntityStore>(new EntityStore(entities));
        new RuntimeInitializationContext(services)
            .ConfigureWorksiteInfrastructureData(options ?? (o => o.UseInMemoryDatabase(databaseName)));
        Provider = services.BuildServiceProvider();
    }

    public ServiceProvider Provider { get; }

    public async Task RunStartupTasks()
    {
        // Each registered task is awaited before the next one starts, so they run one at a time in
        // resolution order.
        foreach (var task in Provider.GetServices<IStartupTask>())
        {
            await task.ExecuteAsync();
        }
    }

    public async Task<T> Call<TPort, T>(Func<TPort, Task<T>> call) where TPort : notnull
    {
        using var scope = Provider.CreateScope();
        // The await sits inside the using, so the scope and its services stay alive until the
        // returned task completes.
        return await call(scope.ServiceProvider.GetRequiredService<TPort>());
    }

    public async Task Call<TPort>(Func<TPort, Task> call) where TPort : notnull
    {
        using var scope = Provider.CreateScope();
        await call(scope.ServiceProvider.GetRequiredService<TPort>());
    }

    /// <summary>
    /// Disposing the provider also disposes any singletons it created.
    /// </summary>
    public void Dispose() => Provider.Dispose();
}
