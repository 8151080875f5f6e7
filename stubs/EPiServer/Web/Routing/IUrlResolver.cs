// Plain stand-in for the CMS API (not the real product): gives the URL of content.
using EPiServer.Core;

namespace EPiServer.Web.Routing;

public interface IUrlResolver
{
    /// <summary>The URL of the content, or null when it has none (blocks, folders, missing content).</summary>
    string GetUrl(ContentReference contentLink);
}
