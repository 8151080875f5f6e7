/*
 * Static adapters whose shapes match the getter and setter delegates registered at startup. Each
 * forwards its call to one shared interceptor instance per image type and passes the fixed model
 * type as the return or value type.
 */
using AdaptiveImages.Models;
using EPiServer.SpecializedProperties;

namespace AdaptiveImages.Initialization;

internal class PropertyInterceptor
{
    /// <summary>
    /// These instances are shared across all calls, so each resolves its content loader once and
    /// keeps it.
    /// </summary>
    private static readonly AdaptiveImagePropertyDataInterceptor _adaptiveImagePropertyDataInterceptor = new AdaptiveImagePropertyDataInterceptor();
    private static readonly SingleImagePropertyDataInterceptor _singleImagePropertyDataInterceptor = new SingleImagePropertyDataInterceptor();

    public static AdaptiveImage AdaptiveImageGetter(PropertyBlock<AdaptiveImage> property)
    {
        return _adaptiveImagePropertyDataInterceptor.GetValue(property, typeof(AdaptiveImage));
    }

    public static void AdaptiveImageSetter(PropertyBlock<AdaptiveImage> propertyData, object data)
    {
        _adaptiveImagePropertyDataInterceptor.SetValue(propertyData, typeof(AdaptiveImage), data);
    }

    public static SingleImage SingleImageGetter(PropertyBlock<SingleImage> property)
    {
        return _singleImagePropertyDataInterceptor.GetValue(property, typeof(SingleImage));
    }

    public static void SingleImageSetter(PropertyBlock<SingleImage> propertyData, object data)
    {
        _singleImagePropertyDataInterceptor.SetValue(propertyData, typeof(SingleImage), data);
    }
}
