using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s.Runtime;
using System.Diagnostics;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data;

/// <summary>
/// Task de migration de la base de données d'un worksite au démarrage du runtime
/// </summary>
internal class DatabaseMigrationStartupTask : IStartupTask
{
    private readonly ILogger<DatabaseMigrationStartupTask> logger;
    private readonly IServiceProvider serviceProvider;

    public DatabaseMigrationStartupTask(ILogger<DatabaseMigrationStartupTask> logger, IServiceProvider serviceProvider)
    {
        this.logger = logger;
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Le nom de la tache qui affiché dans les logs du démarrage
    /// </summary>
    public string Name => "Migrate worksite database if necessary";

    /// <summary>
    /// Valeur à true : en cas d'erreur pendant la migration, l'exception est propagée
    /// </summary>
    public bool RethrowException => true;

    /// <summary>
    /// Execute la tache.
    /// Ici on migre la base si il y a des migrations en attente
    /// </summary>
    /// <param name="cancellationToken">un cancellation token pour gérer l'annulation du démarrage de l'application</param>
    /// <returns>Une task pour effectuer du code async. Peut être null.</returns>
    public Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // The scope bounds the lifetime of the scoped DbContext to this one migration run, so it
        // is not kept by the root provider.
        using var scope = serviceProvider.CreateScope();
        logger.LogInformation("Migration of the database");

        var stopwatch = Stopwatch.StartNew();

        using var context = scope.ServiceProvider.GetRequiredService<WorksitesDbContext>();
        // Migrate applies pending migrations synchronously, so the returned task is already
        // completed; with RethrowException set, a failure here stops startup.
        context.Database.Migrate();

        stopwatch.Stop();
        logger.LogInformation("Database migrated in {Elapsed}", stopwatch.Elapsed);

        return Task.CompletedTask;
    }
}
