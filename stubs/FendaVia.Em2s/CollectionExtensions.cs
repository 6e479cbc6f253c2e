// Stand-in for the Em2s runtime framework (not the real package): the collection helpers the layer calls.
namespace FendaVia.Em2s;

public static class CollectionExtensions
{
    public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            set.Add(item);
        }
    }

    /// <summary>
    /// The sequence itself when it already is a list, else a new list of its items.
    /// </summary>
    public static List<T> AsList<T>(this IEnumerable<T> source)
    {
        return source as List<T> ?? source.ToList();
    }
}
