using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data;

/// <summary>
/// Enregistrement du layer
/// </summary>
public static class WorkSiteInfrastructureDataExtensions
{
    /// <summary>
    /// Ajout du DbContext, des repositories, de l'UnitOfWork et des migrations automatiques dans l'injecteur de dépendances
    /// </summary>
    /// <param name="context">le contexte de runtime</param>
    /// <param name="dbContextOptions">la configuration de la base de données</param>
    /// <returns>le contexte de runtime mis à jour</returns>
    public static RuntimeInitializationContext ConfigureWorksiteInfrastructureData(this RuntimeInitializationContext context, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        // Repositories are transient, while the unit of work is scoped, so every repository
        // resolved within one scope shares the same unit of work.
        context.Services.AddTransient<IWorksiteRepository, WorksiteRepository>();
        context.Services.AddTransient<IStatusRepository, StatusRepository>();
        context.Services.AddTransient<IOperatorRepository, OperatorRepository>();
        context.Services.AddTransient<IReasonRepository, ReasonRepository>();
        context.Services.AddTransient<IUnitRepository, UnitRepository>();
        context.Services.AddTransient<IAssetRepository, AssetRepository>();
        context.Services.AddTransient<IConstraintRepository, ConstraintRepository>();
        context.Services.AddTransient<IWorksiteCustomFieldSettingRepository, WorksiteCustomFieldSettingRepository>();
        context.Services.AddTransient<IConfigurationCustomFieldSettingRepository, ConfigurationCustomFieldSettingRepository>();
        context.Services.AddTransient<IAssetTypeRepository, AssetTypeRepository>();
        context.Services.AddTransient<IWorksiteHistoryRepository, WorksiteHistoryRepository>();
        context.Services.AddScoped<IUnitOfWork, UnitOfWork>();

        // The DbContext is registered before the startup task, and
        // ConfigureWorksiteDatabaseInfrastructure removes any migration task already registered;
        // calling it after RegisterStartupTask would remove the task just added.
        context.ConfigureWorksiteDatabaseInfrastructure(dbContextOptions);
        context.RegisterStartupTask<DatabaseMigrationStartupTask>();

        return context;
    }

    /// <summary>
    /// Ajout du DbContext dans l'injecteur de dépendances
    /// </summary>
    /// <param name="context">le contexte de runtime</param>
    /// <param name="dbContextOptions">la configuration de la base de données</param>
    /// <returns>le contexte de runtime mis à jour</returns>
    /// <remarks>
    /// How Microsoft suggests to do it: https://learn.microsoft.com/en-us/ef/core/miscellaneous/configuring-dbcontext#configuring-a-dbcontext
    /// </remarks>
    public static RuntimeInitializationContext ConfigureWorksiteDatabaseInfrastructure(this RuntimeInitializationContext context, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        //Only Microsoft can used built in solution : https://learn.microsoft.com/en-us/ef/core/cli/dbcontext-creation?tabs=dotnet-core-cli
        //Below is what is suggested to allow code from the outside of the package to set the configuration of the databse
        //Need to remove the DbContextOptions if already configured
        var optionsServiceDescriptor = context.Services.FirstOrDefault(s => s.ServiceType == typeof(DbContextOptions<WorksitesDbContext>) && s.ImplementationType == null);
        // AddDbContext does not replace existing registrations, so options left by an earlier call
        // would win; only descriptors without an implementation type, that is instance or factory
        // registrations, are matched here.
        if (optionsServiceDescriptor != null)
        {
            context.Services.Remove(optionsServiceDescriptor);
        }
        //Need to remove the DbContextType if already configured
        var dbContextServiceDescriptor = context.Services.FirstOrDefault(s => s.ServiceType == typeof(WorksitesDbContext) && s.ImplementationType == typeof(WorksitesDbContext));
        // Only the first matching registration of each kind is removed, so repeated configuration
        // assumes at most one prior registration.
        if (dbContextServiceDescriptor != null)
        {
            context.Services.Remove(dbContextServiceDescriptor);
        }
        //Register DbContextOptions
        context.Services.AddDbContext<WorksitesDbContext>(dbContextOptions);

        //Need to remove the migration task if already configured
        var migrationTaskServiceDescriptor = context.Services.FirstOrDefault(s => s.ServiceType == typeof(IStartupTask) && s.ImplementationType == typeof(DatabaseMigrationStartupTask));
        // This only clears a previous migration task; adding it back is left to the caller, as
        // ConfigureWorksiteInfrastructureData does.
        if (migrationTaskServiceDescriptor != null)
        {
            context.Services.Remove(migrationTaskServiceDescriptor);
        }

        return context;
    }
}
