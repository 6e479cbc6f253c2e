/*
 * Runs the unit of work on a SQLite file in a new temporary folder. The constructor migrates the
 * file through the host's startup tasks, and Dispose deletes the folder. xUnit creates a new
 * instance for each test, so each test gets its own database file. The tests check that a unit
 * repository update survives a commit and vanishes on rollback, and that a unit of work hands out
 * only one open transaction at a time.
 */
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Tests;

/// <summary>
/// On SQLite, migrated by the startup task: the InMemory provider has no transactions.
/// </summary>
public sealed class UnitOfWorkTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly TestHost host;

    public UnitOfWorkTests()
    {
        // Pooling is off so that no pooled connection keeps the database file open when Dispose
        // deletes the folder.
        host = new TestHost(o => o.UseSqlite($"Data Source={Path.Combine(folder, "worksites.db")};Pooling=False"));
        // A constructor cannot await, so the migration is blocked on synchronously before any test
        // runs.
        host.RunStartupTasks().GetAwaiter().GetResult();
    }

    [Fact]
    public async Task Changes_saved_in_a_transaction_are_stored_on_commit_and_dropped_on_rollback()
    {
        // The first call commits m3/s. The second writes m3/s and bar in a transaction that is
        // then rolled back, so bar must not appear.
        await InTransaction([new Unit("m3/s") { Id = 1 }], commit: true);
        await InTransaction([new Unit("m3/s") { Id = 1 }, new Unit("bar") { Id = 2 }], commit: false);

        Assert.Equal(["m3/s"], (await host.Call<IUnitRepository, IEnumerable<Unit>>(p => p.GetUnits())).Select(u => u.Label));
    }

    [Fact]
    public async Task A_second_transaction_is_not_opened_and_only_the_current_one_commits()
    {
        using var scope = host.Provider.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        var first = await unitOfWork.BeginTransactionAsync();
        // While the first transaction is open, a second Begin returns null instead of opening a
        // nested transaction.
        Assert.Null(await unitOfWork.BeginTransactionAsync());
        await unitOfWork.CommitTransactionAsync(first);
        var second = await unitOfWork.BeginTransactionAsync();

        // After the first commit, that old handle is no longer current; committing it throws
        // InvalidOperationException, while the newer handle still commits.
        await Assert.ThrowsAsync<InvalidOperationException>(() => unitOfWork.CommitTransactionAsync(first));
        await unitOfWork.CommitTransactionAsync(second);
    }

    private async Task InTransaction(IEnumerable<Unit> units, bool commit)
    {
        using var scope = host.Provider.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // The repository is resolved from this same scope so its writes run inside the transaction
        // this unit of work opened.
        var transaction = await unitOfWork.BeginTransactionAsync();
        await scope.ServiceProvider.GetRequiredService<IUnitRepository>().Update(units);
        if (commit)
        {
            await unitOfWork.CommitTransactionAsync(transaction);
        }
        else
        {
            // Rollback takes no handle and is synchronous, unlike commit.
            unitOfWork.RollbackTransaction();
        }
    }

    public void Dispose()
    {
        // The host is disposed first so its connections are closed before the folder holding the
        // database file is deleted.
        host.Dispose();
        Directory.Delete(folder, true);
    }
}
