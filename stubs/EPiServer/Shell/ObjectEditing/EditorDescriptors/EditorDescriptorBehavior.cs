// Plain stand-in for the CMS API (not the real product): when a registered editor descriptor is used.
namespace EPiServer.Shell.ObjectEditing.EditorDescriptors;

public enum EditorDescriptorBehavior
{
    /// <summary>For properties of the target type or of a type deriving from it.</summary>
    Default = 0,
    /// <summary>Like Default, but after the other descriptors of the property.</summary>
    PlaceLast = 1,
    /// <summary>Only for properties declared with exactly the target type.</summary>
    PlacedOnly = 2,
}
