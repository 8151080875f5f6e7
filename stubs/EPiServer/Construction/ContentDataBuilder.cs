// Plain stand-in for the CMS API (not the real product): fills in the properties of new content objects.
using System.ComponentModel;
using System.Reflection;
using EPiServer.Core;
using EPiServer.Internal;

namespace EPiServer.Construction;

/// <summary>
/// The property bag reflects the CLR properties, so there is nothing to add but the values: every
/// block property that is null gets a new block (recursively), and with SetPropertyValues the
/// properties carrying [DefaultValue] get that value.
/// </summary>
public class ContentDataBuilder : IContentDataBuilder
{
    public void AddProperties(object contentData, BuildingContext context)
    {
        ArgumentNullException.ThrowIfNull(contentData);
        Build(contentData, context?.SetPropertyValues ?? true);
    }

    private static void Build(object contentData, bool setPropertyValues)
    {
        foreach (var property in ContentModel.GetProperties(contentData.GetType()))
        {
            if (typeof(BlockData).IsAssignableFrom(property.PropertyType))
            {
                var block = property.GetValue(contentData);
                if (block == null && !property.PropertyType.IsAbstract)
                {
                    block = Activator.CreateInstance(property.PropertyType);
                    property.SetValue(contentData, block);
                }

                if (block != null)
                    Build(block, setPropertyValues);
            }
            else if (setPropertyValues && property.GetCustomAttribute<DefaultValueAttribute>() is { } defaultValue)
            {
                property.SetValue(contentData, defaultValue.Value);
            }
        }
    }
}
