/*
 * Records one change to a worksite field (who made it, when, and the old and new values) and maps
 * it to and from the domain history. The worksite id and data container exist only on the entity.
 * Converting to the domain drops them, and converting back takes them as arguments.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Lordetro.Aquadvanced.Worksites.Application;
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal class WorksiteHistoryEntity
    {
        public int Id { get; set; }
        public Guid WorksiteId { get; set; }
        public int DataContainerId { get; set; }
        public string FieldName { get; set; }
        public string User { get; set; }
        public string? OldValue { get; set; }
        public string? NewValue { get; set; }
        public DateTime ModificationDate { get; set; }
    }

    internal static class WorksiteHistoryEntityMapping
    {
        public static Domain.WorksiteHistory ToDomain(this WorksiteHistoryEntity worksiteHistoryEntity)
        {
            if (worksiteHistoryEntity == null) return null;

            // The field name, user and modification date go through the constructor; the id and
            // the nullable old and new values are set afterwards.
            return new Domain.WorksiteHistory(worksiteHistoryEntity.FieldName, worksiteHistoryEntity.User, worksiteHistoryEntity.ModificationDate)
            {
                Id = worksiteHistoryEntity.Id,
                OldValue = worksiteHistoryEntity.OldValue,
                NewValue = worksiteHistoryEntity.NewValue,
            };
        }

        /// <summary>
        /// Deferred: a null source yields nothing, and null entries are dropped after mapping.
        /// </summary>
        public static IEnumerable<Domain.WorksiteHistory> ToDomain(this IEnumerable<WorksiteHistoryEntity> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToDomain)
                .Where(c => c != null))
                yield return value;
        }

        public static WorksiteHistoryEntity ToEntity(this Domain.WorksiteHistory worksiteHistory
            , Guid worksiteId
            , int dataContainerId
            )
        {
            if (worksiteHistory == null) return null;

            return new WorksiteHistoryEntity
            {
                Id = worksiteHistory.Id.GetValueOrDefault(),
                WorksiteId = worksiteId,
                DataContainerId = dataContainerId,
                FieldName = worksiteHistory.FieldName,
                User = worksiteHistory.User,
                OldValue = worksiteHistory.OldValue,
                NewValue = worksiteHistory.NewValue,
                ModificationDate = worksiteHistory.ModificationDate
            };
        }

        /// <summary>
        /// Unlike the single-item ToEntity, this overload defaults dataContainerId to
        /// WorksiteConstants.DefaultDataContainerId. It is deferred; a null source yields nothing
        /// and null entries are dropped.
        /// </summary>
        public static IEnumerable<WorksiteHistoryEntity> ToEntities(this IEnumerable<Domain.WorksiteHistory> values
            , Guid worksiteId
            , int dataContainerId = WorksiteConstants.DefaultDataContainerId
            )
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(w => w.ToEntity(worksiteId, dataContainerId))
                .Where(c => c != null))
                yield return value;
        }
    }
}
