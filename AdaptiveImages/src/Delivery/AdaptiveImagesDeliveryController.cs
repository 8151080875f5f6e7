/*
 * Answers image delivery requests in a fixed order. The add-on switch, the stamp check and the
 * provider lookup can each end a request early, and the disk cache is tried before any download. A
 * queue shared by all controller instances stops concurrent requests for the same provider and
 * image ID from downloading at once. The request that joined the queue downloads, transforms,
 * encodes and caches the image, then releases its entry at the end.
 */
using System.IO;
using System.Threading.Tasks;
using AdaptiveImages.Cache;
using AdaptiveImages.Configuration;
using AdaptiveImages.Helpers;
using AdaptiveImages.Providers;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Mvc;

namespace AdaptiveImages.Delivery
{
    /// <summary>
    /// Serves the URLs of <see cref="IAdaptiveImageUrlBuilder"/> and the image URL store: the
    /// provider's image, cropped, resized and re-encoded, from the disk cache when it holds it.
    /// </summary>
    public class AdaptiveImagesDeliveryController : Controller
    {
        /// <summary>
        /// This field is static and is resolved through the service locator when used, so every
        /// controller instance sees the same queue.
        /// </summary>
        private static readonly Injected<IImageProviderAssetRequestQueue> _requestQueue;
        private readonly IAddonSettings _addonSettings;
        private readonly IImageCache _imageCache;

        public AdaptiveImagesDeliveryController(IAddonSettings addonSettings, IImageCache imageCache)
        {
            _addonSettings = addonSettings;
            _imageCache = imageCache;
        }

        [HttpGet]
        [Route("AdaptiveImages/{provider}/{imageId}/{filename?}")]
        public async Task<ActionResult> Get(string provider, string imageId, string filename = null,
            int? width = null, int? height = null, int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            int? quality = null, bool thumbnail = false, string stamp = null)
        {
            if (!AddonSettings.Enabled)
                return NotFound();

            // The stamp covers provider, image ID and width, so a changed URL is refused.
            if (stamp != CryptoUtil.GenerateImageRequestHash(provider, imageId, width.GetValueOrDefault()))
                return StatusCode(403);

            var imageProvider = ImageProviderFactory.Instance.Resolve(provider);
            if (imageProvider == null)
                return NotFound();

            var cached = await LoadFromCache();
            if (cached != null)
                return cached;

            // Only one request downloads an image at a time; the others wait and then look in the
            // cache again.
            var queued = _requestQueue.Service.AddToQueue(imageId, provider);
            // False means another request already holds this provider and image ID. Once that
            // request finishes, the cache is read again. On a miss, such as with the cache
            // disabled or with a different size requested, this request downloads the image itself
            // without holding a queue entry.
            if (!queued)
            {
                await _requestQueue.Service.WaitUntilComplete(imageId, provider);
                cached = await LoadFromCache();
                if (cached != null)
                    return cached;
            }

            try
            {
                var asset = await imageProvider.DownloadAsync(imageId);
                // A missing asset, or one without bytes, gives a 404, and the finally block still
                // releases the queue entry.
                if (asset?.Bytes == null)
                    return NotFound();

                // Thumbnail is not passed to the transform; it only takes part in the cache key.
                var (image, imageFormat) = await ImageProcessingUtil.TransformImage(asset.Bytes, width, height, cropleft, croptop, cropright, cropbottom, quality);
                var output = new MemoryStream();
                using (image)
                {
                    await ImageProcessingUtil.SaveImageToStreamAsync(image, imageFormat, output, quality);
                }

                if (!_addonSettings.DisableImageCache)
                    await _imageCache.Save(output, provider, imageId, width, height, cropleft, croptop, cropright, cropbottom, thumbnail, quality);

                // Encoding leaves the position at the end of the stream, and this rewind lets File
                // send it from the start.
                output.Position = 0;
                return File(output, imageFormat.DefaultMimeType);
            }
            finally
            {
                if (queued)
                    _requestQueue.Service.RemoveFromQueue(imageId, provider);
            }

            // Reads with the same parameters that Save writes with, so a cached version is found
            // only for an identical request.
            async Task<ActionResult> LoadFromCache()
            {
                if (_addonSettings.DisableImageCache)
                    return null;
                var (stream, mimeType) = await _imageCache.Load(provider, imageId, width, height, cropleft, croptop, cropright, cropbottom, thumbnail, quality);
                return stream == null ? null : File(stream, mimeType);
            }
        }
    }
}
