// Plain stand-in for the CMS API (not the real product): modules that must be initialized before this one.
namespace EPiServer.Framework;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class ModuleDependencyAttribute : Attribute
{
    public ModuleDependencyAttribute(params Type[] dependencies)
    {
        Dependencies = dependencies ?? Array.Empty<Type>();
    }

    public Type[] Dependencies { get; }
}
