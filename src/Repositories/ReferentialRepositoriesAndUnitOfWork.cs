/*
 * Keeps three kinds of referential data (operators, reasons and statuses) in step with lists
 * supplied by the application, and exposes transaction control over the same EF Core context. Each
 * repository reads its rows untracked and maps them to domain objects through its mapping class.
 * Update maps the incoming domain list to entities and loads every stored row. It then hands both
 * lists to ReferentialDataHandler and removes stored rows missing from the input unless a worksite
 * still references them. Finally it calls SaveChangesAsync, so the handler's changes and the
 * removals are written together. UnitOfWork forwards begin, save, commit and rollback calls to
 * that context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Lordetro.Aquadvanced.Worksites.Application.Ports;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class OperatorRepository : IOperatorRepository
{
    private readonly WorksitesDbContext context;

    public OperatorRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// When no row has the id, FirstOrDefaultAsync yields null, and that null is passed straight to
    /// the mapping.
    /// </summary>
    public async Task<Operator> GetById(int operatorId)
    {
        var operatorEntity = await context.Operators
                               .AsNoTracking()
                               .FirstOrDefaultAsync(o => o.Id == operatorId);

        return OperatorEntityMapping.ToDomain(operatorEntity);
    }

    public async Task<IEnumerable<Operator>> GetOperators()
    {
        // AsNoTracking in GetOperatorsEntities keeps the loaded rows out of the change tracker.
        // Entities with the same keys can then be attached to this context during Update.
        IEnumerable<OperatorEntity> operatorEntities = await GetOperatorsEntities();

        return OperatorEntityMapping.ToDomain(operatorEntities);
    }

    public async Task Update(IEnumerable<Operator> operators)
    {
        List<OperatorEntity> operatorEntities = OperatorEntityMapping.ToEntities(operators).ToList();
        // These are all stored operators at the time of the call. They are the baseline against
        // which both the handler and the removal step find what changed.
        List<OperatorEntity> existingOperators = (await GetOperatorsEntities()).ToList();

        ReferentialDataHandler<int> handler = new(context, operatorEntities, existingOperators);
        handler.AddOrUpdateReferentialData();

        // Runs after the handler so that removals are computed from the original stored list, not
        // from what the handler just added or updated.
        await RemoveOperatorsNotLinkedToWorksite(operatorEntities, existingOperators);

        await context.SaveChangesAsync();
    }

    private async Task<IEnumerable<OperatorEntity>> GetOperatorsEntities()
    {
        return await context.Operators
                     .AsNoTracking()
                     .ToListAsync();
    }

    private async Task RemoveOperatorsNotLinkedToWorksite(IEnumerable<OperatorEntity> operators, IEnumerable<OperatorEntity> existingOperators)
    {
        // Example: stored ids {1,2,3} and input ids {1,3} give a removal candidate of {2}. If some
        // worksite has OperatorId 2, nothing is deleted; otherwise operator 2 is deleted.
        var remainingIds = operators.Select(c => c.Id);
        var operatorsToRemove = existingOperators.Where(m => remainingIds.Contains(m.Id) is false);

        // Worksites with a null OperatorId are skipped, so only worksites pointing at a candidate
        // id count as links.
        var operatorsLinkedToWorksite = await context.Worksites
                                            .Where(c => c.OperatorId != null && operatorsToRemove.Select(u => u.Id).Contains(c.OperatorId.Value))
                                            .Select(c => c.OperatorId)
                                            .ToListAsync();

        // The entities passed here were loaded untracked, so RemoveRange attaches them and marks
        // them Deleted. The rows are only deleted from the database by the SaveChangesAsync in
        // Update.
        context.RemoveRange(operatorsToRemove.Where(s => operatorsLinkedToWorksite.Contains(s.Id) is false));
    }
}

internal class ReasonRepository : IReasonRepository
{
    private readonly WorksitesDbContext context;

    public ReasonRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    public async Task<Reason> GetById(int reasonId)
    {
        var reasonEntity = await context.Reasons
                               .AsNoTracking()
                               .FirstOrDefaultAsync(r => r.Id == reasonId);

        return ReasonEntityMapping.ToDomain(reasonEntity);
    }

    public async Task<IEnumerable<Reason>> GetReasons()
    {
        IEnumerable<ReasonEntity> reasonEntities = await GetReasonsEntities();

        return ReasonEntityMapping.ToDomain(reasonEntities);
    }

    /// <summary>
    /// Same sequence as the operator update. The handler runs first, then unreferenced reasons
    /// absent from the input are removed, then everything is saved in one call.
    /// </summary>
    public async Task Update(IEnumerable<Reason> reasons)
    {
        List<ReasonEntity> reasonsEntities = ReasonEntityMapping.ToEntities(reasons).ToList();
        List<ReasonEntity> existingReasons = (await GetReasonsEntities()).ToList();

        ReferentialDataHandler<int> handler = new(context, reasonsEntities, existingReasons);
        handler.AddOrUpdateReferentialData();

        await RemoveReasonsNotLinkedToWorksite(reasonsEntities, existingReasons);

        await context.SaveChangesAsync();
    }

    private async Task<IEnumerable<ReasonEntity>> GetReasonsEntities()
    {
        return await context.Reasons
                     .AsNoTracking()
                     .ToListAsync();
    }

    private async Task RemoveReasonsNotLinkedToWorksite(IEnumerable<ReasonEntity> reasons, IEnumerable<ReasonEntity> existingReasons)
    {
        var remainingIds = reasons.Select(c => c.Id);
        var reasonsToRemove = existingReasons.Where(m => remainingIds.Contains(m.Id) is false);

        // Only non-null ReasonId values that match a removal candidate are collected. Any reason
        // found here is kept even though the caller omitted it.
        var reasonsLinkedToWorksite = await context.Worksites
                                            .Where(c => c.ReasonId != null && reasonsToRemove.Select(u => u.Id).Contains(c.ReasonId.Value))
                                            .Select(c => c.ReasonId)
                                            .ToListAsync();

        context.RemoveRange(reasonsToRemove.Where(s => reasonsLinkedToWorksite.Contains(s.Id) is false));
    }
}

internal class StatusRepository : IStatusRepository
{
    private readonly WorksitesDbContext context;

    public StatusRepository(WorksitesDbContext context)
    {
        this.context = context;
    }

    public async Task<IEnumerable<Status>> GetStatus()
    {
        IEnumerable<StatusEntity> statusEntities = await GetStatusEntities();

        return StatusEntityMapping.ToDomain(statusEntities);
    }

    /// <summary>
    /// Returns the first row whose SystemStatusId is Initial. The query has no ordering, so if
    /// several rows match, which one comes back is not fixed. If none match, null reaches the
    /// mapping.
    /// </summary>
    public async Task<Status> GetInitialStatus()
    {
        var statusEntity = await context.Status
                               .AsNoTracking()
                               .Where(s => s.SystemStatusId == SystemStatus.Initial)
                               .FirstOrDefaultAsync();

        return StatusEntityMapping.ToDomain(statusEntity);
    }

    public async Task<Status> GetById(int statusId)
    {
        var statusEntity = await context.Status
                               .AsNoTracking()
                               .FirstOrDefaultAsync(s => s.Id == statusId);

        return StatusEntityMapping.ToDomain(statusEntity);
    }

    /// <summary>
    /// A status omitted from the input is still kept while any worksite uses it.
    /// </summary>
    public async Task Update(IEnumerable<Status> status)
    {
        List<StatusEntity> statusEntities = StatusEntityMapping.ToEntities(status).ToList();
        List<StatusEntity> existingStatus = (await GetStatusEntities()).ToList();

        ReferentialDataHandler<int> handler = new(context, statusEntities, existingStatus);
        handler.AddOrUpdateReferentialData();

        await RemoveStatusNotLinkedToWorksite(statusEntities, existingStatus);

        await context.SaveChangesAsync();
    }

    private async Task<IEnumerable<StatusEntity>> GetStatusEntities()
    {
        return await context.Status
                     .AsNoTracking()
                     .ToListAsync();
    }

    private async Task RemoveStatusNotLinkedToWorksite(IEnumerable<StatusEntity> statusEntities, IEnumerable<StatusEntity> existingStatus)
    {
        var remainingIds = statusEntities.Select(c => c.Id);
        // ToList fixes the candidate set once. The worksite query and the final filter then both
        // use the same list instead of re-running the comparison.
        var statusListToRemove = existingStatus.Where(m => remainingIds.Contains(m.Id) is false).ToList();

        // StatusId is compared without a null check because it is not nullable, unlike the
        // operator and reason links.
        var statusLinkedToWorksite = await context.Worksites
                                            .Where(w => statusListToRemove.Select(s => s.Id).Contains(w.StatusId))
                                            .Select(w => w.StatusId)
                                            .ToListAsync();

        context.RemoveRange(statusListToRemove.Where(s => statusLinkedToWorksite.Contains(s.Id) is false));
    }
}

internal class UnitOfWork : IUnitOfWork
{
    private readonly WorksitesDbContext context;

    public UnitOfWork(WorksitesDbContext context)
    {
        this.context = context;
    }

    public Task<IDbContextTransaction> BeginTransactionAsync()
    {
        // Returns the transaction from the context so the caller can later pass it to
        // CommitTransactionAsync.
        return context.BeginTransactionAsync();
    }

    /// <summary>
    /// The cancellation token is forwarded, so cancelling aborts the save in progress.
    /// </summary>
    public async Task SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        await context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// The transaction, which may be null, is passed on unchanged. How a null is treated is decided
    /// by the context.
    /// </summary>
    public async Task CommitTransactionAsync(IDbContextTransaction? transaction)
    {
        await context.CommitTransactionAsync(transaction);
    }

    public void RollbackTransaction()
    {
        context.RollbackTransaction();
    }
}
