// Plain stand-in for the CMS API (not the real product): an item of the editing interface's menu.
using Microsoft.AspNetCore.Http;

namespace EPiServer.Shell.Navigation;

public class MenuItem
{
    public MenuItem(string text, string path)
    {
        Text = text;
        Path = path;
    }

    public string Text { get; set; }

    /// <summary>The item's place in the menu tree, e.g. "/global/help/item".</summary>
    public string Path { get; set; }

    public string Url { get; set; }

    public int SortIndex { get; set; }

    /// <summary>The link target, e.g. "_blank".</summary>
    public string Target { get; set; }

    /// <summary>Whether the item is shown for a request; always by default.</summary>
    public Func<HttpContext, bool> IsAvailable { get; set; } = _ => true;
}
