// Plain stand-in for the CMS API (not the real product): the folders holding a content item's own assets.
using EPiServer.Core;
using EPiServer.DataAccess;

namespace EPiServer;

/// <summary>An item's asset folder is a ContentAssetFolder stored with the item as its ParentLink.</summary>
public class ContentAssetHelper
{
    private readonly InMemoryContentRepository _repository;
    private readonly object _lock = new();

    public ContentAssetHelper(InMemoryContentRepository repository)
    {
        _repository = repository;
    }

    /// <summary>The owner's asset folder, created and saved when it does not exist yet. The owner must exist.</summary>
    public virtual ContentAssetFolder GetOrCreateAssetFolder(ContentReference contentLink)
    {
        var owner = _repository.Get<IContent>(contentLink);
        lock (_lock)
        {
            var existing = _repository.ListStoredBranches()
                .OfType<ContentAssetFolder>()
                .FirstOrDefault(f => f.ParentLink.ID == owner.ContentLink.ID);
            if (existing != null)
                return _repository.Get<ContentAssetFolder>(existing.ContentLink);

            var folder = _repository.GetDefault<ContentAssetFolder>(owner.ContentLink.ToReferenceWithoutVersion());
            folder.Name = $"Assets of content {owner.ContentLink.ID}";
            var folderLink = _repository.Save(folder, SaveAction.Publish);
            return _repository.Get<ContentAssetFolder>(folderLink);
        }
    }
}
