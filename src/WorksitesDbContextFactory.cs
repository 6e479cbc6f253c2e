using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data;

/// <summary>
/// Fabrique de création du contexte de la base de donnée des worksites pour l'outil de migration
/// </summary>
internal class WorksitesDbContextFactory : IDesignTimeDbContextFactory<WorksitesDbContext>
{
    /// <summary>
    /// Création du contexte pour l'outil de migration
    /// </summary>
    /// <param name="args">les arguments de lancement de l'outil de migration</param>
    /// <returns>le contexte de la base de donnée des worksites</returns>
    public WorksitesDbContext CreateDbContext(string[] args)
    {
        // Used only by the design-time migration tooling; at runtime, the options come from the
        // dbContextOptions delegate passed to AddDbContext.
        var optionsBuilder = new DbContextOptionsBuilder<WorksitesDbContext>();
        optionsBuilder.UseSqlServer("Server=localhost;Database=Lordetro.Aquadvanced.WorkSites.Database;Trusted_Connection=True;MultipleActiveResultSets=true");
        return new WorksitesDbContext(optionsBuilder.Options);
    }
}
