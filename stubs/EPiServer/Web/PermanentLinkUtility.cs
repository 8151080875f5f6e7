// Plain stand-in for the CMS API (not the real product): finds content by its GUID.
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace EPiServer.Web;

public static class PermanentLinkUtility
{
    /// <summary>The reference of the stored content with that ContentGuid, or ContentReference.EmptyReference.</summary>
    public static ContentReference FindContentReference(Guid contentGuid) =>
        ServiceLocator.Current.GetInstance<IContentLoader>() is InMemoryContentRepository repository
            ? repository.FindContentReference(contentGuid)
            : ContentReference.EmptyReference;
}
