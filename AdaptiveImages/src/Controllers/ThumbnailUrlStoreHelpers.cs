/*
 * Builds a URL for a fixed-width thumbnail of a provider's image, optionally cropped or cut to
 * proportions. GetThumbnailUrl fetches the asset to get its real dimensions and normalizes the
 * crop values. It gives proportions priority over the crop, then hands the render settings to an
 * IAdaptiveImageUrlBuilder.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Models;
using AdaptiveImages.Providers;
using AdaptiveImages.Rendering;
using EPiServer.ServiceLocation;
using System.Threading.Tasks;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// Helper methods for building adaptive image thumbnail URLs.
    /// </summary>
    internal class ThumbnailUrlStoreHelpers
    {
        /// <summary>
        /// Target width passed to ResizeToWidth for every thumbnail; it is a mutable static, so a
        /// change affects all later calls.
        /// </summary>
        internal static int ThumbnailSize = 150;

        internal static async Task<string> GetThumbnailUrl(
        IImageProvider imageProvider,
            string imageId,
            string filename,
            int? top = null,
            int? left = null,
            int? bottom = null,
            int? right = null,
            int? proportionsX = null,
            int? proportionsY = null,
            IAdaptiveImageUrlBuilder urlBuilder = null)
        {
            var asset = await imageProvider.GetAsync(imageId);
            // A caller may pass its own builder; otherwise one is taken from the service locator.
            if (urlBuilder == null)
                urlBuilder = ServiceLocator.Current.GetInstance<IAdaptiveImageUrlBuilder>();
            // Proportions apply only when both X and Y are given; one value alone is ignored and
            // the crop is used instead.
            var proportions = proportionsX.HasValue && proportionsY.HasValue
                ? new Proportions(proportionsX.Value, proportionsY.Value)
                : null;

            // A bottom or right of 0 or less, or null, becomes null, while top and left pass
            // through unchanged.
            var crop = new CropSettings
            {
                Top = top,
                Left = left,
                Bottom = bottom > 0
                    ? bottom
                    : null,
                Right = right > 0
                    ? right
                    : null
            };
            // Only include the crop settings if they would affect the image (there is no point in cropping it nothing)
            if (!crop.WouldAffectImage(asset))
                crop = null;

            // Use the constructor here to not affect the asset from garbage settings
            var renderSettings = new ImageRenderSettings(new SingleImage
            {
                Id = imageId,
                Provider = imageProvider.Name,
                Filename = filename,
                Width = asset.Width,
                Height = asset.Height
            }, proportions, proportions == null ? crop : null)
            .ResizeToWidth(ThumbnailSize);
            renderSettings.Thumbnail = true;

            return urlBuilder.GetImageUrl(renderSettings);
        }
    }
}
