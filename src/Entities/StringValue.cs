/*
 * Wraps a single string in a settable Value property.
 */
namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities
{
    public class StringValue
    {
        public string Value { get; set; }
    }
}
