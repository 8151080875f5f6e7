// Plain stand-in for the CMS API (not the real product): reflection over content model types.
using System.Collections.Concurrent;
using System.Reflection;

namespace EPiServer.Internal;

/// <summary>
/// The model type of an object (its own type, or the type a runtime proxy derives from) and the
/// properties that make up its property bag.
/// </summary>
internal static class ContentModel
{
    private static readonly ConcurrentDictionary<Type, PropertyInfo[]> Properties = new();

    public static Type GetModelType(Type type)
    {
        while (type.Assembly.IsDynamic && type.BaseType != null)
            type = type.BaseType;
        return type;
    }

    /// <summary>
    /// Public instance read/write properties declared outside this assembly, base types first and
    /// each type's in declaration order.
    /// </summary>
    public static PropertyInfo[] GetProperties(Type type) => Properties.GetOrAdd(GetModelType(type), static modelType =>
    {
        var hierarchy = new List<Type>();
        for (var t = modelType; t != null && t != typeof(object); t = t.BaseType)
            hierarchy.Insert(0, t);

        return hierarchy
            .Where(t => t.Assembly != typeof(ContentModel).Assembly)
            .SelectMany(t => t
                .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.GetMethod!.IsPublic && p.SetMethod!.IsPublic
                            && p.GetMethod.GetBaseDefinition().DeclaringType == t)
                .OrderBy(p => p.MetadataToken))
            .Select(p => MostDerived(modelType, p))
            .ToArray();
    });

    /// <summary>The override of the property in the model type, so that attributes added by overrides are seen.</summary>
    private static PropertyInfo MostDerived(Type modelType, PropertyInfo declared)
    {
        var baseGetter = declared.GetMethod!.GetBaseDefinition();
        return modelType.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p =>
        {
            var getter = p.GetMethod?.GetBaseDefinition();
            return p.Name == declared.Name && getter != null && getter.Module == baseGetter.Module && getter.MetadataToken == baseGetter.MetadataToken;
        }) ?? declared;
    }
}
