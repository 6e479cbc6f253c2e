/*
 * Gives referential entities an Id whose type each implementer chooses.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

internal interface IReferentialDataEntity<TIdType>
{
    TIdType Id { get; set; }
}
