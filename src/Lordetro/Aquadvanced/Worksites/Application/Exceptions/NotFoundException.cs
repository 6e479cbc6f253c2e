namespace Lordetro.Aquadvanced.Worksites.Application.Exceptions;

/// <summary>
/// The entity asked for is not stored.
/// </summary>
public class NotFoundException : Exception
{
}
