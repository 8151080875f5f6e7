/*
 * Picks the pixel width for an image drawn outside a picture element as the smallest of several
 * caps. The caps are a configured maximum width, the render or original width, an optional
 * form-factor maximum and, when size constraints are honoured, a width taken from the constraint.
 * Constructor arguments override the values read from the IAddonSettings resolved through the
 * service locator. GetTargetWidth handles the no-constraint case itself and otherwise builds a
 * render width that CalculateTargetWidth caps.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using EPiServer.ServiceLocation;
using System;

namespace AdaptiveImages.Rendering
{
    /// <summary>
    /// Determine image widths outside of picture elements.
    /// </summary>
    internal class DefaultSizeResolver
    {
        private readonly int _maxWidth;
        private readonly bool _ignoreSizeConstraints;
        private readonly IAddonSettings _addonSettings;

        public DefaultSizeResolver(int? maxWidth = null, bool? ignoreSizeConstraints = null, IAddonSettings? addonSettings = null)
        {
            _addonSettings = addonSettings ?? ServiceLocator.Current.GetInstance<IAddonSettings>();

            _maxWidth = maxWidth ?? _addonSettings.MaxWidth;
            // Size constraints are ignored by default exactly when
            // RenderAccordingToSizeConstraintByDefault is false.
            _ignoreSizeConstraints = ignoreSizeConstraints ?? !_addonSettings.RenderAccordingToSizeConstraintByDefault;
        }

        /// <summary>
        /// Determine the target image width by taking the size constraint and the original image width into account.
        /// </summary>
        internal int GetTargetWidth(ImageRenderSettings imageRenderSettings, ISizeConstraint sizeConstraint, int? formFactorMaxSize)
        {
            // A null constraint, or one whose minimum width and height are both zero, counts as no
            // constraint, so only the maximum width, the render width and perhaps the form-factor
            // cap apply.
            if (sizeConstraint is null || sizeConstraint is { MinimumWidth: 0, MinimumHeight: 0 })
            {
                // The form-factor cap is applied only to images that are not resized and only when
                // a value is given.
                if (imageRenderSettings.Resized || !formFactorMaxSize.HasValue)
                {
                    return Math.Min(_maxWidth, imageRenderSettings.Dimensions.Width);
                }
                else
                {
                    return new[] { _maxWidth, imageRenderSettings.Dimensions.Width, (int)formFactorMaxSize }.Min();
                }
            }

            int originalWidth = imageRenderSettings.Image.Width;

            // A resized image, or one whose size constraints are ignored, keeps its render width.
            // Otherwise the minimum width is used, or, when that is zero, the minimum height times
            // the ratio rounded away from zero: 300 × 1.5 gives 450.
            var renderWidth = imageRenderSettings.Resized
                ? imageRenderSettings.Dimensions.Width
                : (_ignoreSizeConstraints
                    ? imageRenderSettings.Dimensions.Width
                    : (sizeConstraint.MinimumWidth > 0
                        ? sizeConstraint.MinimumWidth
                        : (int)Math.Round(sizeConstraint.MinimumHeight * imageRenderSettings.Dimensions.Proportions.Ratio, MidpointRounding.AwayFromZero)));

            // Resized images lose the form-factor cap here too, so for them only the render,
            // original and maximum widths compete.
            return CalculateTargetWidth(renderWidth: renderWidth, originalWidth: originalWidth, imageRenderSettings.Resized ? null : formFactorMaxSize);
        }

        private int CalculateTargetWidth(int renderWidth, int originalWidth, int? formFactorMaxSize)
        {
            if (formFactorMaxSize.HasValue)
            {
                // We include the size constraint size because there may be a content type dependency to render 
                // a specific image from a picture group.
                return new[] { renderWidth, originalWidth, _maxWidth, (int)formFactorMaxSize }.Min();
            }
            else
            {
                // With render 450, original 1200 and maximum 800, the result is 450.
                return new[] { renderWidth, originalWidth, _maxWidth }.Min();
            }
        }
    }
}
