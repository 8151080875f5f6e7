// Plain stand-in for the CMS API (not the real product): editing metadata of one property (or of the edited object).
namespace EPiServer.Shell.ObjectEditing;

/// <summary>What the editing interface is told about a property; editor descriptors change it.</summary>
public class ExtendedMetadata
{
    /// <summary>The property's value (or, for the object's own metadata, the object).</summary>
    public object Model { get; set; }

    /// <summary>The class declaring the property.</summary>
    public Type ContainerType { get; set; }

    public string PropertyName { get; set; }

    /// <summary>The metadata of the object the property belongs to.</summary>
    public ExtendedMetadata Parent { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsRequired { get; set; }

    /// <summary>The client-side editor widget.</summary>
    public string ClientEditingClass { get; set; }

    /// <summary>The value the editor starts with.</summary>
    public object InitialValue { get; set; }

    /// <summary>Settings for the client-side editor widget.</summary>
    public IDictionary<string, object> CustomEditorSettings { get; } = new Dictionary<string, object>();

    /// <summary>Configuration of the editor (e.g. what may be dropped on it).</summary>
    public IDictionary<string, object> EditorConfiguration { get; } = new Dictionary<string, object>();
}
