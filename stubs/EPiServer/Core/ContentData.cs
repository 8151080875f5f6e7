// Plain stand-in for the CMS API (not the real product): the base of pages, blocks, media and folders.
using System.Globalization;
using EPiServer.Internal;

namespace EPiServer.Core;

/// <summary>
/// Content data whose property bag reflects its CLR properties. The identity of stored content
/// (name, reference, language, status) is held here in plain fields, so a writable clone copies it,
/// and the IContent members of pages, media, folders and shared-block proxies all read these fields.
/// </summary>
public abstract class ContentData : IContentData
{
    internal string ContentName;
    internal ContentReference ContentLinkValue = ContentReference.EmptyReference;
    internal Guid ContentGuidValue;
    internal int ContentTypeIdValue;
    internal ContentReference ParentLinkValue = ContentReference.EmptyReference;
    internal CultureInfo LanguageValue;
    internal CultureInfo MasterLanguageValue;
    internal VersionStatus StatusValue;

    /// <summary>The properties of this object, read from and written to its CLR properties.</summary>
    public PropertyDataCollection Property => new PropertyDataCollection(this);

    /// <summary>The value of the named property (through the property bag), or null when there is no such property.</summary>
    public object this[string name]
    {
        get => Property[name]?.Value;
        set
        {
            var property = Property[name] ?? throw new ArgumentException($"No property named '{name}' on {ContentModel.GetModelType(GetType()).Name}", nameof(name));
            property.Value = value;
        }
    }

    /// <summary>A copy whose nested blocks are copies too, so changing it never changes this object.</summary>
    public virtual object CreateWritableClone()
    {
        var clone = (ContentData)MemberwiseClone();
        foreach (var property in ContentModel.GetProperties(GetType()))
        {
            if (property.GetValue(this) is BlockData block)
                property.SetValue(clone, block.CreateWritableClone());
        }

        return clone;
    }
}
