// Stand-in for the Em2s runtime framework (not the real package): the startup-task contract and the
// initialization context through which a host registers a layer.
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// A task the host runs once, after the service provider is built and before the application starts.
/// </summary>
public interface IStartupTask
{
    string Name { get; }

    /// <summary>
    /// True when a failure of the task must stop the start.
    /// </summary>
    bool RethrowException { get; }

    Task ExecuteAsync(CancellationToken cancellationToken = default);
}

/// <summary>
/// What the host hands to each layer it loads: the services being registered.
/// </summary>
public class RuntimeInitializationContext(IServiceCollection services)
{
    public IServiceCollection Services { get; } = services;

    /// <summary>
    /// Registers a startup task, which the host resolves as <see cref="IStartupTask"/> and runs.
    /// </summary>
    public void RegisterStartupTask<T>() where T : class, IStartupTask
    {
        Services.AddTransient<IStartupTask, T>();
    }
}
