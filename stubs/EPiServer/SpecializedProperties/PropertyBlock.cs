// Plain stand-in for the CMS API (not the real product): a property whose value is a block.
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.ServiceLocation;

namespace EPiServer.SpecializedProperties;

/// <summary>
/// Block reads and writes the CLR property as stored; Value goes through the getter and setter
/// registered for this property type with ContentDataInterceptorHandler, when there are any.
/// </summary>
public class PropertyBlock<T> : PropertyData where T : BlockData
{
    internal PropertyBlock(object owner, PropertyInfo propertyInfo, PropertyDataCollection parent)
        : base(owner, propertyInfo, parent)
    {
    }

    public T Block
    {
        get => (T)PropertyInfo.GetValue(Owner);
        set => PropertyInfo.SetValue(Owner, value);
    }

    public override object Value
    {
        get => TryGetHandler(out var handler) && handler.TryGetInterceptor(GetType(), out var getter, out _)
            ? getter(this)
            : Block;
        set
        {
            if (TryGetHandler(out var handler) && handler.TryGetInterceptor(GetType(), out _, out var setter))
                setter(this, value);
            else
                Block = (T)value;
        }
    }

    private static bool TryGetHandler(out ContentDataInterceptorHandler handler) =>
        ServiceLocator.Current.TryGetExistingInstance(out handler) && handler != null;
}
