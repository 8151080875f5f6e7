// Plain stand-in for the CMS API (not the real product): the property bag of a content object.
using System.Collections;
using EPiServer.Internal;
using EPiServer.SpecializedProperties;

namespace EPiServer.Core;

/// <summary>
/// Lists the CLR properties of the owner (see ContentModel); a property whose type is a block type
/// is a PropertyBlock&lt;T&gt;.
/// </summary>
public class PropertyDataCollection : IEnumerable<PropertyData>
{
    private readonly object _owner;
    private readonly PropertyData[] _items;

    internal PropertyDataCollection(object owner)
    {
        _owner = owner;
        _items = ContentModel.GetProperties(owner.GetType()).Select(Create).ToArray();
    }

    public int Count => _items.Length;

    public PropertyData this[int index] => _items[index];

    /// <summary>The property with that exact name, or null.</summary>
    public PropertyData this[string name] => _items.FirstOrDefault(p => p.Name == name);

    /// <summary>The owner's ContentLink when the owner is stored content, else null.</summary>
    public ContentReference OwnerLink => (_owner as IContent)?.ContentLink;

    public bool Contains(string name) => this[name] != null;

    public IEnumerator<PropertyData> GetEnumerator() => ((IEnumerable<PropertyData>)_items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private PropertyData Create(System.Reflection.PropertyInfo property)
    {
        if (typeof(BlockData).IsAssignableFrom(property.PropertyType))
        {
            var type = typeof(PropertyBlock<>).MakeGenericType(property.PropertyType);
            return (PropertyData)Activator.CreateInstance(type,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                new[] { _owner, property, this }, null);
        }

        return new PropertyData(_owner, property, this);
    }
}
