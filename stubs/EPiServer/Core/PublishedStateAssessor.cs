// Plain stand-in for the CMS API (not the real product): published state from the version status.
namespace EPiServer.Core;

/// <summary>
/// Versionable content is published when its status is Published; other content (blocks, media,
/// folders) is published once it has been saved to the repository.
/// </summary>
public class PublishedStateAssessor : IPublishedStateAssessor
{
    private readonly IContentLoader _contentLoader;

    public PublishedStateAssessor(IContentLoader contentLoader)
    {
        _contentLoader = contentLoader;
    }

    public bool IsPublished(IContent content)
    {
        if (content is null || ContentReference.IsNullOrEmpty(content.ContentLink))
            return false;
        if (content is IVersionable versionable)
            return versionable.Status == VersionStatus.Published;
        return _contentLoader.TryGet<IContent>(content.ContentLink, new LoaderOptions(), out _);
    }
}
