// Plain stand-in for the CMS API (not the real product): looks up content types.
namespace EPiServer.DataAbstraction;

public interface IContentTypeRepository<T> where T : ContentType
{
    /// <summary>The content type of that class (or of the class a proxy derives from), or null.</summary>
    T Load(Type modelType);
}

public interface IContentTypeRepository : IContentTypeRepository<ContentType>
{
    ContentType Load<TModel>();

    /// <summary>The content type with that ID, or null.</summary>
    ContentType Load(int id);

    /// <summary>The content type with that GUID, or null.</summary>
    ContentType Load(Guid guid);
}
