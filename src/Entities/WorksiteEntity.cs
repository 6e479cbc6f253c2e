/*
 * Holds a worksite row with its status, operator, reason, configurations, reroutings, custom
 * fields and history, and converts it to the domain worksite and back. Reading builds the worksite
 * through its constructor, then sets the reason and adds each configuration and rerouting through
 * domain methods. Writing flattens the worksite and stamps every child collection with the
 * worksite's id and data container.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using FendaVia.Em2s;
    using Lordetro.Aquadvanced.Worksites.Application;
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal class WorksiteEntity
    {
        public Guid Id { get; set; }
        public int DataContainerId { get; set; }
        public string Name { get; set; }
        public string? Code { get; set; }
        public string? CustomReason { get; set; }
        public string? Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string CreationUser { get; set; }
        public DateTime CreationDate { get; set; }
        public StatusEntity Status { get; set; }
        /// <summary>
        /// StatusId is a plain int while OperatorId and ReasonId are nullable, so only the operator
        /// and the reason may be missing from a row.
        /// </summary>
        public int StatusId { get; set; }
        public OperatorEntity Operator { get; set; }
        public int? OperatorId { get; set; }
        public ReasonEntity Reason { get; set; }
        public int? ReasonId { get; set; }
        /// <summary>
        /// The child lists start empty, so a freshly created entity can be enumerated by the
        /// mapping without null checks.
        /// </summary>
        public List<ConfigurationEntity> Configurations { get; set; } = new List<ConfigurationEntity>();
        public List<ReroutingEntity> Reroutings { get; set; } = new List<ReroutingEntity>();
        public List<WorksiteCustomFieldEntity> CustomFields { get; set; } = new List<WorksiteCustomFieldEntity>();
        public List<WorksiteHistoryEntity> Histories { get; set; } = new List<WorksiteHistoryEntity>();
        public string? ExternApplication { get; set; }
        public string? ExternId { get; set; }
        public bool IsActive { get; set; }
    }

    internal static class WorksiteEntityMapping
    {
        /// <summary>
        /// The quantities dictionary is passed to each configuration's mapping, and the skip flag
        /// is passed to AddConfiguration for each one. A null Status or Operator maps to null.
        /// </summary>
        public static Domain.Worksite ToDomain(this WorksiteEntity worksiteEntity
            , Dictionary<Guid, Quantity> quantities
            , bool skipConfigurationDateRangeValidation = false
            )
        {
            if (worksiteEntity == null) return null;

            var worksite = new Domain.Worksite(worksiteEntity.Name
                , worksiteEntity.StartDate
                , worksiteEntity.EndDate
                , worksiteEntity.CreationUser
                , worksiteEntity.CreationDate
                , worksiteEntity.Status.ToDomain())
            {
                Id = worksiteEntity.Id,
                Code = worksiteEntity.Code,

                Description = worksiteEntity.Description,
                Operator = worksiteEntity.Operator.ToDomain(),
                CustomFields = worksiteEntity.CustomFields.ToDomain().ToList(),
                Histories = worksiteEntity.Histories.ToDomain().ToList(),
                ExternApplication = worksiteEntity.ExternApplication,
                ExternId = worksiteEntity.ExternId,
                IsActive = worksiteEntity.IsActive,
            };

            // CustomReason is not set in the initializer; it reaches the domain object only
            // through SetReason, together with the mapped reason.
            worksite.SetReason(worksiteEntity.Reason.ToDomain(), worksiteEntity.CustomReason);

            // Configurations and then reroutings are added one at a time through domain methods
            // instead of being assigned, in list order.
            foreach (var configuration in worksiteEntity.Configurations)
                worksite.AddConfiguration(configuration.ToDomain(quantities), skipConfigurationDateRangeValidation);

            foreach (var rerouting in worksiteEntity.Reroutings)
                worksite.AddRerouting(rerouting.ToDomain());

            return worksite;
        }

        /// <summary>
        /// Lazy: each worksite is mapped during enumeration with the same quantities and flag. A
        /// null source yields nothing, and null entries are skipped.
        /// </summary>
        public static IEnumerable<Domain.Worksite> ToDomain(this IEnumerable<WorksiteEntity> values
            , Dictionary<Guid, Quantity> quantities
            , bool skipConfigurationDateRangeValidation = false
            )
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(e => e.ToDomain(quantities, skipConfigurationDateRangeValidation))
                .Where(c => c != null))
                yield return value;
        }

        /// <summary>
        /// If dataContainerId is omitted, WorksiteConstants.DefaultDataContainerId is used. Each
        /// child collection is converted with the same id and container and materialised with
        /// ToList, so the entity holds concrete lists rather than deferred sequences.
        /// </summary>
        public static WorksiteEntity ToEntity(this Domain.Worksite worksite
            , int dataContainerId = WorksiteConstants.DefaultDataContainerId
            )
        {
            var id = worksite?.Id ?? Guid.Empty;

            if (worksite == null) return null;

            // Both navigation objects and foreign key ids are filled. For example, with no
            // operator, Operator.ToEntity returns null and OperatorId stays null, while a status
            // with no id gives StatusId 0.
            return new WorksiteEntity
            {
                Id = id,
                DataContainerId = dataContainerId,
                Name = worksite.Name,
                Code = worksite.Code,
                StartDate = worksite.StartDate,
                EndDate = worksite.EndDate,
                CreationUser = worksite.CreationUser,
                CreationDate = worksite.CreationDate,
                Status = worksite.Status.ToEntity(),
                StatusId = worksite.Status.Id.GetValueOrDefault(),
                Operator = worksite.Operator.ToEntity(),
                OperatorId = worksite.Operator?.Id,
                Reason = worksite.Reason.ToEntity(),
                ReasonId = worksite.Reason?.Id,
                Description = worksite.Description,
                CustomReason = worksite.CustomReason,
                Configurations = worksite.Configurations.ToEntity(id, dataContainerId).ToList(),
                Reroutings = worksite.Reroutings.ToEntity(id, dataContainerId).ToList(),
                CustomFields = worksite.CustomFields.ToEntity(id, dataContainerId).ToList(),
                Histories = worksite.Histories.ToEntities(id, dataContainerId).ToList(),
                ExternApplication = worksite.ExternApplication,
                ExternId = worksite.ExternId,
                IsActive = worksite.IsActive,
            };
        }
    }
}
