// Stand-in for Microsoft.Datasync.Client (not served): the base of every synced item and the
// attribute that names its table, written from the project's models.
namespace Microsoft.Datasync.Client;

/// <summary>
/// The system properties that every synced item carries.
/// </summary>
public abstract class DatasyncClientData
{
    public string Id { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
    public string Version { get; set; }
}

/// <summary>
/// Names the table (and endpoint) that a synced type is kept in.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class DataTableAttribute : Attribute
{
    public DataTableAttribute(string name) => Name = name;

    public string Name { get; }
}
