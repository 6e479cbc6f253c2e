/*
 * Holds a reason row (an integer id and a label) and converts it to and from the domain reason,
 * either singly or as lazy, null-filtered sequences.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal class ReasonEntity : IReferentialDataEntity<int>
    {
        public int Id { get; set; }
        public string Label { get; set; }
    }

    internal static class ReasonEntityMapping
    {
        public static Domain.Reason ToDomain(this ReasonEntity reasonEntity)
        {
            if (reasonEntity == null) return null;

            return new Domain.Reason(reasonEntity.Label)
            {
                Id = reasonEntity.Id
            };
        }

        /// <summary>
        /// Mapping runs only during enumeration. A null input gives an empty sequence, and null
        /// elements map to null and are filtered out.
        /// </summary>
        public static IEnumerable<Domain.Reason> ToDomain(this IEnumerable<ReasonEntity> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToDomain)
                .Where(c => c != null))
                yield return value;
        }

        public static ReasonEntity ToEntity(this Domain.Reason reason)
        {
            if (reason == null) return null;

            // GetValueOrDefault turns a reason that has no id yet into Id 0.
            return new ReasonEntity
            {
                Id = reason.Id.GetValueOrDefault(),
                Label = reason.Label
            };
        }

        public static IEnumerable<ReasonEntity> ToEntities(this IEnumerable<Domain.Reason> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToEntity)
                .Where(c => c != null))
                yield return value;
        }
    }
}
