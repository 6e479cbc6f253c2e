/*
 * Declares reading operators, all of them or one by id, and writing them in a batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IOperatorRepository
{
    Task<Operator> GetById(int operatorId);

    Task<IEnumerable<Operator>> GetOperators();

    Task Update(IEnumerable<Operator> operators);
}
