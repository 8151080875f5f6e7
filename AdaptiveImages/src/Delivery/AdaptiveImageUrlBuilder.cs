/*
 * Turns render settings into a delivery URL. The path names the provider, image ID and file name,
 * and the query carries only the options that are set, ending with a stamp that the delivery
 * controller checks.
 */
using System.Collections.Generic;
using AdaptiveImages.Helpers;
using AdaptiveImages.Rendering;

namespace AdaptiveImages.Delivery
{
    /// <summary>
    /// Builds URLs to the add-on's own image delivery, e.g.
    /// /AdaptiveImages/{provider}/{id}/{filename}?width=800&amp;cropleft=10&amp;...&amp;stamp=...
    /// </summary>
    internal class AdaptiveImageUrlBuilder : IAdaptiveImageUrlBuilder
    {
        public string GetImageUrl(ImageRenderSettings settings)
        {
            var image = settings?.Image;
            if (image == null || !image.IsSet())
                return null;

            var query = new List<string>();
            // Only a resized render carries a width. Otherwise the stamp is computed over 0, which
            // is also what the controller uses when the query has no width. Height is never
            // written to the query.
            int? width = settings.Resized ? settings.Dimensions.Width : null;
            if (width.HasValue)
                query.Add($"width={width}");

            if (settings.Cropped)
            {
                // An image with a focal point gets a crop of the same size centred on that point.
                var crop = image.HasFocalPoint() ? FocalPointCalculator.CalculateFocalArea(settings) : settings.Cropping;
                // Unset edges are left out rather than sent as 0.
                if (crop.Left.HasValue)
                    query.Add($"cropleft={crop.Left}");
                if (crop.Top.HasValue)
                    query.Add($"croptop={crop.Top}");
                if (crop.Right.HasValue)
                    query.Add($"cropright={crop.Right}");
                if (crop.Bottom.HasValue)
                    query.Add($"cropbottom={crop.Bottom}");
            }

            if (settings.Quality.HasValue)
                query.Add($"quality={settings.Quality}");
            if (settings.Thumbnail)
                query.Add("thumbnail=true");
            query.Add($"stamp={CryptoUtil.GenerateImageRequestHash(image.Provider, image.Id, width ?? 0)}");

            // Each segment is escaped on its own, so an ID of "a b" becomes a%20b. A null file
            // name gives an empty last segment.
            return $"/AdaptiveImages/{Uri.EscapeDataString(image.Provider)}/{Uri.EscapeDataString(image.Id)}/{Uri.EscapeDataString(image.Filename ?? "")}?{string.Join("&", query)}";
        }
    }
}
