/*
 * Stores a rerouting from a node and sub-model to a destination over a date range, with a mode and
 * a decimal value, and maps it to and from the domain rerouting. Converting to the domain drops
 * WorksiteId and DataContainerId. Converting back therefore needs both from the caller, which is
 * how the worksite mapping stamps its reroutings with its own id and container.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Lordetro.Aquadvanced.Worksites.Application;
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    public class ReroutingEntity
    {
        public Guid Id { get; set; }
        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }
        /// <summary>
        /// The four node and sub-model strings start as empty strings rather than null.
        /// </summary>
        public string ReroutedSubModel { get; set; } = string.Empty;
        public string ReroutedNode { get; set; } = string.Empty;
        public string DestinationSubModel { get; set; } = string.Empty;
        public string DestinationNode { get; set; } = string.Empty;
        public Domain.ReroutingMode Mode { get; set; }
        public decimal Value { get; set; }
        public int DataContainerId { get; set; }
        public Guid WorksiteId { get; set; }
    }

    public static class ReroutingEntityMapping
    {
        public static Domain.Rerouting ToDomain(this ReroutingEntity reroutingEntity)
        {
            if (reroutingEntity == null) return null;

            return new Domain.Rerouting(
                reroutingEntity.StartDate,
                reroutingEntity.EndDate,
                reroutingEntity.ReroutedSubModel,
                reroutingEntity.ReroutedNode,
                reroutingEntity.DestinationSubModel,
                reroutingEntity.DestinationNode,
                reroutingEntity.Mode,
                reroutingEntity.Value
                )
            {
                Id = reroutingEntity.Id
            };
        }

        /// <summary>
        /// If dataContainerId is omitted, WorksiteConstants.DefaultDataContainerId is used. The id
        /// is read before the null check and falls back to Guid.Empty when it resolves to null; a
        /// null rerouting still returns null.
        /// </summary>
        public static ReroutingEntity ToEntity(this Domain.Rerouting rerouting, Guid worksiteId, int dataContainerId = WorksiteConstants.DefaultDataContainerId)
        {
            var id = rerouting?.Id ?? Guid.Empty;

            if (rerouting == null) return null;

            return new ReroutingEntity
            {
                Id = id,
                DataContainerId = dataContainerId,
                StartDate = rerouting.StartDate,
                EndDate = rerouting.EndDate,
                WorksiteId = worksiteId,
                ReroutedNode = rerouting.ReroutedNode,
                ReroutedSubModel = rerouting.ReroutedSubModel,
                DestinationNode = rerouting.DestinationNode,
                DestinationSubModel = rerouting.DestinationSubModel,
                Mode = rerouting.Mode,
                Value = rerouting.Value
            };
        }

        /// <summary>
        /// Unlike the single-item overload, this one has no default for dataContainerId. It is
        /// deferred; a null element reaches the extension as a null receiver, comes back null and
        /// is filtered out.
        /// </summary>
        public static IEnumerable<ReroutingEntity> ToEntity(this IEnumerable<Domain.Rerouting> values
            , Guid worksiteId
            , int dataContainerId
            )
        {
            if (values == null) yield break;

            foreach (var value in values.Select(c => c.ToEntity(worksiteId, dataContainerId)).Where(c => c != null))
                yield return value;
        }
    }
}
