using AdaptiveImages.Configuration;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using AdaptiveImages.Providers;
using AdaptiveImages.Rendering;
using EPiServer.Shell.Services.Rest;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// REST web service for viewing adaptive image URLs.
    /// This uses the GET method.
    /// The response <code>.url</code> property contains a URL relative to the service root without protocol, e.g. "//domain.com/...".
    /// </summary>
    [RestStore("imageurl")]
    public class ImageUrlStore : RestControllerBase
    {
        /// <summary>
        /// Gets a URL for an adaptive image.
        /// </summary>
        /// <param name="provider">The provider to use.</param>
        /// <param name="imageId">The remote image provider service ID for the image ID.</param>
        /// <param name="filename">The image file name.</param>
        /// <param name="width">The viewed width (optional).</param>
        /// <param name="local">Whether to prefer providing a URL that proxies the remote server (default), or doesn't.</param>
        /// <param name="quality">Adjustable image quality.</param>
        /// <exception cref="ArgumentNullException">If the provider was empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If the optional width was zero.</exception>
        /// <exception cref="ArgumentException">If the provider is not registered.</exception>
        /// <returns>See the class docs.</returns>
        [HttpGet]
        public async Task<ActionResult> Get(string provider, string imageId, string filename = null, int? width = null, bool local = false, int? quality = null)
        {
            // A disabled add-on answers 404 before any argument is checked.
            if (!AddonSettings.Enabled)
                return NotFound();
            if (string.IsNullOrWhiteSpace(provider))
                throw new ArgumentNullException(nameof(provider), "No image provider specified");
            // Only an explicit zero is rejected; a missing width keeps the original size, and
            // negative values are not checked here.
            if (width != null && width == 0)
                throw new ArgumentOutOfRangeException(nameof(width), "Image width may not be zero");

            string url;
            if (local)
            {
                // The stamp hashes provider, image ID and width, with 0 standing for no width, so
                // the proxy can reject URLs whose parameters were altered; the width in the query
                // must match the hashed width.
                url = $"/AdaptiveImages/{provider}/{imageId}/?{(width.HasValue ? $"width={width}&" : "")}stamp={CryptoUtil.GenerateImageRequestHash(provider, imageId, width.GetValueOrDefault())}";
            }
            else
            {
                // Pass through the service with remote image URL:s to get licensing information and logging

                // Find the asset's registered provider
                var imageProvider = ImageProviderFactory.Instance.Resolve(provider);
                // Only the remote branch resolves the provider; local URLs are built for any
                // provider name without a check.
                if (imageProvider == null)
                    throw new ArgumentException("Unknown image provider '" + provider + "'");
                // Get the asset's data (required for construction)
                var asset = await imageProvider.GetAsync(imageId);
                // Get the remote service's image URL with query parameters

                var renderSettings = new ImageRenderSettings(new SingleImage
                {
                    Id = asset.Id,
                    Provider = asset.Provider,
                    Width = asset.Width,
                    Height = asset.Height,
                    Filename = filename
                });
                // Width is applied before quality is set, and a null width leaves the asset's own
                // size.
                if (width != null)
                    renderSettings.ResizeToWidth(width.Value);

                renderSettings.Quality = quality;
                url = renderSettings.GetUrl();
            }

            return Rest(new { url });
        }
    }
}
