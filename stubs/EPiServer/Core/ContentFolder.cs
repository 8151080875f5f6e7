// Plain stand-in for the CMS API (not the real product): a folder of content.
using EPiServer.DataAnnotations;

namespace EPiServer.Core;

[ContentType(GUID = "5a0d5b4c-9a51-4b0e-8c55-2f6f0a3b1c01", AvailableInEditMode = false)]
public class ContentFolder : ContentData, IContent
{
    public string Name { get => ContentName; set => ContentName = value; }

    public ContentReference ContentLink { get => ContentLinkValue; set => ContentLinkValue = value ?? ContentReference.EmptyReference; }

    public Guid ContentGuid { get => ContentGuidValue; set => ContentGuidValue = value; }

    public int ContentTypeID { get => ContentTypeIdValue; set => ContentTypeIdValue = value; }

    public ContentReference ParentLink { get => ParentLinkValue; set => ParentLinkValue = value ?? ContentReference.EmptyReference; }
}
