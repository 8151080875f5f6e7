// Plain stand-in for the CMS API (not the real product): marks a class the initialization engine runs.
namespace EPiServer.Framework;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class InitializableModuleAttribute : Attribute
{
}
