// Plain stand-in for the CMS API (not the real product): one content item that uses a content type.
using EPiServer.Core;

namespace EPiServer.DataAbstraction;

public class ContentUsage
{
    public ContentReference ContentLink { get; init; }
}
