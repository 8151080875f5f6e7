// Plain stand-in for the CMS API (not the real product): reads, creates and saves content.
using System.Globalization;
using EPiServer.Core;
using EPiServer.DataAccess;

namespace EPiServer;

public interface IContentRepository : IContentLoader
{
    /// <summary>A new, unsaved item of the content type of T below the parent.</summary>
    T GetDefault<T>(ContentReference parentLink) where T : IContentData;

    /// <summary>A new, unsaved item of the content type with that ID below the parent.</summary>
    T GetDefault<T>(ContentReference parentLink, int contentTypeID) where T : IContentData;

    /// <summary>
    /// Validates and stores the content (one copy per content ID and language) and returns its
    /// reference. Throws System.ComponentModel.DataAnnotations.ValidationException on errors.
    /// </summary>
    ContentReference Save(IContent content, SaveAction action = SaveAction.Save);

    /// <summary>A new, unsaved language branch of stored content: a copy of the master branch with Language set.</summary>
    T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
}
