// Plain stand-in for the CMS API (not the real product): creates content objects of a content type.
using EPiServer.Core;
using EPiServer.DataAbstraction;

namespace EPiServer.Construction;

public interface IContentDataFactory<T> where T : IContentData
{
    /// <summary>A new instance of the content type's class.</summary>
    T CreateInstance(ContentType contentType);
}
