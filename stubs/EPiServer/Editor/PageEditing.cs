// Plain stand-in for the CMS API (not the real product): links into the editing interface.
using EPiServer.Core;

namespace EPiServer.Editor;

public static class PageEditing
{
    /// <summary>The editing-interface URL of the content.</summary>
    public static string GetEditUrl(ContentReference contentLink) => $"/edit/#context=cms.contentdata:///{contentLink}";
}
