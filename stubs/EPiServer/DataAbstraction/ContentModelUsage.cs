// Plain stand-in for the CMS API (not the real product): content-type usage over the in-memory repository.
using EPiServer.Core;
using EPiServer.Internal;

namespace EPiServer.DataAbstraction;

/// <summary>
/// Lists stored branches that are of the content type, or that hold a value of it in a property or
/// a nested block.
/// </summary>
public class ContentModelUsage : IContentModelUsage
{
    private readonly InMemoryContentRepository _repository;

    public ContentModelUsage(InMemoryContentRepository repository)
    {
        _repository = repository;
    }

    public IList<ContentUsage> ListContentOfContentType(ContentType contentType)
    {
        ArgumentNullException.ThrowIfNull(contentType);
        return _repository.ListStoredBranches()
            .Where(content => contentType.ModelType.IsInstanceOfType(content) || HoldsValueOf(content, contentType.ModelType))
            .Select(content => new ContentUsage { ContentLink = ((IContent)content).ContentLink })
            .ToList();
    }

    private static bool HoldsValueOf(ContentData data, Type modelType)
    {
        foreach (var property in ContentModel.GetProperties(data.GetType()))
        {
            var value = property.GetValue(data);
            if (modelType.IsInstanceOfType(value))
                return true;
            if (value is BlockData block && HoldsValueOf(block, modelType))
                return true;
        }

        return false;
    }
}
