// Plain stand-in for the CMS API (not the real product): a menu item that links to a URL.
namespace EPiServer.Shell.Navigation;

public class UrlMenuItem : MenuItem
{
    public UrlMenuItem(string text, string path, string url) : base(text, path)
    {
        Url = url;
    }
}
