using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer.ServiceLocation;
using EPiServer.Web.Mvc.Html;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;

namespace AdaptiveImages.Rendering
{
    public static class AdaptiveImageHtmlHelper
    {
        /// <summary>
        /// Renders an adaptive, responsive image with automatical media queries based on the visitors device, using &lt;picture&gt; syntax
        /// </summary>
        /// <typeparam name="TContent">Type of current content</typeparam>
        /// <typeparam name="TProperty">Type of semi-adaptive image</typeparam>
        /// <param name="html">HtmlHelper</param>
        /// <param name="expression">Expression to render</param>
        /// <param name="largeBreakpoint">Breakpoint for when to use large image</param>
        /// <param name="mediumBreakpoint">Breakpoint for when to use medium image</param>
        /// <param name="largeWidth">Width written to markup for large image, when set other constraint parameters are ignored</param>
        /// <param name="mediumWidth">Width written to markup for medium image, when set other constraint parameters are ignored</param>
        /// <param name="smallWidth">Width written to markup for small image, when set other constraint parameters are ignored</param>
        /// <param name="maximumWidth">Maximum allowed width, defaults to max width of current image</param>
        /// <param name="ignoreConstraints">Set selected constraints to only use passed parameters</param>
        /// <param name="altText">Alternate text to use on all images, defaults to alternate text of current image</param>
        /// <param name="cssClass">Css class to append to image markup</param>
        /// <param name="lazyLoad">Lazy load this image, using the loading="lazy" attribute.</param>
        /// <returns>&lt;picture&gt; element rendering content</returns>
        public static HtmlString RenderAdaptiveImage<TContent, TProperty>(this IHtmlHelper<TContent> html, Expression<Func<TContent, TProperty>> expression, int? largeBreakpoint = null, int? mediumBreakpoint = null, int? largeWidth = null, int? mediumWidth = null, int? smallWidth = null, int? maximumWidth = null, bool ignoreConstraints = false, string altText = null, string cssClass = null, bool lazyLoad = false, int? largeQuality = null, int? mediumQuality = null, int? smallQuality = null)
            where TProperty : AdaptiveImage
        {
            IAddonSettings addonSettings = ServiceLocator.Current.GetInstance<IAddonSettings>();

            // Members run from the innermost property outward, so members[0] is the image property
            // and members[1] its parent.
            MemberInfo[] members = expression.GetMembers().ToArray();

            object model = null;
            if (members.Length > 1)
            {
                // model is always null here, so the parent value is read from the view model when
                // it has that property.
                if (members[1] is PropertyInfo parentProperty && (model?.GetType()?.GetProperty(parentProperty.Name) != null || html.ViewData.Model?.GetType()?.GetProperty(parentProperty.Name) != null))
                {
                    model = parentProperty.GetValue(model ?? html.ViewData.Model);
                }

                if (model == null)
                {
                    // Drops the last member from the expression, leaving the parent object, and
                    // lets MVC evaluate it when reflection cannot.
                    var newExpression = Expression.Lambda<Func<TContent, object>>(((MemberExpression)expression.Body).Expression, expression.Parameters[0]);

                    model = ServiceLocator.Current.GetInstance<ModelExpressionProvider>().CreateModelExpression(html.ViewData, newExpression).Model;
                }
            }
            else
            {
                model = html.ViewData.Model;
            }

            PropertyInfo property = members[0] as PropertyInfo;
            if (property == null)
                throw new Exception("Expression does not map to a property");

            // Guards against an expression whose parent could not be resolved or does not own the
            // property.
            if (model?.GetType()?.GetProperty(property.Name) == null)
                throw new NotSupportedException("Invalid expression, unable to resolve adaptive image or its parent");

            object content = property.GetValue(model);

            StringBuilder sb = new StringBuilder();
            // The three form factors match property names on the adaptive image, and run Large,
            // Medium, Small in that order to build sources before the fallback img.
            foreach (FormFactor formFactor in new[] { FormFactor.Large, FormFactor.Medium, FormFactor.Small })
            {

                SingleImage image = (SingleImage)content.GetType().GetProperty(formFactor.ToString()).GetValue(content);
                if (image.IsSet())
                {
                    // Width limits are set below per form factor, so no maximum is passed here.
                    var settings = new ImageRenderSettings(image, null, null, 0, 0)
                    {
                        LazyLoad = lazyLoad
                    }; //max width is irrelevant since we are constrained to width

                    Validation.SizeAttribute size = null;
                    if (!ignoreConstraints)
                    {
                        CropSettings cropSettings = image.GetCropSettings();
                        size = model.GetValidationAttributes<Validation.SizeAttribute>(property.Name, formFactor).FirstOrDefault();
                        Validation.ProportionsAttribute proportions = Validation.ProportionsAttribute.ResolveDefault(model.GetValidationAttributes<Validation.ProportionsAttribute>(property.Name, formFactor));

                        // Stored crops are used only when they would change the image; otherwise
                        // the default proportion chooses the crop.
                        if (cropSettings.HasValue && cropSettings.WouldAffectImage(image))
                        {
                            if (proportions != null)
                            {
                                // CropSettings are hinted and snapped to desired proportions
                                cropSettings.TweakTo(proportions);
                            }

                            settings.Crop(cropSettings);
                        }
                        else if (proportions != null)
                        {
                            // We are going to be better without any crop settings and are free to chose our own
                            settings.Crop(proportions);
                        }
                    }

                    DefaultSizeResolver sizeResolver = new DefaultSizeResolver(maximumWidth: maximumWidth, ignoreConstraints: ignoreConstraints);
                    int nextWidth = 0;
                    int? nextQuality = null;
                    switch (formFactor)
                    {
                        case FormFactor.Large:
                            if (largeWidth.HasValue)
                                settings.ResizeToWidth(largeWidth.Value);

                            nextWidth = sizeResolver.GetTargetWidth(settings, size, addonSettings.LargeWidth);
                            // Quality outside 0 to 100 is ignored and the URL builder's default
                            // applies.
                            if (largeQuality.HasValue && largeQuality >= 0 && largeQuality <= 100)
                                nextQuality = largeQuality.Value;
                            break;

                        case FormFactor.Medium:
                            if (mediumWidth.HasValue)
                                settings.ResizeToWidth(mediumWidth.Value);

                            // The medium image never needs to be wider than the pixel just below
                            // the large breakpoint. With a large breakpoint of 1024 its width is
                            // capped at 1023.
                            nextWidth = sizeResolver.GetTargetWidth(settings, size, largeBreakpoint.HasValue ? largeBreakpoint.Value - 1 : addonSettings.MediumWidth);
                            if (mediumQuality.HasValue && mediumQuality >= 0 && mediumQuality <= 100)
                                nextQuality = mediumQuality.Value;

                            break;
                        case FormFactor.Small:
                            if (smallWidth.HasValue)
                                settings.ResizeToWidth(smallWidth.Value);

                            nextWidth = sizeResolver.GetTargetWidth(settings, size, mediumBreakpoint.HasValue ? mediumBreakpoint.Value - 1 : addonSettings.SmallWidth);
                            if (smallQuality.HasValue && smallQuality >= 0 && smallQuality <= 100)
                                nextQuality = smallQuality.Value;
                            break;
                    }
                    settings.Quality = nextQuality;
                    // A zero width means no target was resolved, so the current dimensions are
                    // kept.
                    if (nextWidth > 0 && nextWidth != settings.Dimensions.Width)
                        settings.ResizeToWidth(nextWidth);

                    if (altText != null)
                        settings.AlternateText = altText;


                    switch (formFactor)
                    {
                        case FormFactor.Large:
                            // Turns the rendered img into a picture source. With a breakpoint of
                            // 1024 it gains media="(min-width: 1024px)".
                            sb.AppendLine(RenderSingleImage(html, settings).ToString().Replace("src=", "srcset=").Replace("<img ", "<source ").Replace("></img>", " />").Replace("/>", string.Format("media=\"(min-width: {0}px)\" />", largeBreakpoint ?? addonSettings.LargeBreakpoint)));
                            break;

                        case FormFactor.Medium:
                            // The medium range ends one pixel below the large breakpoint, so the
                            // two queries never overlap: with breakpoints 768 and 1024 the range
                            // is 768 to 1023px.
                            sb.AppendLine(RenderSingleImage(html, settings).ToString().Replace("src=", "srcset=").Replace("<img ", "<source ").Replace("></img>", " />").Replace("/>", string.Format("media=\"(min-width: {0}px) and (max-width: {1}px)\" />", mediumBreakpoint ?? addonSettings.MediumBreakpoint, (largeBreakpoint ?? addonSettings.LargeBreakpoint) - 1)));
                            break;

                        case FormFactor.Small:
                        default:
                            // The small image stays a plain img, which picture markup needs as its
                            // fallback and last child.
                            sb.AppendLine(RenderSingleImage(html, settings).ToString());
                            break;
                    }
                }
            }

            string imageMarkup = sb.ToString();
            // Returns empty markup instead of an empty picture element when no form factor has an
            // image.
            if (string.IsNullOrWhiteSpace(imageMarkup))
                return new HtmlString(null);

            string classAdd = cssClass != null ? ("class=\"" + cssClass + "\" ") : "";

            // Edit attributes on the picture let the CMS's on-page editing find the whole adaptive
            // image property.
            return new HtmlString(string.Format("<picture {0}{1}>{2}</picture>", classAdd, html.EditAttributes(property.Name), imageMarkup));
        }

        /// <summary>
        /// Renders a single image, optimized for the current visitor
        /// </summary>
        /// <typeparam name="TContent">Type of current content</typeparam>
        /// <typeparam name="TProperty">Type of pixel constrained image</typeparam>
        /// <param name="html">HtmlHelper</param>
        /// <param name="expression">Lambda expression pointing to pixel constrained image to render</param>
        /// <param name="width">Width written to markup, when set other constraint parameters are ignored</param>
        /// <param name="maximumWidth">Maximum allowed width, defaults to max width of current image</param>
        /// <param name="ignoreConstraints">Set selected constraints to only use passed parameters</param>
        /// <param name="altText">Alternate text, default to alternate text of current image</param>
        /// <param name="cssClass">Css class to append to image tag</param>
        /// <param name="lazyLoad">Lazy load this image, using the loading="lazy" attribute.</param>
        /// <returns>Rendered content</returns>
        public static HtmlString RenderSingleImage<TContent, TProperty>(this IHtmlHelper<TContent> html, Expression<Func<TContent, TProperty>> expression, int? width = null, int? maximumWidth = null, bool ignoreConstraints = false, string altText = null, string cssClass = null, bool lazyLoad = false, int? quality = null)
            where TProperty : SingleImage
        {
            IAddonSettings settings = ServiceLocator.Current.GetInstance<IAddonSettings>();
            MemberInfo[] members = expression.GetMembers().ToArray();

            object model = null;
            AdaptiveImage parentAdaptiveImage = null;
            if (members.Length > 1)
            {
                if (members[1] is PropertyInfo parentProperty)
                {
                    // Unlike the adaptive overload, this dereferences the view model without a
                    // null check.
                    if (model?.GetType()?.GetProperty(parentProperty.Name) != null || html.ViewData.Model.GetType().GetProperty(parentProperty.Name) != null)
                    {
                        model = parentProperty.GetValue(model ?? html.ViewData.Model);
                    }
                    else
                    {
                        if (model is AdaptiveImage && members.Length > 2 && members[2] is PropertyInfo parentAdaptivePropterty)
                        {
                            model = parentAdaptivePropterty.GetValue(model ?? html.ViewData.Model);
                        }
                        else if (members.Length > 2)
                        {
                            if (members[2] is PropertyInfo parentPropertyWithAdaptiveAsChild && (model?.GetType()?.GetProperty(parentPropertyWithAdaptiveAsChild.Name) != null || html.ViewData.Model?.GetType()?.GetProperty(parentPropertyWithAdaptiveAsChild.Name) != null))
                            {
                                model = parentPropertyWithAdaptiveAsChild.GetValue(model ?? html.ViewData.Model);
                            }
                        }
                    }
                }

            }
            else
            {
                model = html.ViewData.Model;
            }

            // A resolved AdaptiveImage or no model at all falls back to MVC evaluation; a single
            // image inside an adaptive image is not supported here.
            if (model == null || model is AdaptiveImage)
            {
                var newExpression = Expression.Lambda<Func<TContent, object>>(((MemberExpression)expression.Body).Expression, expression.Parameters[0]);

                object adaptiveImage = ServiceLocator.Current.GetInstance<ModelExpressionProvider>().CreateModelExpression(html.ViewData, newExpression).Model;
                if (adaptiveImage is AdaptiveImage)
                    throw new NotSupportedException();

                model = adaptiveImage;
            }


            PropertyInfo property = members[0] as PropertyInfo;
            if (property == null)
                throw new Exception("Expression does not map to a property");


            // parentAdaptiveImage is never assigned, so the image is always read from model.
            SingleImage image = parentAdaptiveImage != null ? (SingleImage)property.GetValue(parentAdaptiveImage) : (SingleImage)property.GetValue(model);

            // Unset images render nothing, unlike an unresolvable URL, which gives a null
            // HtmlString.
            if (!image.IsSet())
                return new HtmlString("");

            var imageSettings = new ImageRenderSettings(image, null, null, 0, 0); //max width is irrelevant since we are constrained to width

            Validation.SizeAttribute size = null;

            if (!ignoreConstraints)
            {
                CropSettings cropSettings = image.GetCropSettings();

                Validation.ProportionsAttribute proportions;
                if (parentAdaptiveImage != null)
                {
                    FormFactor formFactor = (FormFactor)Enum.Parse(typeof(FormFactor), property.Name);
                    proportions = Validation.ProportionsAttribute.ResolveDefault(model.GetValidationAttributes<Validation.ProportionsAttribute>(members[1].Name, formFactor));
                    size = model.GetValidationAttributes<Validation.SizeAttribute>(members[1].Name, formFactor).FirstOrDefault();
                }
                else
                {
                    proportions = Validation.ProportionsAttribute.ResolveDefault(model.GetValidationAttributes<Validation.ProportionsAttribute>(property.Name));
                    size = model.GetValidationAttributes<Validation.SizeAttribute>(property.Name).FirstOrDefault();
                }


                if (cropSettings.HasValue && cropSettings.WouldAffectImage(image))
                {
                    if (proportions != null)
                    {
                        // CropSettings are hinted and snapped to desired proportions
                        cropSettings.TweakTo(proportions);
                    }

                    imageSettings.Crop(cropSettings);
                }
                else if (proportions != null)
                {
                    // We are going to be better without any crop settings and are free to chose our own
                    imageSettings.Crop(proportions);
                }
            }

            // An explicit width wins over every size rule and configured default.
            if (width.HasValue)
            {
                imageSettings.ResizeToWidth(width.Value);
            }
            else
            {
                int? defaultWidth = settings.LargeWidth;
                // Form factor names are matched case-insensitively; anything not Medium or Small
                // keeps the large default width.
                if (parentAdaptiveImage != null && Enum.TryParse(property.Name, true, out FormFactor formFactor))
                {
                    switch (formFactor)
                    {
                        case FormFactor.Medium:
                            defaultWidth = settings.MediumWidth;
                            break;
                        case FormFactor.Small:
                            defaultWidth = settings.SmallWidth;
                            break;
                    }
                }

                int maxWidth = new DefaultSizeResolver(maximumWidth: maximumWidth, ignoreConstraints: ignoreConstraints as bool?).GetTargetWidth(imageSettings, size, defaultWidth);
                // Resizes only when the resolved width differs, leaving the dimensions untouched
                // otherwise.
                if (imageSettings.Dimensions.Width != maxWidth)
                    imageSettings.ResizeToWidth(maxWidth);
            }

            if (quality.HasValue)
            {
                if (quality >= 0 && quality <= 100)
                {
                    imageSettings.Quality = quality.Value;
                }
            }


            if (altText != null)
                imageSettings.AlternateText = altText;

            if (cssClass != null)
                imageSettings.CssClass = cssClass;

            imageSettings.LazyLoad = lazyLoad;

            return RenderSingleImage(html, imageSettings);
        }

        /// <summary>
        /// Shared by both helpers; adaptive rendering rewrites its output by string replacement, so
        /// the tag layout here must stay as an img with a src attribute.
        /// </summary>
        public static HtmlString RenderSingleImage(this IHtmlHelper html, ImageRenderSettings settings)
        {
            string url = ServiceLocator.Current.GetInstance<IAdaptiveImageUrlBuilder>().GetImageUrl(settings);
            if (string.IsNullOrWhiteSpace(url))
                return new HtmlString(null);

            var tagBuilder = new TagBuilder("img");

            if (!string.IsNullOrWhiteSpace(settings.Title))
                tagBuilder.MergeAttribute("title", settings.Title);

            // alt is always written, empty when unset, so the img is never missing the attribute.
            tagBuilder.MergeAttribute("alt", settings.AlternateText ?? "");
            tagBuilder.MergeAttribute("src", url);

            if (!string.IsNullOrWhiteSpace(settings.CssClass))
                tagBuilder.AddCssClass(settings.CssClass);

            if (settings.LazyLoad)
                tagBuilder.MergeAttribute("loading", "lazy");

            using var sw = new StringWriter();
            tagBuilder.WriteTo(sw, HtmlEncoder.Default);
            return new HtmlString(sw.ToString());
        }

        internal static ImageConstraints GetImageConstraints<TContent, TProperty>(this IHtmlHelper<TContent> html, Expression<Func<TContent, TProperty>> expression)
        {
            // Reads constraints from the outermost-accessed property, the same members[0] used for
            // rendering.
            return (expression.GetMembers().ToArray()[0] as PropertyInfo).GetImageConstraints();
        }
    }
}
