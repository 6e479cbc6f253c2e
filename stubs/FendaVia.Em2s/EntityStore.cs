// Stand-in for the Em2s runtime framework (not the real package): the store of the runtime's
// entities (quantities among them), and a plain in-memory store for a host to register.
namespace FendaVia.Em2s.Execution;

public interface IEntityStore
{
    IEnumerable<object> Entities { get; }
}

public class EntityStore(params object[] entities) : IEntityStore
{
    public IEnumerable<object> Entities { get; } = entities;
}
