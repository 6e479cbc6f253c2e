/*
 * Holds a unit row with an integer id and a label, and converts it to the domain unit and back,
 * either singly or as deferred sequences that skip nulls.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    using Domain = Lordetro.Aquadvanced.Worksites.Domain;

    internal class UnitEntity : IReferentialDataEntity<int>
    {
        public int Id { get; set; }
        public string Label { get; set; }
    }

    internal static class UnitEntityMapping
    {
        public static Domain.Unit ToDomain(this UnitEntity unitEntity)
        {
            if (unitEntity == null) return null;

            return new Domain.Unit(unitEntity.Label)
            {
                Id = unitEntity.Id
            };
        }

        /// <summary>
        /// Nothing is mapped until the result is enumerated. A null source yields an empty
        /// sequence, and null elements map to null and are removed.
        /// </summary>
        public static IEnumerable<Domain.Unit> ToDomain(this IEnumerable<UnitEntity> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToDomain)
                .Where(c => c != null))
                yield return value;
        }

        public static UnitEntity ToEntity(this Domain.Unit unit)
        {
            if (unit == null) return null;

            // A domain unit without an id is stored with Id 0.
            return new UnitEntity
            {
                Id = unit.Id.GetValueOrDefault(),
                Label = unit.Label,
            };
        }

        /// <summary>
        /// Mirrors the reading sequence: it is deferred, tolerates null input and drops null items.
        /// </summary>
        public static IEnumerable<UnitEntity> ToEntities(this IEnumerable<Domain.Unit> values)
        {
            if (values == null) yield break;

            foreach (var value in values
                .Select(ToEntity)
                .Where(c => c != null))
                yield return value;
        }
    }
}
