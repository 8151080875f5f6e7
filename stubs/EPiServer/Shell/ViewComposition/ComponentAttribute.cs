// Plain stand-in for the CMS API (not the real product): marks a component definition of the editing interface.
namespace EPiServer.Shell.ViewComposition;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ComponentAttribute : Attribute
{
}
