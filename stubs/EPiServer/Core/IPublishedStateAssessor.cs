// Plain stand-in for the CMS API (not the real product): tells whether content is published.
namespace EPiServer.Core;

public interface IPublishedStateAssessor
{
    bool IsPublished(IContent content);
}
