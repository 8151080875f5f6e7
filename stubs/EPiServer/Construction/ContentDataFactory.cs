// Plain stand-in for the CMS API (not the real product): creates blocks by content type.
using EPiServer.Core;
using EPiServer.DataAbstraction;

namespace EPiServer.Construction;

/// <summary>Creates local blocks (not IContent) of a content type, with their nested blocks in place.</summary>
public class ContentDataFactory : IContentDataFactory<BlockData>, IBlockPropertyFactory
{
    private readonly IContentTypeRepository _contentTypes;
    private readonly IContentDataBuilder _builder;

    public ContentDataFactory(IContentTypeRepository contentTypes, IContentDataBuilder builder)
    {
        _contentTypes = contentTypes;
        _builder = builder;
    }

    public BlockData CreateInstance(ContentType contentType)
    {
        ArgumentNullException.ThrowIfNull(contentType);
        if (!typeof(BlockData).IsAssignableFrom(contentType.ModelType))
            throw new ArgumentException($"Content type {contentType.Name} is not a block type", nameof(contentType));
        return (BlockData)Activator.CreateInstance(contentType.ModelType);
    }

    public BlockData Create(Guid contentTypeGuid)
    {
        var contentType = _contentTypes.Load(contentTypeGuid)
                          ?? throw new ArgumentException($"No content type with GUID {contentTypeGuid}", nameof(contentTypeGuid));
        var block = CreateInstance(contentType);
        _builder.AddProperties(block, new BuildingContext(contentType));
        return block;
    }
}
