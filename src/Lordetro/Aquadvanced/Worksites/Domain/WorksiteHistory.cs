namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// One change of one field of a worksite.
/// </summary>
public class WorksiteHistory(string fieldName, string user, DateTime modificationDate)
{
    public int? Id { get; set; }

    public string FieldName { get; set; } = fieldName;

    public string User { get; set; } = user;

    public DateTime ModificationDate { get; set; } = modificationDate;

    public string? OldValue { get; set; }

    public string? NewValue { get; set; }
}
