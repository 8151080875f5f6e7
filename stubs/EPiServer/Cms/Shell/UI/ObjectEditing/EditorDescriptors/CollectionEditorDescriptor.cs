// Plain stand-in for the CMS API (not the real product): the editor descriptor of list-of-items properties.
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;

public class CollectionEditorDescriptor<T> : EditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        base.ModifyMetadata(metadata, attributes);
        SetEditorConfiguration(metadata);
    }

    /// <summary>Tells the editor the item type ("itemModelType": its full name).</summary>
    protected virtual void SetEditorConfiguration(ExtendedMetadata metadata)
    {
        metadata.EditorConfiguration["itemModelType"] = typeof(T).FullName;
    }
}
