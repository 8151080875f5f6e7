// Plain stand-in for the CMS API (not the real product): describes a rendering template class.
namespace EPiServer.Framework.DataAnnotations;

[AttributeUsage(AttributeTargets.Class)]
public class TemplateDescriptorAttribute : Attribute
{
    /// <summary>Whether the template also renders types that derive from its model type.</summary>
    public bool Inherited { get; set; }
}
