// Plain stand-in for the CMS API (not the real product): anything that has a property bag.
namespace EPiServer.Core;

public interface IContentData
{
    PropertyDataCollection Property { get; }
}
