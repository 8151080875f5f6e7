// Plain stand-in for the CMS API (not the real product): prepares the properties of new content objects.
namespace EPiServer.Construction;

public interface IContentDataBuilder
{
    void AddProperties(object contentData, BuildingContext context);
}
