// Plain stand-in for the CMS API (not the real product): content types found in the loaded assemblies.
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Internal;

namespace EPiServer.DataAbstraction;

/// <summary>
/// Every non-abstract ContentData class carrying [ContentType] in the loaded assemblies becomes a
/// content type (a BlockType for blocks), numbered in the order found. Assemblies loaded later are
/// picked up on the next lookup.
/// </summary>
public class ContentTypeRepository : IContentTypeRepository, IContentTypeRepository<BlockType>
{
    private readonly object _lock = new();
    private readonly List<ContentType> _contentTypes = new();
    private readonly HashSet<Type> _known = new();

    public ContentType Load(Type modelType)
    {
        if (modelType is null)
            return null;
        modelType = ContentModel.GetModelType(modelType);
        return Find(t => t.ModelType == modelType);
    }

    BlockType IContentTypeRepository<BlockType>.Load(Type modelType) => Load(modelType) as BlockType;

    public ContentType Load<TModel>() => Load(typeof(TModel));

    public ContentType Load(int id) => Find(t => t.ID == id);

    public ContentType Load(Guid guid) => Find(t => t.GUID == guid);

    private ContentType Find(Func<ContentType, bool> match)
    {
        lock (_lock)
        {
            Refresh();
            return _contentTypes.FirstOrDefault(match);
        }
    }

    private void Refresh()
    {
        var found = LoadedTypes.Get()
            .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(ContentData).IsAssignableFrom(t))
            .Where(t => !_known.Contains(t))
            .Select(t => (Type: t, Attribute: (ContentTypeAttribute)Attribute.GetCustomAttribute(t, typeof(ContentTypeAttribute), false)))
            .Where(x => x.Attribute != null)
            .OrderBy(x => x.Type.FullName, StringComparer.Ordinal);

        foreach (var (type, attribute) in found)
        {
            _known.Add(type);
            var contentType = typeof(BlockData).IsAssignableFrom(type) ? new BlockType() : new ContentType();
            contentType.ID = _contentTypes.Count + 1;
            contentType.GUID = Guid.TryParse(attribute.GUID, out var guid) ? guid : Guid.Empty;
            contentType.Name = type.Name;
            contentType.ModelType = type;
            _contentTypes.Add(contentType);
        }
    }
}
