// Plain stand-in for the CMS API (not the real product): registers an editor descriptor for a property type.
namespace EPiServer.Shell.ObjectEditing.EditorDescriptors;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class EditorDescriptorRegistrationAttribute : Attribute
{
    public Type TargetType { get; set; }

    public EditorDescriptorBehavior EditorDescriptorBehavior { get; set; }
}
