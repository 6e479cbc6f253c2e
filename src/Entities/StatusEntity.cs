/*
 * Holds a status row with a label and a system status, and maps it to the domain status and back,
 * either singly or as lazy, null-filtered sequences.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal class StatusEntity : IReferentialDataEntity<int>
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public Domain.SystemStatus SystemStatusId { get; set; }
    }

    internal static class StatusEntityMapping
    {
        public static Domain.Status ToDomain(this StatusEntity statusEntity)
        {
            if (statusEntity == null) return null;

            // The label and system status go through the domain constructor; only Id is set
            // afterwards.
            return new Domain.Status(statusEntity.Label, statusEntity.SystemStatusId)
            {
                Id = statusEntity.Id
            };
        }

        /// <summary>
        /// Evaluated lazily on enumeration. A null source yields nothing, and null items are
        /// dropped after mapping.
        /// </summary>
        public static IEnumerable<Domain.Status> ToDomain(this IEnumerable<StatusEntity> values)
        {
            if (values == null) yield break;

            foreach (var value in values.Select(ToDomain).Where(c => c != null))
                yield return value;
        }

        public static StatusEntity ToEntity(this Domain.Status status)
        {
            if (status == null) return null;

            // A status with no id maps to Id 0.
            return new StatusEntity
            {
                Id = status.Id.GetValueOrDefault(),
                Label = status.Label,
                SystemStatusId = status.SystemStatusId,
            };
        }

        public static IEnumerable<StatusEntity> ToEntities(this IEnumerable<Domain.Status> values)
        {
            if (values == null) yield break;

            foreach (var value in values.Select(ToEntity).Where(c => c != null))
                yield return value;
        }
    }
}
