/*
 * Uses reflection to collect the public properties of type TImageProperty on a content object. It
 * then recurses into property values whose type derives directly from BlockData, skipping
 * SingleImage and AdaptiveImage properties. Each property is paired with the object that holds it,
 * so the value can be read with GetValue on that holder.
 */
using EPiServer.Core;

namespace AdaptiveImages.Helpers;

internal class ImagePropertiesUtil
{
    public static IEnumerable<(System.Reflection.PropertyInfo property, IContentData containingBlockData)> GetImageProperties<TImageProperty>(IContentData parent) where TImageProperty : BlockData
    {
        var imageProperties = new List<(System.Reflection.PropertyInfo property, IContentData containingBlockData)>();

        imageProperties.AddRange(
            parent
                .GetType()
                .GetProperties()
                .Where(t => t.PropertyType == typeof(TImageProperty))
                .Select(property => (property, parent))
        );

        foreach (var parentProperty in parent
             .GetType()
             .GetProperties()
             .Where(t => t.PropertyType.BaseType == typeof(BlockData) &&
                         t.PropertyType != typeof(Models.SingleImage) &&
                         t.PropertyType != typeof(Models.AdaptiveImage)))
        {
            // A block property whose value is null is skipped rather than recursed into.
            if (parentProperty?.GetValue(parent) is BlockData blockDataValue)
            {
                imageProperties.AddRange(GetImageProperties<TImageProperty>(blockDataValue));
            }
        }

        return imageProperties;
    }
}
