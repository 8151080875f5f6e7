// Plain stand-in for the CMS API (not the real product): URLs of pages and media.
using System.Text;
using EPiServer.Core;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;

namespace EPiServer.Web.Routing;

/// <summary>
/// Media: /globalassets/{id}/{route segment or name}; pages: /content/{id}/{name as a URL segment};
/// a page read in a language other than its master language gets a "/{language}" prefix.
/// </summary>
public class UrlResolver : IUrlResolver
{
    private readonly IContentLoader _contentLoader;

    public UrlResolver(IContentLoader contentLoader)
    {
        _contentLoader = contentLoader;
    }

    public static IUrlResolver Current => ServiceLocator.Current.GetInstance<IUrlResolver>();

    public virtual string GetUrl(ContentReference contentLink)
    {
        if (!_contentLoader.TryGet<IContent>(contentLink, new LoaderOptions(), out var content))
            return null;

        switch (content)
        {
            case MediaData media:
                return $"/globalassets/{media.ContentLink.ID}/{Uri.EscapeDataString(media.RouteSegment ?? media.Name ?? string.Empty)}";
            case PageData page:
                var prefix = page.Language != null && page.MasterLanguage != null && !page.Language.Equals(page.MasterLanguage)
                    ? "/" + page.Language.Name.ToLowerInvariant()
                    : string.Empty;
                return $"{prefix}/content/{page.ContentLink.ID}/{Segment(page.Name)}";
            default:
                return null;
        }
    }

    private static string Segment(string name)
    {
        var segment = new StringBuilder();
        foreach (var c in (name ?? string.Empty).ToLowerInvariant())
        {
            if (char.IsAsciiLetterOrDigit(c))
                segment.Append(c);
            else if (segment.Length > 0 && segment[^1] != '-')
                segment.Append('-');
        }

        return segment.ToString().Trim('-');
    }
}
