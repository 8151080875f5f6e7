using System;
using AdaptiveImages.Models;
using AdaptiveImages.Providers;

namespace AdaptiveImages.Core
{
    /// <summary>
    /// A crop in source image pixels. Right and Bottom are edge coordinates measured from the left
    /// and top, not margins; an unset edge counts as 0.
    /// </summary>
    public class CropSettings
    {
        public int? Left { get; set; }

        public int? Top { get; set; }

        public int? Right { get; set; }

        public int? Bottom { get; set; }

        public int Width => (Right ?? 0) - (Left ?? 0);

        public int Height => (Bottom ?? 0) - (Top ?? 0);

        /// <summary>
        /// True when any edge is set.
        /// </summary>
        public bool HasValue => Left.HasValue || Top.HasValue || Right.HasValue || Bottom.HasValue;

        /// <summary>
        /// True when the crop came from the editor's stored crop rather than being calculated.
        /// </summary>
        public bool ExplicitCoordinates { get; set; }

        /// <summary>
        /// Shrinks the crop around its centre until it has the given proportions; a ratio of 0
        /// (free form) leaves it unchanged.
        /// </summary>
        public void TweakTo(IProportions proportions)
        {
            if (proportions == null || proportions.Ratio <= 0 || Width <= 0 || Height <= 0)
                return;

            var currentRatio = (double)Width / Height;
            if (currentRatio > proportions.Ratio)
            {
                var width = (int)Math.Round(Height * proportions.Ratio, MidpointRounding.AwayFromZero);
                Left = (Left ?? 0) + (Width - width) / 2;
                Right = Left + width;
            }
            else if (currentRatio < proportions.Ratio)
            {
                var height = (int)Math.Round(Width / proportions.Ratio, MidpointRounding.AwayFromZero);
                Top = (Top ?? 0) + (Height - height) / 2;
                Bottom = Top + height;
            }
        }

        public bool WouldAffectImage(SingleImage image) => image != null && WouldAffectImage(image.Width, image.Height);

        public bool WouldAffectImage(IImageProviderAsset asset) => asset != null && WouldAffectImage(asset.Width, asset.Height);

        /// <summary>
        /// True when the crop cuts something off an image of this size. A right or bottom edge of
        /// zero or less keeps the full edge, as in ImageProcessingUtil.
        /// </summary>
        private bool WouldAffectImage(int width, int height)
        {
            return Left > 0 || Top > 0 || (Right > 0 && Right < width) || (Bottom > 0 && Bottom < height);
        }
    }
}
