namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// How a rerouting applies its value; the layer stores the mode and names none of them.
/// </summary>
public enum ReroutingMode
{
}
