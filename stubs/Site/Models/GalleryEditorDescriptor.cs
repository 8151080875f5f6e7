// Editor descriptor of the example site's image list type.
using AdaptiveImages.Shell;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Site.Models;

[EditorDescriptorRegistration(TargetType = typeof(IList<GalleryItem>))]
public class GalleryEditorDescriptor : ImagePropertyListEditorDescriptor<GalleryItem>
{
}
