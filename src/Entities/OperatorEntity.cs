namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
/// <summary>
/// Represents a data entity associated to an <see cref="Operator"/> domain entity.
/// </summary>
internal class OperatorEntity : IReferentialDataEntity<int>
{
    /// <summary>
    /// Integer key with only a label.
    /// </summary>
    public int Id { get; set; }

    public string Label { get; set; }
}
