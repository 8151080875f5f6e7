// Plain stand-in for the CMS API (not the real product): marks a class as a content type.
namespace EPiServer.DataAnnotations;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ContentTypeAttribute : Attribute
{
    /// <summary>The content type's fixed identity.</summary>
    public string GUID { get; set; }

    public string DisplayName { get; set; }

    public string GroupName { get; set; }

    public int Order { get; set; }

    public bool AvailableInEditMode { get; set; } = true;
}
