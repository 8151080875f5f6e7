// Plain stand-in for the CMS API (not the real product): a rich-text (HTML) property value.
namespace EPiServer.Core;

public class XhtmlString
{
    private readonly string _html;

    public XhtmlString(string html)
    {
        _html = html ?? string.Empty;
    }

    public override string ToString() => _html;
}
