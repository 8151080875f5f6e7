// The example site's own rich-text editor settings, which the add-on's descriptor extends.
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Site.Models;

[EditorDescriptorRegistration(TargetType = typeof(XhtmlString))]
public class RichTextEditorDescriptor : EditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        base.ModifyMetadata(metadata, attributes);
        metadata.EditorConfiguration["AllowedDndTypes"] = new[] { "link", "image" };
    }
}
