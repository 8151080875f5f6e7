// Plain stand-in for the CMS API (not the real product): what to build for a content object.
using EPiServer.DataAbstraction;

namespace EPiServer.Construction;

public class BuildingContext
{
    public BuildingContext(ContentType contentType)
    {
        ContentType = contentType;
    }

    public ContentType ContentType { get; }

    /// <summary>Whether default values ([DefaultValue] attributes) are set on the properties.</summary>
    public bool SetPropertyValues { get; set; } = true;
}
