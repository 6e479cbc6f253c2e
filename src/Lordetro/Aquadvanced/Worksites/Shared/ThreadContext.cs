/*
 * Exposes the current UTC time, read from the system clock on each access.
 */
namespace Lordetro.Aquadvanced.Worksites.Shared;

public static class ThreadContext
{
    public static DateTime UtcNow => DateTime.UtcNow;
}
