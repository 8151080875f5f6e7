// Plain stand-in for the CMS API (not the real product): marks a class that adds menu items.
namespace EPiServer.Shell.Navigation;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class MenuProviderAttribute : Attribute
{
}
