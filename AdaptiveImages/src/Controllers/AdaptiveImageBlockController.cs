/*
 * Renders an adaptive image block as a picture element with one source per form factor. For each
 * of the large, medium and small images it builds render settings from view data overrides,
 * context constraints or the image's own crop. It then applies quality and width, lets a size
 * resolver pick the final width and asks the URL builder for a source URL. The URLs and
 * breakpoints become source and img markup, and when nothing can be shown the result is an empty
 * string.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using AdaptiveImages.Rendering;
using EPiServer;
using EPiServer.Framework.DataAnnotations;
using EPiServer.ServiceLocation;
using EPiServer.Web.Mvc;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace AdaptiveImages.Controllers;

[TemplateDescriptor(Inherited = true)]
public class AdaptiveImageBlockController : AsyncBlockComponent<AdaptiveImage>
{
    private readonly IAdaptiveImageUrlBuilder _urlBuilder;
    private readonly IAddonSettings _addonSettings;

    /// <summary>
    /// Services are resolved only when the add-on is enabled; otherwise both fields stay null, and
    /// InvokeComponentAsync returns before touching them while the same flag is false.
    /// </summary>
    public AdaptiveImageBlockController()
    {
        if (AddonSettings.Enabled == false)
            return;
        _urlBuilder = ServiceLocator.Current.GetInstance<IAdaptiveImageUrlBuilder>();
        _addonSettings = ServiceLocator.Current.GetInstance<IAddonSettings>();
    }

    protected override async Task<IViewComponentResult> InvokeComponentAsync(AdaptiveImage currentContent)
    {
        // A disabled add-on, missing content or content that is not set yields an empty HTML
        // result instead of markup.
        if (AddonSettings.Enabled == false || currentContent == null || currentContent.IsSet() == false)
            return new HtmlContentViewComponentResult(new HtmlString(null));
            
        var imageConstraints = this.GetImageConstraintsFromContext();
        var viewData = this.GetParentViewData();

        // A crop-to-size override counts only when both its width and height are positive; a
        // half-filled or zero size falls through to the proportions logic further down.
        IDimensions largeSizeOverride = null, mediumSizeOverride = null, smallSizeOverride = null;
            
        var largeDimensions = viewData.GetDimensions("largeCropToSize");
        if (largeDimensions?.Width > 0 && largeDimensions?.Height > 0)
            largeSizeOverride = largeDimensions;

        var mediumDimensions = viewData.GetDimensions("mediumCropToSize");
        if (mediumDimensions?.Width > 0 && mediumDimensions?.Height > 0)
            mediumSizeOverride = mediumDimensions;

        var smallDimensions = viewData.GetDimensions("smallCropToSize");
        if (smallDimensions?.Width > 0 && smallDimensions?.Height > 0)
            smallSizeOverride = smallDimensions;

        // Any null along the constraint chain leaves that form factor's size constraint null.
        var largeTargetSizeConstraint = imageConstraints
            ?.Get(FormFactor.Large)
            ?.SizeConstraint;

        var mediumTargetSizeConstraint = imageConstraints
            ?.Get(FormFactor.Medium)
            ?.SizeConstraint;

        var smallTargetSizeConstraint = imageConstraints
            ?.Get(FormFactor.Small)
            ?.SizeConstraint;

        // Explicit widths from view data; null means none was given.
        var largeWidth = viewData.GetInteger("largeWidth");
        var mediumWidth = viewData.GetInteger("mediumWidth");
        var smallWidth = viewData.GetInteger("smallWidth");

        ImageRenderSettings large, medium, small;

        // The large settings are chosen in this order: fixed size override, then
        // crop-to-proportions from view data with a positive ratio, then the image's own crop,
        // then the context's proportions constraint. Medium and small follow the same order.
        if (largeSizeOverride != null)
        {
            large = new ImageRenderSettings(currentContent.Large, largeSizeOverride);

            // An explicit largeWidth wins; otherwise the override's width becomes the resize
            // width, so a 600x400 override with no largeWidth resizes to 600.
            if (largeWidth == null)
                largeWidth = largeSizeOverride.Width;
        }
        else
        {
            var largeCropProportions = viewData.GetProportions("largeCropToProportions");
            if (largeCropProportions != null && largeCropProportions.Ratio > 0)
                large = new ImageRenderSettings(currentContent.Large, largeCropProportions, null);
            else if (currentContent.Large.IsCropped())
                large = new ImageRenderSettings(currentContent.Large);
            else
            {
                var largeTargetProportionsConstraint = imageConstraints
                    ?.Get(FormFactor.Large)
                    ?.ProportionsConstraint;

                large = new ImageRenderSettings(
                    currentContent.Large,
                    largeTargetProportionsConstraint,
                    null);
            }
        }

        if (mediumSizeOverride != null)
        {
            medium = new ImageRenderSettings(currentContent.Medium, mediumSizeOverride);

            if (mediumWidth == null)
                mediumWidth = mediumSizeOverride.Width;
        }
        else
        {
            var mediumCropProportions = viewData.GetProportions("mediumCropToProportions");
            if (mediumCropProportions != null && mediumCropProportions.Ratio > 0)
                medium = new ImageRenderSettings(currentContent.Medium, mediumCropProportions, null);
            else if (currentContent.Medium.IsCropped())
                medium = new ImageRenderSettings(currentContent.Medium);
            else
            {
                var mediumTargetProportionsConstraint = imageConstraints
                    ?.Get(FormFactor.Medium)
                    ?.ProportionsConstraint;

                medium = new ImageRenderSettings(
                    currentContent.Medium,
                    mediumTargetProportionsConstraint,
                    null);
            }
        }

        if (smallSizeOverride != null)
        {
            small = new ImageRenderSettings(currentContent.Small, smallSizeOverride);

            if (smallWidth == null)
                smallWidth = smallSizeOverride.Width;
        }
        else
        {
            var smallCropProportions = viewData.GetProportions("smallCropToProportions");
            if (smallCropProportions != null && smallCropProportions.Ratio > 0)
                small = new ImageRenderSettings(currentContent.Small, smallCropProportions, null);
            else if (currentContent.Small.IsCropped())
                small = new ImageRenderSettings(currentContent.Small);
            else
            {
                var smallTargetProportionsConstraint = imageConstraints
                    ?.Get(FormFactor.Small)
                    ?.ProportionsConstraint;

                small = new ImageRenderSettings(
                    currentContent.Small,
                    smallTargetProportionsConstraint,
                    null);
            }
        }

        var quality = viewData.GetInteger("quality");
        var largeQuality = viewData.GetInteger("largeQuality");
        var mediumQuality = viewData.GetInteger("mediumQuality");
        var smallQuality = viewData.GetInteger("smallQuality");

        // The shared quality applies only for 1 to 100 and is set first, so per-factor values,
        // which also accept 0, replace it. With quality 80 and smallQuality 50, large and medium
        // get 80 and small gets 50.
        if (quality is > 0 and <= 100)
        {
            large.Quality = quality.Value;
            medium.Quality = quality.Value;
            small.Quality = quality.Value;
        }

        if (largeQuality is >= 0 and <= 100)
            large.Quality = largeQuality.Value;

        if (mediumQuality is >= 0 and <= 100)
            medium.Quality = mediumQuality.Value;

        if (smallQuality is >= 0 and <= 100)
            small.Quality = smallQuality.Value;

        // Resizing happens before the size resolver runs, so the resolver works from the requested
        // width.
        if (largeWidth != null)
            large.ResizeToWidth(largeWidth.Value);

        if (mediumWidth != null)
            medium.ResizeToWidth(mediumWidth.Value);

        if (smallWidth != null)
            small.ResizeToWidth(smallWidth.Value);

        var maxWidth = viewData.GetInteger("maxWidth");

        // maxWidth takes precedence over maximumWidth; ignoreSizeConstraints is read as a nullable
        // bool, so a value of any other type becomes null.
        var sizeResolver = new DefaultSizeResolver(
            maxWidth ?? viewData.GetInteger("maximumWidth"),
            viewData["ignoreSizeConstraints"] as bool?,
            null
        );

        var largeBreakpoint = viewData.GetInteger("largeBreakpoint");
        var mediumBreakpoint = viewData.GetInteger("mediumBreakpoint");

        // Large falls back to the configured large width, while medium and small fall back to one
        // pixel below the next larger breakpoint, so largeBreakpoint 1024 gives 1023. A missing
        // breakpoint makes the subtraction null, so ?? then uses the configured width.
        var largeTargetWidth = sizeResolver.GetTargetWidth(large, largeTargetSizeConstraint,
            _addonSettings.LargeWidth);
        var mediumTargetWidth =
            sizeResolver.GetTargetWidth(medium, mediumTargetSizeConstraint,
                largeBreakpoint - 1 ?? _addonSettings.MediumWidth);
        var smallTargetWidth =
            sizeResolver.GetTargetWidth(small, smallTargetSizeConstraint, mediumBreakpoint - 1 ?? _addonSettings.SmallWidth);

        // Resizing is done only when the resolved width differs from the current one.
        if (largeTargetWidth != large.Dimensions.Width)
            large.ResizeToWidth(largeTargetWidth);

        if (mediumTargetWidth != medium.Dimensions.Width)
            medium.ResizeToWidth(mediumTargetWidth);

        if (smallTargetWidth != small.Dimensions.Width)
            small.ResizeToWidth(smallTargetWidth);

        var largeSrc = _urlBuilder.GetImageUrl(large);
        var mediumSrc = _urlBuilder.GetImageUrl(medium);
        var smallSrc = _urlBuilder.GetImageUrl(small);

        var sb = new StringBuilder();
        sb.AppendLine("<picture");
        // The class value and every URL are HTML-encoded before going into attributes.
        if (viewData["pictureCssClass"] is string pictureCssClass && !string.IsNullOrWhiteSpace(pictureCssClass))
            sb.Append($" class=\"{WebUtility.HtmlEncode(pictureCssClass)}\"");
        sb.AppendLine(">");

        // tagAdded records whether any source or img was written; if it stays false, the picture
        // wrapper is dropped as well.
        var tagAdded = false;
        if (string.IsNullOrWhiteSpace(largeSrc) == false)
        {
            sb.AppendLine($"   <source srcset=\"{WebUtility.HtmlEncode(largeSrc)}\" media=\"(min-width: {largeBreakpoint ?? _addonSettings.LargeBreakpoint}px)\" />");
            tagAdded = true;
        }

        if (string.IsNullOrWhiteSpace(mediumSrc) == false)
        {
            // The medium media query ends one pixel below the large breakpoint, so breakpoints 768
            // and 1024 give medium 768–1023px and large 1024px and up.
            sb.AppendLine(
                $"   <source srcset=\"{WebUtility.HtmlEncode(mediumSrc)}\" media=\"(min-width: {mediumBreakpoint ?? _addonSettings.MediumBreakpoint}px) and (max-width: {(largeBreakpoint ?? _addonSettings.LargeBreakpoint) - 1}px)\" />");
            tagAdded = true;
        }

        // The img is written whenever a source exists, even if the small URL is blank, so a
        // picture with sources always ends in an img.
        if (tagAdded || string.IsNullOrWhiteSpace(smallSrc) == false)
        {
            // The first non-null URL is used, in small, medium, large order.
            var src = smallSrc ?? mediumSrc ?? largeSrc;
            sb.Append($"   <img src=\"{WebUtility.HtmlEncode(src)}\"");

            if (viewData["cssClass"] is string cssClass && string.IsNullOrWhiteSpace(cssClass) == false)
                sb.Append($" class=\"{WebUtility.HtmlEncode(cssClass)}\"");

            // Alt text comes from view data, else from the first non-null alternate text from
            // large to small, else it is empty, so alt is always written.
            var altText =
                viewData["altText"] as string ??
                currentContent.Large.AlternateText ??
                currentContent.Medium.AlternateText ??
                currentContent.Small.AlternateText ??
                "";

            sb.Append($" alt=\"{WebUtility.HtmlEncode(altText)}\"");

            if (viewData["lazyLoad"] as bool? == true)
                sb.Append(" loading=\"lazy\"");

            sb.Append(" />");

            tagAdded = true;
        }

        sb.AppendLine("</picture>");

        // All the work is synchronous; Task.FromResult only wraps the result for the async
        // signature.
        return await Task.FromResult(new HtmlContentViewComponentResult(
            new HtmlString(tagAdded ? sb.ToString() : "")));
    }
}
