using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using EPiServer.Logging;
using Microsoft.AspNetCore.Hosting;
using SixLabors.ImageSharp;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AdaptiveImages.Cache
{
    /// <summary>
    /// Stores resized image versions as files under one folder per provider, named from the image
    /// ID plus every resize, crop, quality and thumbnail parameter.
    /// </summary>
    internal class DiskCache : IImageCache
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="addonSettings"></param>
        /// <param name="hostEnvironment"></param>
        public DiskCache(IAddonSettings addonSettings, IWebHostEnvironment hostEnvironment)
        {
            _addonSettings = addonSettings;
            _hostEnvironment = hostEnvironment;
        }

        private readonly IAddonSettings _addonSettings;
        private readonly IWebHostEnvironment _hostEnvironment;
        private static readonly ILogger _logger = LogManager.GetLogger();

        /// <summary>
        /// Puts together a filename based on the image ID and additional operation parameters
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="cropleft"></param>
        /// <param name="croptop"></param>
        /// <param name="cropright"></param>
        /// <param name="cropbottom"></param>
        /// <param name="thumbnail"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        private static string ComposeFilename(
            string imageId,
            int? width = null, int? height = null,
            int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            bool thumbnail = false,
            int? quality = null
            )
        {
            // Null parameters render as empty text, so "abc" at width 300 with nothing else gives
            // "abc_w-300_h-_cl-_ct-_cr-_cb-.cache". Every variant starts with the ID and an
            // underscore, which Delete relies on to match all versions of one image.
            return $"{imageId.Trim()}_w-{width}_h-{height}_cl-{cropleft}_ct-{croptop}_cr-{cropright}_cb-{cropbottom}{(quality.HasValue ? $"_q-{quality.Value}" : "")}{(thumbnail ? "_thumb" : string.Empty)}.cache";
        }

        /// <summary>
        /// Sets up a path corresponding to the provider of the image
        /// </summary>
        /// <param name="providerName"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        internal string ComposePath(string providerName, string filename = "")
        {
            var cacheFolder = _addonSettings.DiskCachePath;

            // Leading "~/" or "/" is stripped so the setting is treated as relative to the content
            // root rather than as a root path.
            if (cacheFolder.StartsWith("~/") || cacheFolder.StartsWith("~\\"))
            {
                cacheFolder = cacheFolder[2..];
            }
            else if (cacheFolder.StartsWith("/") || cacheFolder.StartsWith("\\"))
            {
                cacheFolder = cacheFolder[1..];
            }

            if (cacheFolder.EndsWith("/") || cacheFolder.EndsWith("\\"))
            {
                // A trailing slash is dropped so Path.Combine does not produce a doubled
                // separator.
                cacheFolder = cacheFolder[0..^1]; // remove last character (slash)
            }

            if (!string.IsNullOrWhiteSpace(filename))
            {
                // Slashes in an image ID would otherwise create subfolders or escape the cache
                // folder, so they are flattened to underscores.
                filename = filename.Replace("/", "_").Replace("\\", "_");
            }

            // support fully qualified folders, typically the .App_Data folder
            if (Path.IsPathFullyQualified(cacheFolder))
            {
                // A fully qualified cache folder is used as is, without a provider subfolder.
                return Path.Combine(cacheFolder, filename);
            }

            // this results in a forward slash direction in the path, which is fine
            var path = Path.Combine(_hostEnvironment.ContentRootPath, cacheFolder, providerName.Trim(), filename);
            return path.Replace("\\", "/");
        }

        /// <summary>
        /// Looks up the cache and returns a desired version of the image, as a stream
        /// </summary>
        /// <param name="providerName"></param>
        /// <param name="imageId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="cropleft"></param>
        /// <param name="croptop"></param>
        /// <param name="cropright"></param>
        /// <param name="cropbottom"></param>
        /// <param name="thumbnail"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        public async Task<(Stream image, string mimeType)> Load(
            string providerName,
            string imageId,
            int? width = null, int? height = null,
            int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            bool thumbnail = false,
            int? quality = null
        )
        {
            var filename = ComposeFilename(imageId, width, height, cropleft, croptop, cropright, cropbottom, thumbnail, quality);
            var path = ComposePath(providerName, filename);

            // A missing file is reported as (null, null) rather than an error, so callers treat it
            // as a cache miss.
            if (!System.IO.File.Exists(path))
            {
                return (null, null);
            }

            // FileStream is open until caller has a complete copy in memory; 
            // caller is responsible for closing the stream after it's done, if the stream is not null
            var fs = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Format detection reads from the stream, which is why the position is reset
            // afterwards.
            var imageFormat = await SixLabors.ImageSharp.Image.DetectFormatAsync(fs);

            // rewind the content stream for the next reader
            fs.Position = 0;

            return (fs, imageFormat.DefaultMimeType);
        }

        /// <summary>
        /// Saves a version of an image to the disk cache.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="providerName"></param>
        /// <param name="imageId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="cropleft"></param>
        /// <param name="croptop"></param>
        /// <param name="cropright"></param>
        /// <param name="cropbottom"></param>
        /// <param name="thumbnail"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AdaptiveImagesException"></exception>
        public async Task Save(
            Stream image,
            string providerName,
            string imageId,
            int? width = null, int? height = null,
            int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            bool thumbnail = false,
            int? quality = null)
        {
            // Saving is skipped silently with a warning when the add-on is disabled, before any
            // argument checks run.
            if (!AddonSettings.Enabled)
            {
                _logger.Warning("Adaptive Images not enabled, disk cache skipped");
                return;
            }

            if (string.IsNullOrWhiteSpace(providerName))
            {
                throw new ArgumentException("No image provider specified", nameof(providerName));
            }
            if (string.IsNullOrWhiteSpace(imageId))
            {
                throw new ArgumentException("No image ID specified", nameof(imageId));
            }
            // Rejects both a null stream and an empty one, since a null stream makes the
            // comparison false.
            if (!(image?.Length > 0))
            {
                throw new ArgumentException("No image bytes", nameof(image));
            }

            // the filename is made up from the image ID & additional variant information
            var filename = ComposeFilename(imageId, width, height, cropleft, croptop, cropright, cropbottom, thumbnail, quality);

            _logger.Debug($"Saving image as '{filename}' to disk cache...");

            // Without a filename this yields the provider folder, which must exist before the file
            // can be opened.
            var diskCacheFolder = ComposePath(providerName);
            if (!Directory.Exists(diskCacheFolder))
            {
                try
                {
                    Directory.CreateDirectory(diskCacheFolder);
                }
                catch (Exception x)
                {
                    throw new AdaptiveImagesException("Unable to create cache folder: " + diskCacheFolder + ". Disable disk cache or specify a different cache folder through IAddonSettings.", x);
                }
            }

            // save to disk
            var path = ComposePath(providerName, filename);
            // The stream may already have been read by the caller, so it is rewound to copy the
            // whole image.
            image.Position = 0;
            // Create truncates an existing file, so a shorter image replaces a longer one whole.
            using (var fs = System.IO.File.Create(path))
            {
                await image.CopyToAsync(fs);
            }
        }

        /// <summary>
        /// Deletes all versions of a cached image asset from disk
        /// </summary>
        /// <param name="providerName"></param>
        /// <param name="imageId"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task Delete(string providerName, string imageId)
        {
            try
            {
                _logger.Debug($"Clearing disk cache for image with ID {imageId} from image provider {providerName}...");

                // Both values are required; an empty image ID would otherwise match every file
                // with "_*".
                if (string.IsNullOrWhiteSpace(providerName) || string.IsNullOrWhiteSpace(imageId))
                {
                    throw new ArgumentNullException(nameof(imageId), "Missing image provider name and/or image ID");
                }

                var folder = this.ComposePath(providerName);
                if (!Directory.Exists(folder))
                {
                    _logger.Debug("There is no disk cache folder for provider '" + providerName + "', no cached images to delete");
                    return;
                }

                var count = 0;
                // Matches every variant of this image ID, trimmed and with slashes flattened as in
                // the saved filenames, but also any other ID that begins with this ID followed by
                // an underscore.
                foreach (var file in Directory.EnumerateFiles(folder, imageId.Trim().Replace("/", "_").Replace("\\", "_") + "_*"))
                {
                    if (string.IsNullOrWhiteSpace(file)) continue;
                    _logger.Debug($"Deleting cached image: {file}...");
                    System.IO.File.Delete(file);
                    count++;
                }
                _logger.Debug($"Deleted {count} {(count == 1 ? "file" : "files")} from disk cache");
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to remove image from disk cache", ex);
                // Errors are logged and rethrown so the caller decides how to report them.
                throw;
            }
        }
    }
}
