// Plain stand-in for the CMS API (not the real product): one entry of a property bag.
using System.Reflection;

namespace EPiServer.Core;

/// <summary>A view of one CLR property of the owning object; it stores nothing of its own.</summary>
public class PropertyData
{
    internal PropertyData(object owner, PropertyInfo propertyInfo, PropertyDataCollection parent)
    {
        Owner = owner;
        PropertyInfo = propertyInfo;
        Parent = parent;
    }

    internal object Owner { get; }

    internal PropertyInfo PropertyInfo { get; }

    public string Name => PropertyInfo.Name;

    public Type PropertyValueType => PropertyInfo.PropertyType;

    public PropertyDataCollection Parent { get; }

    public virtual object Value
    {
        get => PropertyInfo.GetValue(Owner);
        set => PropertyInfo.SetValue(Owner, value);
    }
}
