/*
 * Converts operator rows to domain operators and back, either one at a time or as lazy sequences
 * that drop null results.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal static class OperatorEntityMapping
    {
        public static Domain.Operator ToDomain(this OperatorEntity operatorEntity)
        {
            if (operatorEntity == null) return null;

            return new Domain.Operator(operatorEntity.Label)
            {
                Id = operatorEntity.Id
            };
        }

        public static IEnumerable<Domain.Operator> ToDomain(this IEnumerable<OperatorEntity> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToDomain)
                .Where(c => c != null))
                yield return value;
        }

        public static OperatorEntity ToEntity(this Domain.Operator op)
        {
            if (op == null) return null;

            // GetValueOrDefault maps a domain operator with no id yet to Id 0.
            return new OperatorEntity
            {
                Id = op.Id.GetValueOrDefault(),
                Label = op.Label
            };
        }

        public static IEnumerable<OperatorEntity> ToEntities(this IEnumerable<Domain.Operator> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToEntity)
                .Where(c => c != null))
                yield return value;
        }
    }
}
