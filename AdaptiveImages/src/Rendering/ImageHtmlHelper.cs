/*
 * Renders images held in view-model properties as HTML: either one img tag or a picture element
 * with one entry per form factor. The two expression-based methods read the members of the
 * property expression to find the object holding the image. They then build an
 * ImageRenderSettings, taking cropping from explicit arguments, from coordinates stored on the
 * image, or from validation attributes on the property, and let DefaultSizeResolver pick a width.
 * Both finish in the settings-based RenderSingleImage, which gets a URL from
 * IAdaptiveImageUrlBuilder and writes the img tag. RenderAdaptiveImage rewrites the large and
 * medium tags into source tags with media queries and keeps the small one as the img.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AdaptiveImages.Rendering
{
    public static class ImageHtmlHelper
    {
        /// <summary>
        /// Render a single image from the provided expression and render settings
        /// </summary>
        public static HtmlString RenderSingleImage<TContent, TProperty>(this IHtmlHelper<TContent> html, Expression<Func<TContent, TProperty>> expression,
            int? width = null, int? maxWidth = null, bool ignoreConstraints = false, string altText = null, string cssClass = null, bool lazyLoad = false, int? quality = null,
            Proportions cropToProportions = null, Dimensions cropToSize = null) where TProperty : SingleImage
        {
            // With the add-on disabled nothing is rendered and no service is resolved.
            if (!AddonSettings.Enabled)
                return HtmlString.Empty;

            var addonSettings = ServiceLocator.Current.GetInstance<IAddonSettings>();
            // The members are put in an array because they are indexed several times; index 0 is
            // read as the image property and index 1 as its container.
            var members = Reflection.GetMembers(expression).ToArray();
            object containingInstance = null;
            // The view model is the fallback holder whenever containingInstance is still null.
            var content = html.ViewData.Model;
            AdaptiveImage adaptive = null;

            //If the expression contains more than one member, the second member denotes the container from which the adaptive image may be retrieved
            //If the container member is not the content model, the first member denotes the adaptive image container from which the single image may be retrieved
            if (members.Length > 1)
            {
                //Attempt to resolve the containing instance
                if (members[1] is PropertyInfo pi)
                {
                    // For m => m.Hero.Large, Hero is looked up on the view model's type; if Hero
                    // holds an AdaptiveImage, that image becomes adaptive and the container is
                    // reset to the view model, so attributes are later read from the model's Hero
                    // property.
                    if (containingInstance?.GetType()?.GetProperty(pi.Name) != null || content?.GetType()?.GetProperty(pi.Name) != null)
                    {
                        containingInstance = pi.GetValue(containingInstance ?? content);
                        // A form factor of an adaptive image is read from that adaptive image,
                        // with the constraints of its property on the view model.
                        if (containingInstance is AdaptiveImage adaptiveImage)
                            (adaptive, containingInstance) = (adaptiveImage, content);
                    }
                    else
                    {
                        // containingInstance is still null here, so the third member is only
                        // reached through the branch below.
                        if (containingInstance is AdaptiveImage && members.Length > 2 && members[2] is PropertyInfo inner)
                            containingInstance = inner.GetValue(containingInstance ?? content);
                        else
                        {
                            // When the second member is not on the view model, a third member is
                            // looked up there instead and its value, if found, becomes the
                            // container.
                            if (members.Length > 2 && members[2] is PropertyInfo pi2 && (containingInstance?.GetType()?.GetProperty(pi2.Name) != null ||
                                                                                         content?.GetType()?.GetProperty(pi2.Name) != null))
                                containingInstance = pi2.GetValue(containingInstance ?? content);
                        }
                    }
                }
            }
            else
                containingInstance = content;

            //If we could not resolve the containing instance but the property represents an adaptive image, its container is referenced by the last member.
            if (containingInstance == null || containingInstance is AdaptiveImage)
            {
                //Resolve the containing type
                var memberExpression = (MemberExpression)expression.Body;

                // The fallback needs the body to be a MemberExpression (otherwise the cast throws)
                // with an owning expression to evaluate.
                if (memberExpression.Expression == null)
                    throw new AdaptiveImagesException("Invalid expression");

                // The body's owner is wrapped in a new lambda over the same parameter, typed to
                // object so it fits CreateModelExpression.
                var lambda = Expression.Lambda<Func<TContent, object>>(memberExpression.Expression, expression.Parameters[0]);
                // Evaluated against ViewData, m => m.Hero.Large becomes m => m.Hero, whose Model
                // is the Hero instance.
                var modelExpression = ServiceLocator.Current.GetInstance<ModelExpressionProvider>().CreateModelExpression(html.ViewData, lambda);

                containingInstance = modelExpression.Model;
            }

            // Only properties are supported; a field at the end of the expression throws below.
            var imageProperty = members[0] as PropertyInfo;

            if (imageProperty == null)
                throw new AdaptiveImagesException("Expression does not map to a property");

            // A form factor is read from the adaptive image when one was found, otherwise from the
            // container; anything that is not a SingleImage becomes null.
            var image = adaptive != null ? imageProperty.GetValue(adaptive) as SingleImage : imageProperty.GetValue(containingInstance) as SingleImage;

            // A missing or unset image renders as empty markup rather than throwing.
            if (image == null || !image.IsSet())
                return new HtmlString("");

            var settings = new ImageRenderSettings(image);

            SizeAttribute size = null;

            // An explicit crop size wins only when both sides are positive, e.g. 0 x 300 falls
            // through to proportions; ResetCropping drops any crop carried over from the image
            // first.
            if (cropToSize != null && cropToSize.Width > 0 && cropToSize.Height > 0)
                settings.ResetCropping().CropToWidth(cropToSize.Width).CropToHeight(cropToSize.Height);
            else
            {
                //If a proportion has been supplied to the extension method, use it
                if (cropToProportions != null && cropToProportions.Ratio > 0)
                    settings.ResetCropping().Crop(cropToProportions);
                //Otherwise, we need to resolve the cropping constraints from the attributes
                else
                {
                    // With ignoreConstraints, neither stored coordinates nor attributes are
                    // applied, so cropping stays as the settings constructor left it.
                    if (!ignoreConstraints)
                    {
                        var settingsCoordinates = image.GetCropSettings();
                        ProportionsAttribute proportions;

                        // For a form factor of an adaptive image, attributes are read from the
                        // adaptive property (members[1]) on the view model, filtered by the form
                        // factor parsed from the image property's name; Enum.Parse throws if that
                        // name is not a FormFactor.
                        if (adaptive != null)
                        {
                            proportions = ProportionsAttribute.ResolveDefault(containingInstance.GetValidationAttributes<ProportionsAttribute>(members[1].Name,
                                (FormFactor)Enum.Parse(typeof(FormFactor), imageProperty.Name)));
                            size = containingInstance.GetValidationAttributes<SizeAttribute>(members[1].Name,
                                (FormFactor)Enum.Parse(typeof(FormFactor), imageProperty.Name)).FirstOrDefault();
                        }
                        else
                        {
                            // For a plain single image, the attributes on its own property of the
                            // container apply, and ResolveDefault picks one ProportionsAttribute
                            // from those found.
                            proportions = ProportionsAttribute.ResolveDefault(containingInstance.GetValidationAttributes<ProportionsAttribute>(imageProperty.Name));
                            size = containingInstance.GetValidationAttributes<SizeAttribute>(imageProperty.Name).FirstOrDefault();
                        }

                        // Stored coordinates are used only when set and when they would change the
                        // image; proportions then adjust them through TweakTo, while without
                        // usable coordinates the proportions alone crop.
                        if (settingsCoordinates.HasValue && settingsCoordinates.WouldAffectImage(image))
                        {
                            if (proportions != null)
                                settingsCoordinates.TweakTo(proportions);

                            settings.Crop(settingsCoordinates);
                        }
                        else if (proportions != null)
                            settings.Crop(proportions);
                    }
                }
            }

            // An explicit width bypasses the resolver, so maxWidth and any SizeAttribute have no
            // effect on the result.
            if (width.HasValue)
                settings.ResizeToWidth(width.Value);
            else
            {
                // The default width is the configured large width; an expression ending in .Medium
                // or .Small (matched case-insensitively) switches it to MediumWidth or SmallWidth.
                var defaultWidth = addonSettings.LargeWidth;

                if (adaptive != null && Enum.TryParse(imageProperty.Name, true, out FormFactor adaptiveSourceSetType))
                {
                    defaultWidth = adaptiveSourceSetType switch
                    {
                        FormFactor.Medium => addonSettings.MediumWidth,
                        FormFactor.Small => addonSettings.SmallWidth,
                        _ => defaultWidth
                    };
                }

                // The resolver weighs maxWidth, the SizeAttribute and the default width; a resize
                // happens only when the resulting width differs from the current one.
                var sizeResolver = new DefaultSizeResolver(maxWidth, ignoreConstraints);
                var targetWidth = sizeResolver.GetTargetWidth(settings, size, defaultWidth);

                if (settings.Dimensions.Width != targetWidth)
                    settings.ResizeToWidth(targetWidth);
            }

            // Values outside 0 to 100, e.g. 150, are ignored and the existing quality is kept.
            if (quality.HasValue && quality.Value >= 0 && quality.Value <= 100)
                settings.Quality = quality.Value;

            // A null argument keeps the existing alternate text, while an empty string replaces
            // it.
            if (altText != null)
                settings.AlternateText = altText;

            if (cssClass != null)
                settings.CssClass = cssClass;

            // Always assigned, so passing false turns off lazy loading even if it was set before.
            settings.LazyLoad = lazyLoad;

            return html.RenderSingleImage(settings);
        }

        /// <summary>
        /// Method to render a single image from the supplied view settings
        /// </summary>
        public static HtmlString RenderSingleImage(this IHtmlHelper html, ImageRenderSettings settings)
        {
            // The ?? false makes a null Image count as unset, so null settings, a missing image or
            // an unset image all give empty output.
            if (!AddonSettings.Enabled || settings == null || !(settings.Image?.IsSet() ?? false))
                return HtmlString.Empty;

            var imageUrl = ServiceLocator.Current.GetInstance<IAdaptiveImageUrlBuilder>().GetImageUrl(settings);

            // A blank URL yields no markup instead of an img with an empty src.
            if (string.IsNullOrWhiteSpace(imageUrl))
                return new HtmlString(null);

            var image = new TagBuilder("img");

            if (!string.IsNullOrWhiteSpace(settings.Title))
                image.MergeAttribute("title", settings.Title);

            // alt is always written, empty when no alternate text is set.
            image.MergeAttribute("alt", settings.AlternateText ?? "");
            image.MergeAttribute("src", imageUrl);

            if (!string.IsNullOrWhiteSpace(settings.CssClass))
                image.AddCssClass(settings.CssClass);

            // Uses the standard browser loading attribute rather than script-based lazy loading.
            if (settings.LazyLoad)
                image.MergeAttribute("loading", "lazy");

            // Width and height come from the settings' dimensions after cropping and resizing, so
            // they describe the requested rendition.
            image.MergeAttribute("width", settings.Dimensions.Width.ToString());
            image.MergeAttribute("height", settings.Dimensions.Height.ToString());

            using (var writer = new StringWriter())
            {
                // HtmlEncoder.Default encodes the attribute values as they are written.
                image.WriteTo(writer, System.Text.Encodings.Web.HtmlEncoder.Default);

                // HtmlString marks the markup as already encoded, so Razor outputs it unchanged.
                return new HtmlString(writer.ToString());
            }
        }

        /// <summary>
        /// Renders an entire adaptive image with all of its form factors, applying any and all specified constraints
        /// </summary>
        public static HtmlString RenderAdaptiveImage<TContent, TProperty>(this IHtmlHelper<TContent> html, Expression<Func<TContent, TProperty>> expression,
            int? largeBreakpoint = null, int? mediumBreakpoint = null, int? largeWidth = null, int? mediumWidth = null,
            int? smallWidth = null, int? maxWidth = null, bool ignoreConstraints = false, string altText = null, string cssClass = null,
            string pictureCssClass = null, bool lazyLoad = false, int? largeQuality = null, int? mediumQuality = null, int? smallQuality = null,
            IProportions largeCropToProportions = null, IProportions mediumCropToProportions = null, IProportions smallCropToProportions = null,
            IDimensions largeCropToSize = null, IDimensions mediumCropToSize = null, IDimensions smallCropToSize = null) where TProperty : AdaptiveImage
        {
            // Disabled add-on means empty output, as in the single-image path.
            if (!AddonSettings.Enabled)
                return HtmlString.Empty;

            var addonSettings = ServiceLocator.Current.GetInstance<IAddonSettings>();
            var members = Reflection.GetMembers(expression).ToArray();

            object containingInstance = null;

            //If the expression contains more than one member, the second member denotes the container from which the adaptive image may be retrieved
            //If the container member is not the content model, the first member denotes the adaptive image container from which the single image may be retrieved
            if (members.Length > 1)
            {
                //Attempt to resolve the containing instance
                if (members[1] is PropertyInfo pi)
                {
                    // containingInstance is still null here, so the second member is looked up
                    // only on the view model.
                    if (containingInstance?.GetType()?.GetProperty(pi.Name) != null || html.ViewData.Model?.GetType()?.GetProperty(pi.Name) != null)
                        containingInstance = pi.GetValue(containingInstance ?? html.ViewData.Model);
                }

                //If we could not resolve the containing type but the property represents an adaptive image, its container is referenced by the last member.
                if (containingInstance == null)
                {
                    //Resolve the containing type
                    var memberExpression = (MemberExpression)expression.Body;

                    // The fallback evaluates the expression minus its final member through
                    // ModelExpressionProvider and needs a MemberExpression body with an owner.
                    if (memberExpression.Expression == null)
                        throw new AdaptiveImagesException("Invalid expression");

                    var lambda = Expression.Lambda<Func<TContent, object>>(memberExpression.Expression, expression.Parameters[0]);
                    var modelExpression = ServiceLocator.Current.GetInstance<ModelExpressionProvider>().CreateModelExpression(html.ViewData, lambda);

                    containingInstance = modelExpression.Model;
                }
            }
            else
                containingInstance = html.ViewData.Model;

            // The pattern match both checks the type and declares imageProperty for the rest of
            // the method.
            if (!(members[0] is PropertyInfo imageProperty))
                throw new AdaptiveImagesException("Expression does not map to a property");

            // The container must declare a property named like the image property, otherwise the
            // expression is rejected.
            if (containingInstance?.GetType()?.GetProperty(imageProperty.Name) == null)
                throw new AdaptiveImagesException("Invalid expression, unable to resolve adaptive image or its parent");

            var adaptive = imageProperty.GetValue(containingInstance);

            // Unlike RenderSingleImage, a missing adaptive image throws rather than rendering
            // nothing.
            if (adaptive == null)
                throw new AdaptiveImagesException("Adaptive image may not be null");

            // Collects one source or img line per form factor, in the loop's Large, Medium, Small
            // order.
            var results = new StringBuilder();

            // Each of the three form factors must match a property of the same name on the adaptive
            // image, or an exception is thrown. Form factors with no image set are skipped and add
            // no source.
            foreach (var formFactor in new[] { FormFactor.Large, FormFactor.Medium, FormFactor.Small })
            {
                var property = adaptive.GetType().GetProperty(formFactor.ToString());

                if (property == null)
                    throw new AdaptiveImagesException($"Unable to get form factor {formFactor} for adaptive image property {imageProperty.Name}");

                // A null form-factor image throws, while a set-but-empty one is skipped by the
                // check below.
                if (!(property.GetValue(adaptive) is SingleImage singleImage))
                    throw new AdaptiveImagesException("Single image may not be null");

                if (!singleImage.IsSet())
                    continue;

                var settings = new ImageRenderSettings(singleImage)
                {
                    LazyLoad = lazyLoad
                };

                SizeAttribute size = null;

                IProportions cropToProportionsForFormFactor = null;
                IDimensions cropToSizeForFormFactor = null;

                // Picks the crop arguments that belong to this form factor; they follow the same
                // precedence as in RenderSingleImage.
                switch (formFactor)
                {
                    case FormFactor.Large:
                        cropToProportionsForFormFactor = largeCropToProportions;
                        cropToSizeForFormFactor = largeCropToSize;
                        break;
                    case FormFactor.Medium:
                        cropToProportionsForFormFactor = mediumCropToProportions;
                        cropToSizeForFormFactor = mediumCropToSize;
                        break;
                    case FormFactor.Small:
                        cropToProportionsForFormFactor = smallCropToProportions;
                        cropToSizeForFormFactor = smallCropToSize;
                        break;
                }

                if (cropToSizeForFormFactor != null && cropToSizeForFormFactor.Width > 0 && cropToSizeForFormFactor.Height > 0)
                    settings.ResetCropping().CropToWidth(cropToSizeForFormFactor.Width).CropToHeight(cropToSizeForFormFactor.Height);
                else
                {
                    //If a proportion has been supplied to the extension method, use it
                    if (cropToProportionsForFormFactor != null && cropToProportionsForFormFactor.Ratio > 0)
                        settings.ResetCropping().Crop(cropToProportionsForFormFactor);
                    //Otherwise, we need to resolve the cropping constraints from the attributes
                    else
                    {
                        if (!ignoreConstraints)
                        {
                            var originalCoordinates = singleImage.GetCropSettings();

                            // Attributes are read from the adaptive property of the container,
                            // filtered by the current form factor.
                            size = containingInstance.GetValidationAttributes<SizeAttribute>(imageProperty.Name, formFactor).FirstOrDefault();

                            var proportionsAttributes = containingInstance
                                .GetValidationAttributes<ProportionsAttribute>(imageProperty.Name, formFactor);

                            // Stored coordinates are passed on only when explicit or when they
                            // would change the image; otherwise ResolveCurrent chooses proportions
                            // without them.
                            var currentSettingsCoordinates = originalCoordinates.ExplicitCoordinates || originalCoordinates.WouldAffectImage(settings.Image)
                                ? originalCoordinates
                                : null;

                            // ResolveCurrent selects proportions from the form factor's
                            // attributes, given the current coordinates.
                            var proportions = ProportionsAttribute.ResolveCurrent(proportionsAttributes, currentSettingsCoordinates, formFactor);

                            if (originalCoordinates.HasValue && originalCoordinates.WouldAffectImage(singleImage))
                            {
                                if (proportions != null)
                                    originalCoordinates.TweakTo(proportions);

                                // Here ResetCropping runs before the stored coordinates are
                                // applied, so no earlier crop remains on the settings.
                                settings.ResetCropping().Crop(originalCoordinates);
                            }
                            else if (proportions != null)
                                settings.Crop(proportions);
                        }
                    }
                }

                // A target width of 0 means no resize at the end of the loop body.
                var targetWidth = 0;
                int? quality = null;

                var sizeResolver = new DefaultSizeResolver(maxWidth, ignoreConstraints);

                switch (formFactor)
                {
                    case FormFactor.Large:
                    {
                        // An explicit width is applied first, but the resolver still runs on the
                        // resized settings, and its result is applied below if it differs.
                        if (largeWidth.HasValue)
                            settings.ResizeToWidth(largeWidth.Value);

                        targetWidth = sizeResolver.GetTargetWidth(settings, size, addonSettings.LargeWidth);

                        if (largeQuality.HasValue && largeQuality.Value >= 0 && largeQuality.Value <= 100)
                            quality = largeQuality.Value;
                        break;
                    }
                    case FormFactor.Medium:
                    {
                        if (mediumWidth.HasValue)
                            settings.ResizeToWidth(mediumWidth.Value);

                        // Medium's default width is one pixel below the large breakpoint when
                        // given, e.g. 1200 gives 1199; otherwise MediumWidth is used.
                        targetWidth = sizeResolver.GetTargetWidth(settings, size, largeBreakpoint != null ? (largeBreakpoint - 1) : addonSettings.MediumWidth);

                        if (mediumQuality.HasValue && mediumQuality.Value >= 0 && mediumQuality.Value <= 100)
                            quality = mediumQuality.Value;
                        break;
                    }
                    case FormFactor.Small:
                    {
                        if (smallWidth.HasValue)
                            settings.ResizeToWidth(smallWidth.Value);

                        // Small's default width is likewise one pixel below the medium breakpoint,
                        // or SmallWidth.
                        targetWidth = sizeResolver.GetTargetWidth(settings, size, mediumBreakpoint != null ? (mediumBreakpoint - 1) : addonSettings.SmallWidth);

                        if (smallQuality.HasValue && smallQuality.Value >= 0 && smallQuality.Value <= 100)
                            quality = smallQuality.Value;

                        // The CSS class is applied only to the small image, because it is the one
                        // that stays an img element.
                        if (cssClass != null)
                            settings.CssClass = cssClass;
                        break;
                    }
                }

                // Always assigned, so without a valid per-form-factor quality the value becomes
                // null.
                settings.Quality = quality;

                if (targetWidth > 0 && targetWidth != settings.Dimensions.Width)
                    settings.ResizeToWidth(targetWidth);

                if (altText != null)
                    settings.AlternateText = altText;

                switch (formFactor)
                {
                    case FormFactor.Large:
                        // The large img is turned into a source tag: src becomes srcset and the
                        // tag is self-closed with a min-width query, e.g. breakpoint 1200 gives
                        // media="(min-width: 1200px)".
                        results.AppendLine(html
                            .RenderSingleImage(settings)
                            .ToString()
                            .Replace("src=", "srcset=")
                            .Replace("<img ", "<source ")
                            .Replace("></img>", " />")
                            .Replace("/>", $"media=\"(min-width: {largeBreakpoint ?? addonSettings.LargeBreakpoint}px)\" />"));
                        continue;
                    case FormFactor.Medium:
                        // The medium query covers the medium breakpoint up to one pixel below the
                        // large one, e.g. 768 and 1200 give (min-width: 768px) and (max-width:
                        // 1199px).
                        results.AppendLine(html
                            .RenderSingleImage(settings)
                            .ToString()
                            .Replace("src=", "srcset=")
                            .Replace("<img ", "<source ")
                            .Replace("></img>", " />")
                            .Replace("/>", $"media=\"(min-width: {mediumBreakpoint ?? addonSettings.MediumBreakpoint}px) and (max-width: {(largeBreakpoint ?? addonSettings.LargeBreakpoint) - 1}px)\" />"));
                        continue;
                    default:
                        // The small image stays an img after the sources, serving as the picture
                        // element's fallback when no source's media query matches.
                        results.AppendLine(html.RenderSingleImage(settings).ToString());
                        break;
                }
            }

            var result = results.ToString();

            // Whitespace-only output, for instance when every form factor was unset, yields no
            // picture element; otherwise pictureCssClass, if not blank, becomes the picture's
            // class.
            return string.IsNullOrWhiteSpace(result)
                ? new HtmlString(null)
                : new HtmlString($"{(!string.IsNullOrWhiteSpace(pictureCssClass) ? $"<picture class=\"{pictureCssClass}\">" : "<picture>")}{result}</picture>");
        }
    }
}
