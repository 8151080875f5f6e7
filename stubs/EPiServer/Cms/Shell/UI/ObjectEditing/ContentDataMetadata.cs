// Plain stand-in for the CMS API (not the real product): editing metadata of a property of a content item.
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;

namespace EPiServer.Cms.Shell.UI.ObjectEditing;

public class ContentDataMetadata : ExtendedMetadata
{
    /// <summary>The content item being edited.</summary>
    public IContentData OwnerContent { get; set; }
}
