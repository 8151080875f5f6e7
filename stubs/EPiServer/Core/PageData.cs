// Plain stand-in for the CMS API (not the real product): a page.
using System.Globalization;

namespace EPiServer.Core;

/// <summary>
/// A page whose identity, language and status members read and write ContentData's values, with a
/// null link stored as the empty reference.
/// </summary>
public class PageData : ContentData, IContent, ILocalizable, IVersionable
{
    public string Name { get => ContentName; set => ContentName = value; }

    public ContentReference ContentLink { get => ContentLinkValue; set => ContentLinkValue = value ?? ContentReference.EmptyReference; }

    public Guid ContentGuid { get => ContentGuidValue; set => ContentGuidValue = value; }

    public int ContentTypeID { get => ContentTypeIdValue; set => ContentTypeIdValue = value; }

    public ContentReference ParentLink { get => ParentLinkValue; set => ParentLinkValue = value ?? ContentReference.EmptyReference; }

    public CultureInfo Language { get => LanguageValue; set => LanguageValue = value; }

    public CultureInfo MasterLanguage { get => MasterLanguageValue; set => MasterLanguageValue = value; }

    public VersionStatus Status { get => StatusValue; set => StatusValue = value; }
}
