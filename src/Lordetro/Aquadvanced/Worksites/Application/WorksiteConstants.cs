/*
 * Holds data container ids; the default one is the database default in the worksite and rerouting
 * mappings.
 */
namespace Lordetro.Aquadvanced.Worksites.Application;

internal static class WorksiteConstants
{
    public const int TemplateDataContainerId = -1;
    public const int DefaultDataContainerId = 1;
}
