// Plain stand-in for the CMS API (not the real product): finds content that uses a content type.
namespace EPiServer.DataAbstraction;

public interface IContentModelUsage
{
    /// <summary>One row per stored language branch that is of the content type or holds a value of it (also inside nested blocks).</summary>
    IList<ContentUsage> ListContentOfContentType(ContentType contentType);
}
