// Plain stand-in for the CMS API (not the real product): a stored content item with an identity.
namespace EPiServer.Core;

public interface IContent : IContentData
{
    string Name { get; set; }

    ContentReference ContentLink { get; set; }

    Guid ContentGuid { get; set; }

    int ContentTypeID { get; set; }

    ContentReference ParentLink { get; set; }
}
