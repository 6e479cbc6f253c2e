/*
 * The fixed system statuses a Status is tied to; Initial is the only member, with the value 0.
 */
namespace Lordetro.Aquadvanced.Worksites.Domain;

public enum SystemStatus
{
    Initial
}
