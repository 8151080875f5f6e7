/*
 * Finds an image's focal point in pixels and from it a crop window of a requested size, centred on
 * that point but shifted to stay inside the image. CalculateFocalArea calls the horizontal and
 * vertical coordinate methods. Each of those calls CalculateFocalPoint, and the two axes are
 * worked out independently in the same way.
 */
using AdaptiveImages.Core;
using System;

namespace AdaptiveImages.Rendering
{
    internal static class FocalPointCalculator
    {
        internal static (int X, int Y) CalculateFocalPoint(ImageRenderSettings renderSettings)
        {
            double x, y;

            // With no stored X, the middle of the explicit crop is used when ExplicitCoordinates
            // is set, treating a missing Left as 0 and a missing Right as the image width.
            // Otherwise the middle of the image is used.
            if (renderSettings.Image.FocalPointX is null)
            {
                x = renderSettings.Cropping.ExplicitCoordinates
                    ? renderSettings.Cropping.Left.GetValueOrDefault() + ((renderSettings.Cropping.Right ?? renderSettings.Image.Width) - renderSettings.Cropping.Left.GetValueOrDefault()) / 2
                    : renderSettings.Image.Width / 2.0;
            }
            else
            {
                // The stored value is scaled by the image width: 0.25 on an 800-pixel image gives
                // 200.
                x = renderSettings.Image.FocalPointX.Value * renderSettings.Image.Width;
            }

            if (renderSettings.Image.FocalPointY is null)
            {
                y = renderSettings.Cropping.ExplicitCoordinates
                    ? renderSettings.Cropping.Top.GetValueOrDefault() + ((renderSettings.Cropping.Bottom ?? renderSettings.Image.Height) - renderSettings.Cropping.Top.GetValueOrDefault()) / 2
                    : renderSettings.Image.Height / 2.0;
            }
            else
            {
                y = renderSettings.Image.FocalPointY.Value * renderSettings.Image.Height;
            }

            // Math.Round without a mode rounds halves to even, so 200.5 becomes 200 and 201.5
            // becomes 202.
            return ((int)Math.Round(x), (int)Math.Round(y));
        }

        /// <summary>
        /// Calculates the coordinates of the focal point of the content item.
        /// </summary>
        internal static (int Left, int Right) CalculateHorizontalFocalPointCoordinates(ImageRenderSettings renderSettings, double targetWidth)
        {
            // The window is returned unclipped, so its right edge can lie beyond the image width.
            if (targetWidth >= renderSettings.Image.Width)
            {
                // No clipping required, returning the simple width here.
                return (0, (int)targetWidth);
            }

            var focalPoint = CalculateFocalPoint(renderSettings);

            var halfWidth = targetWidth / 2.0;

            // The start edge is truncated toward zero, while the far edge is rounded up and serves
            // only to detect overflow.
            var left = (int)Math.Round(focalPoint.X - halfWidth, 0, MidpointRounding.ToZero);
            var right = (int)Math.Ceiling(focalPoint.X + halfWidth);

            // The window is moved, not shrunk. On a 1000-pixel image with target 400 and focal X
            // 900, left 700 and right 1100 become left 600. With focal X 100, left -100 becomes 0.
            if (left < 0)
            {
                left = 0;
            }
            else if (right > renderSettings.Image.Width)
            {
                left += renderSettings.Image.Width - right;
            }

            // The far edge is recomputed from the adjusted start, so (600, 1000) and (0, 400) in
            // the examples above.
            return (left, (int)Math.Ceiling(left + targetWidth));
        }

        /// <summary>
        /// Calculates the coordinates of the focal point of the content item.
        /// </summary>
        internal static (int Top, int Bottom) CalculateVerticalFocalPointCoordinates(ImageRenderSettings renderSettings, double targetHeight)
        {
            // Same as the horizontal case: the window keeps the target height even if it exceeds
            // the image.
            if (targetHeight >= renderSettings.Image.Height)
            {
                // No clipping required, returning the simple height here.
                return (0, (int)targetHeight);
            }

            var focalPoint = CalculateFocalPoint(renderSettings);

            var halfHeight = targetHeight / 2.0;

            // Top is truncated toward zero, and bottom is rounded up only for the overflow check.
            var top = (int)Math.Round(focalPoint.Y - halfHeight, 0, MidpointRounding.ToZero);
            var bottom = (int)Math.Ceiling(focalPoint.Y + halfHeight);

            // A window running past the top is pinned at 0, and one running past the bottom is
            // shifted up by the overflow, keeping its full height.
            if (top < 0)
            {
                top = 0;
            }
            else if (bottom > renderSettings.Image.Height)
            {
                top += renderSettings.Image.Height - bottom;
            }

            return (top, (int)Math.Ceiling(top + targetHeight));
        }

        /// <summary>
        /// Builds a crop of the given target size around the focal point, one axis at a time.
        /// </summary>
        internal static CropSettings CalculateFocalArea(ImageRenderSettings renderSettings, (int Width, int Height) targetSize)
        {
            var horizontal = CalculateHorizontalFocalPointCoordinates(renderSettings, targetSize.Width);
            var vertical = CalculateVerticalFocalPointCoordinates(renderSettings, targetSize.Height);

            return new CropSettings
            {
                Left = horizontal.Left,
                Right = horizontal.Right,
                Top = vertical.Top,
                Bottom = vertical.Bottom
            };
        }

        /// <summary>
        /// Uses the current cropping's width and height as the target size, so an existing crop is
        /// re-centred on the focal point.
        /// </summary>
        internal static CropSettings CalculateFocalArea(ImageRenderSettings renderSettings)
        {
            var horizontal = CalculateHorizontalFocalPointCoordinates(renderSettings, renderSettings.Cropping.Width);
            var vertical = CalculateVerticalFocalPointCoordinates(renderSettings, renderSettings.Cropping.Height);

            return new CropSettings
            {
                Left = horizontal.Left,
                Right = horizontal.Right,
                Top = vertical.Top,
                Bottom = vertical.Bottom
            };
        }
    }
}
