using Microsoft.EntityFrameworkCore.Storage;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

/// <summary>
/// Groups the changes of several repositories of one scope into one save or one transaction.
/// </summary>
public interface IUnitOfWork
{
    /// <summary>
    /// Null when a transaction is already open.
    /// </summary>
    Task<IDbContextTransaction?> BeginTransactionAsync();

    Task CommitTransactionAsync(IDbContextTransaction? transaction);

    void RollbackTransaction();

    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
