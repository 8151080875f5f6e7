// Plain stand-in for the CMS API (not the real product): finds the [Component] classes of the loaded assemblies.
using EPiServer.Internal;

namespace EPiServer.Shell.ViewComposition;

/// <summary>Makes one instance of each [Component] class, so changes to a definition (e.g. its roles) last.</summary>
public class ComponentManager : IComponentManager
{
    private readonly object _lock = new();
    private readonly Dictionary<string, ComponentDefinitionBase> _definitions = new(StringComparer.Ordinal);

    public ComponentDefinitionBase GetComponentDefinition(string definitionName)
    {
        lock (_lock)
        {
            if (!_definitions.ContainsKey(definitionName ?? string.Empty))
            {
                foreach (var type in LoadedTypes.Get().Where(IsComponent).Where(t => !_definitions.ContainsKey(t.FullName!)))
                    _definitions[type.FullName!] = (ComponentDefinitionBase)Activator.CreateInstance(type);
            }

            return _definitions.GetValueOrDefault(definitionName ?? string.Empty);
        }
    }

    private static bool IsComponent(Type type) =>
        type.IsClass && !type.IsAbstract && typeof(ComponentDefinitionBase).IsAssignableFrom(type)
        && type.IsDefined(typeof(ComponentAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null;
}
