// Plain stand-in for the CMS API (not the real product): the types the stand-in scans for.
using System.Reflection;

namespace EPiServer.Internal;

/// <summary>
/// The types of this assembly and of every loaded assembly that references it, read again when
/// more assemblies have been loaded.
/// </summary>
internal static class LoadedTypes
{
    private static readonly object Lock = new();
    private static int _assemblyCount;
    private static IReadOnlyList<Assembly> _assemblies = Array.Empty<Assembly>();
    private static IReadOnlyList<Type> _types = Array.Empty<Type>();

    public static IReadOnlyList<Assembly> Assemblies()
    {
        Update();
        return _assemblies;
    }

    public static IReadOnlyList<Type> Get()
    {
        Update();
        return _types;
    }

    private static void Update()
    {
        var loaded = AppDomain.CurrentDomain.GetAssemblies();
        lock (Lock)
        {
            if (loaded.Length == _assemblyCount)
                return;
            var self = typeof(LoadedTypes).Assembly;
            var selfName = self.GetName().Name;
            _assemblies = loaded
                .Where(a => !a.IsDynamic && (a == self || a.GetReferencedAssemblies().Any(r => r.Name == selfName)))
                .OrderBy(a => a == self ? 0 : 1).ThenBy(a => a.FullName, StringComparer.Ordinal)
                .ToList();
            _types = _assemblies.SelectMany(TypesOf).ToList();
            _assemblyCount = loaded.Length;
        }
    }

    private static IEnumerable<Type> TypesOf(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            return ex.Types.Where(t => t != null);
        }
    }
}
