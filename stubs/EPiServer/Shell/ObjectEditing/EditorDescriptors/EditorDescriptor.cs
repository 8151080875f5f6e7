// Plain stand-in for the CMS API (not the real product): changes the editing metadata of properties of a type.
namespace EPiServer.Shell.ObjectEditing.EditorDescriptors;

/// <summary>Registered with [EditorDescriptorRegistration] for a property type.</summary>
public class EditorDescriptor
{
    /// <summary>The client-side editor widget given to the metadata (when set).</summary>
    public string ClientEditingClass { get; set; }

    public virtual void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        if (!string.IsNullOrEmpty(ClientEditingClass))
            metadata.ClientEditingClass = ClientEditingClass;
    }
}
