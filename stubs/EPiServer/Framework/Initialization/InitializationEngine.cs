// Plain stand-in for the CMS API (not the real product): runs the [InitializableModule] classes.
using System.Reflection;
using EPiServer.Internal;

namespace EPiServer.Framework.Initialization;

/// <summary>
/// Finds every [InitializableModule] class implementing IInitializableModule in this
/// assembly and every loaded assembly that references it and runs
/// Initialize in dependency order ([ModuleDependency]), this assembly's modules first. The host
/// calls Initialize once the service locator is set.
/// </summary>
public class InitializationEngine
{
    public void Initialize()
    {
        foreach (var type in Order(FindModules()))
            ((IInitializableModule)Activator.CreateInstance(type))!.Initialize(this);
    }

    private List<Type> FindModules()
    {
        var self = typeof(InitializationEngine).Assembly;
        var assemblies = LoadedTypes.Assemblies().ToList();
        if (!assemblies.Contains(self))
            assemblies.Insert(0, self);
        return assemblies
            .OrderBy(a => a == self ? 0 : 1)
            .SelectMany(a => a.GetTypes().Where(IsModule).OrderBy(t => t.FullName, StringComparer.Ordinal))
            .ToList();
    }

    private static bool IsModule(Type type) =>
        type.IsClass && !type.IsAbstract && typeof(IInitializableModule).IsAssignableFrom(type)
        && type.IsDefined(typeof(InitializableModuleAttribute), false);

    private static IReadOnlyList<Type> Order(List<Type> modules)
    {
        var ordered = new List<Type>();
        var visiting = new HashSet<Type>();

        void Visit(Type type)
        {
            if (ordered.Contains(type))
                return;
            if (!visiting.Add(type))
                throw new InvalidOperationException($"Circular module dependency involving {type.FullName}");
            foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>().SelectMany(d => d.Dependencies))
            {
                if (typeof(IInitializableModule).IsAssignableFrom(dependency) && !dependency.IsAbstract)
                    Visit(dependency);
            }

            visiting.Remove(type);
            ordered.Add(type);
        }

        modules.ForEach(Visit);
        return ordered;
    }
}
