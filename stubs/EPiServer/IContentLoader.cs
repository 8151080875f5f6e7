// Plain stand-in for the CMS API (not the real product): reads content.
using System.Globalization;
using EPiServer.Core;

namespace EPiServer;

public interface IContentLoader
{
    /// <summary>The branch in ContentLanguage.PreferredCulture when there is one, else the master branch.</summary>
    T Get<T>(ContentReference contentLink) where T : IContentData;

    /// <summary>The branch in that language when there is one, else the master branch.</summary>
    T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;

    bool TryGet<T>(ContentReference contentLink, LoaderOptions settings, out T content) where T : IContentData;
}
