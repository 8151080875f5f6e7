// Plain stand-in for the CMS API (not the real product): a content type (built from a [ContentType] class).
namespace EPiServer.DataAbstraction;

public class ContentType
{
    public int ID { get; internal set; }

    public Guid GUID { get; internal set; }

    public string Name { get; internal set; }

    /// <summary>The CLR class of the content type.</summary>
    public Type ModelType { get; internal set; }
}
