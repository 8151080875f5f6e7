using System.Globalization;
using AdaptiveImages.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AdaptiveImages.Helpers;

internal static class ViewComponentExtensions
{
    /// <summary>
    /// The view data of the view that rendered the component, where a page passes its rendering
    /// options.
    /// </summary>
    internal static ViewDataDictionary GetParentViewData(this ViewComponent viewComponent) => viewComponent.ViewContext.ViewData;

    /// <summary>
    /// The constraints of the image property being rendered, or null when the view does not say
    /// which property that is.
    /// </summary>
    internal static ImageConstraints GetImageConstraintsFromContext(this ViewComponent viewComponent)
    {
        var metadata = viewComponent.ViewContext?.ViewData?.ModelMetadata;
        if (metadata?.ContainerType == null || string.IsNullOrEmpty(metadata.PropertyName))
            return null;
        return metadata.ContainerType.GetProperty(metadata.PropertyName)?.GetImageConstraints();
    }

    internal static int? GetInteger(this ViewDataDictionary viewData, string key)
    {
        return viewData[key] switch
        {
            int value => value,
            long value => (int)value,
            string value when int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) => parsed,
            _ => null
        };
    }

    internal static IDimensions GetDimensions(this ViewDataDictionary viewData, string key) => viewData[key] as IDimensions;

    internal static IProportions GetProportions(this ViewDataDictionary viewData, string key) => viewData[key] as IProportions;
}
