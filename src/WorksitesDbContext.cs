using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using System.Data;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data;

/// <summary>
/// la représentation de la base de donnée pour les worksites
/// </summary>
internal class WorksitesDbContext : DbContext
{
    private IDbContextTransaction? currentTransaction;

    /// <summary>
    /// le construteur
    /// </summary>
    /// <param name="options"></param>
    public WorksitesDbContext(DbContextOptions<WorksitesDbContext> options)
        : base(options)
    { }

    /// <summary>
    /// Table des worksites
    /// </summary>
    public DbSet<WorksiteEntity> Worksites { get; set; }

    /// <summary>
    /// Table des status
    /// </summary>
    public DbSet<StatusEntity> Status { get; set; }

    /// <summary>
    /// Table des utilisateurs
    /// </summary>
    public DbSet<OperatorEntity> Operators { get; set; }

    /// <summary>
    /// Table des motifs
    /// </summary>
    public DbSet<ReasonEntity> Reasons { get; set; }

    /// <summary>
    /// Table des Unités
    /// </summary>
    public DbSet<UnitEntity> Units { get; set; }

    /// <summary>
    /// Table des assets
    /// </summary>
    public DbSet<AssetEntity> Assets { get; set; }

    /// <summary>
    /// Table des constraintes
    /// </summary>
    public DbSet<ConstraintEntity> Constraints { get; set; }

    /// <summary>
    /// Table des configurations
    /// </summary>
    public DbSet<ConfigurationEntity> Configurations { get; set; }

    /// <summary>
    /// Table des valeurs des champs personnalisés des worksites
    /// </summary>
    public DbSet<WorksiteCustomFieldEntity> WorksiteCustomFields { get; set; }

    /// <summary>
    /// Table des paramétrages des champs personnalisés des worksites
    /// </summary>
    public DbSet<WorksiteCustomFieldSettingEntity> WorksiteCustomFieldsSettings { get; set; }

    /// <summary>
    /// Table des valeurs des champs personnalisés des configurations
    /// </summary>
    public DbSet<ConfigurationCustomFieldEntity> ConfigurationCustomFields { get; set; }

    /// <summary>
    /// Table des paramétrages des champs personnalisés des configurations
    /// </summary>
    public DbSet<ConfigurationCustomFieldSettingEntity> ConfigurationCustomFieldsSettings { get; set; }

    /// <summary>
    /// Table des types des assets
    /// </summary>
    public DbSet<AssetTypeEntity> AssetTypes { get; set; }

    /// <summary>
    /// Table des historiques des worksites
    /// </summary>
    public DbSet<WorksiteHistoryEntity> WorksitesHistory { get; set; }

    /// <summary>
    /// Table des reroutages des worksites
    /// </summary>
    public DbSet<ReroutingEntity> Reroutings { get; set; }

    /// <summary>
    /// Retourne tous les chemins des assets complets dont l'asset définit en dernier
    /// entitée dans le chemin retourné est parmi les Id d'assets envoyés en paramètre
    /// </summary>
    /// <param name="dataContainerId">Id du domaine</param>
    /// <param name="assetIds">List des Id des équipements (en dernier dans le chemin retourné) envoyés en paramètre</param>
    /// <returns>la liste des chemins des équipements</returns>
    public IEnumerable<Guid[]> GetAssetPath(int dataContainerId, params Guid[] assetIds)
    {
        return GetAssetPath(dataContainerId, (IReadOnlyCollection<Guid>)assetIds);
    }

    /// <summary>
    /// Retourne tous les chemins des assets complets dont l'asset définit en dernier
    /// entitée dans le chemin retourné est parmi les Id d'assets envoyés en paramètre
    /// </summary>
    /// <param name="dataContainerId">Id du domaine</param>
    /// <param name="assetIds">List des Id des équipements (en dernier dans le chemin retourné) envoyés en paramètre</param>
    /// <returns>la liste des chemins des équipements</returns>
    public IEnumerable<Guid[]> GetAssetPath(int dataContainerId, IReadOnlyCollection<Guid> assetIds)
    {
        // An empty list returns early, since an empty IN () clause would be invalid SQL.
        if (assetIds.Count == 0)
        {
            return Array.Empty<Guid[]>();
        }

        // The in-memory provider cannot run raw SQL, so the path is built by walking Parent
        // navigations, which must already be loaded for the walk to go past the first level.
        if (Database.ProviderName == "Microsoft.EntityFrameworkCore.InMemory")
        {
            var paths = new List<Guid[]>();
            var assetDico = Assets.Where(a => a.DataContainerId == dataContainerId).ToDictionary(a => a.Id);
            foreach (var assetId in assetIds)
            {
                var assetPath = new List<Guid>();
                // An unknown id or one from another data container still yields an entry, an empty
                // array, unlike the SQL branch, which returns nothing for it.
                if (assetDico.TryGetValue(assetId, out var asset))
                {
                    while (asset != null)
                    {
                        // Inserting at the front puts the root first and the requested asset last,
                        // the same order as the SQL path.
                        assetPath.Insert(0, asset.Id);
                        asset = asset.Parent;
                    }
                }
                paths.Add(assetPath.ToArray());
            }

            return paths;
        }

        static Guid[] ParsePath(StringValue path)
        {
            // Path segments are joined with ';', so a three-level asset gives "root;mid;leaf" and
            // parses to three Guids in that order.
            return path.Value.Split(";", StringSplitOptions.None).Select(Guid.Parse).ToArray();
        }

        // The recursive CTE starts from every asset of the container at level 0 and extends each
        // path by its children; the path kept for an asset is its deepest one, which is the one
        // that starts from a root.
        return this.Set<StringValue>()
                     .FromSqlRaw
                        (@"WITH CTE AS
                            (
	                            SELECT Id, CONVERT(NVARCHAR(MAX), Id) PATH, 0 LVL
	                            FROM Assets
	                            WHERE DataContainerId = {0}
	                            UNION ALL
	                            SELECT A.Id, CTE.PATH  + N';' + CONVERT(NVARCHAR(MAX), A.Id)  , CTE.LVL + 1
	                            FROM Assets A
	                            JOIN CTE ON CTE.ID = A.ParentId
	                            WHERE DataContainerId = {0}
                            ),
                            GRP AS
                            (
	                            SELECT Id, Max(LVL) LVL
	                            FROM CTE
	                            GROUP BY Id
                            )
                            SELECT CTE.PATH Value
                            FROM CTE
                            JOIN GRP ON CTE.ID = GRP.ID AND GRP.LVL = CTE.LVL
                            WHERE CTE.ID IN (" + string.Join(",", assetIds.Select(i => $"'{i}'")) + ")", dataContainerId)
                     .AsEnumerable()
                     .Select(path => ParsePath(path));
    }

    /// <summary>
    /// Démarre une nouvelle transaction
    /// </summary>
    /// <returns>la nouvelle transaction</returns>
    public async Task<IDbContextTransaction?> BeginTransactionAsync()
    {
        // A nested call returns null rather than a second transaction, so only the caller that
        // opened the transaction holds it and may commit it.
        if (currentTransaction != null)
        {
            return null;
        }

        // ReadCommitted is set explicitly so that the isolation level does not depend on the
        // server default.
        currentTransaction = await Database.BeginTransactionAsync(IsolationLevel.ReadCommitted);

        return currentTransaction;
    }

    /// <summary>
    /// Commit et sauvegarde les changements dans la transaction
    /// </summary>
    /// <param name="transaction">la transaction à commiter</param>
    public async Task CommitTransactionAsync(IDbContextTransaction? transaction)
    {
        if (transaction == null)
        {
            throw new ArgumentNullException(nameof(transaction));
        }

        // Only the instance returned by BeginTransactionAsync may be committed; a stale or foreign
        // transaction is rejected before anything is saved.
        if (transaction != currentTransaction)
        {
            throw new InvalidOperationException($"Transaction {transaction.TransactionId} is not current");
        }

        try
        {
            // Changes are saved inside the transaction before the commit, so a failed save rolls
            // back along with any earlier work.
            await this.SaveChangesAsync();
            await transaction.CommitAsync();
        }
        catch
        {
            // RollbackTransaction already disposes and clears currentTransaction, so the finally
            // block below finds it null on the error path.
            this.RollbackTransaction();
            throw;
        }
        finally
        {
            // The current transaction is always released, success or failure, so the next
            // BeginTransactionAsync can open a new one.
            if (currentTransaction != null)
            {
                currentTransaction.Dispose();
                currentTransaction = null;
            }
        }
    }

    /// <summary>
    /// Rollback la transaction en cours
    /// </summary>
    public void RollbackTransaction()
    {
        try
        {
            currentTransaction?.Rollback();
        }
        finally
        {
            if (currentTransaction != null)
            {
                currentTransaction.Dispose();
                currentTransaction = null;
            }
        }
    }

    /// <summary>
    /// Création du modèle de la base de donnée
    /// </summary>
    /// <param name="modelBuilder">le constructeur du modèle</param>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // StringValue is a keyless type used only to map the single Value column of the raw path
        // query.
        modelBuilder.Entity<StringValue>().HasNoKey();


        modelBuilder.ApplyConfiguration(new WorksiteEntityConfiguration());
        modelBuilder.ApplyConfiguration(new StatusEntityConfiguration());
        modelBuilder.ApplyConfiguration(new OperatorEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ReasonEntityConfiguration());
        modelBuilder.ApplyConfiguration(new UnitEntityConfiguration());
        modelBuilder.ApplyConfiguration(new AssetEntityConfiguration());
        modelBuilder.ApplyConfiguration(new AssetTypeEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ConstraintEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ConfigurationEntityConfiguration());
        modelBuilder.ApplyConfiguration(new WorksiteCustomFieldSettingEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ConfigurationCustomFieldSettingEntityConfiguration());
        modelBuilder.ApplyConfiguration(new WorksiteCustomFieldEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ConfigurationCustomFieldEntityConfiguration());
        modelBuilder.ApplyConfiguration(new ReroutingEntityConfiguration());
        modelBuilder.ApplyConfiguration(new WorksiteHistoryEntityConfiguration());

        // This runs last so that it also reaches DateTime properties added by the configurations
        // above.
        SpecifyDatetimePropertiesToUtc(modelBuilder);
    }

    /// <summary>
    /// Writes pass values unchanged, so callers must already supply UTC; reads only mark the kind
    /// as Utc and do no conversion.
    /// </summary>
    private static void SpecifyDatetimePropertiesToUtc(ModelBuilder modelBuilder)
    {
        // Specify to the database provider that the datetime values read are in utc
        var dateTimeConverter = new ValueConverter<DateTime, DateTime>
        (
            v => v,
            v => DateTime.SpecifyKind(v, DateTimeKind.Utc)
        );

        foreach (IMutableEntityType mutableEntityType in modelBuilder.Model.GetEntityTypes())
        {
            foreach (IMutableProperty property in mutableEntityType.GetProperties())
            {
                if (property.ClrType == typeof(DateTime) || property.ClrType == typeof(DateTime?))
                {
                    // Nullable DateTime properties share the same converter; EF Core skips the
                    // converter for null values.
                    property.SetValueConverter(dateTimeConverter);
                }
            }
        }
    }
}
