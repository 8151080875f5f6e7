using AdaptiveImages.Configuration;
using AdaptiveImages.Providers;
using EPiServer.Shell.Services.Rest;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// Body of the PUT request: Metadata holds the edited fields and OptionIds the options the
    /// editor selected.
    /// </summary>
    public class ImageMetaDataStorePayload
    {
        public string Id { get; set; }
        public ImageMetaData Metadata { get; set; }
        public string[] OptionIds { get; set; }
    }

    /// <summary>
    /// REST web service for viewing and updating metadata of external adaptive image source assets.
    /// </summary>
    [RestStore("imagemetadata")]
    public class ImageMetaDataStore : RestControllerBase
    {

        /// <summary>
        /// Gets metadata for an external adaptive image source asset.
        /// </summary>
        /// <param name="provider">The provider to use.</param>
        /// <param name="imageId">The external remote image provider service's own ID for the asset.</param>
        [HttpGet]
        // The async is required in order to use an async controller
        public async Task<RestResult> Get(string provider, string imageId)
        {
            // Unlike the other stores, a disabled add-on here returns an empty result instead of
            // 404.
            if (!AddonSettings.Enabled)
                return Rest(null);
            var imageProvider = ImageProviderFactory.Instance.Resolve(provider);
            if (imageProvider == null)
                throw new NotSupportedException("Unsupported image provider '" + provider + "'");

            var metadata = await imageProvider.GetAsync(imageId);
            // Copied into a plain ImageMetaData so only these fields are serialized, whatever type
            // the provider returns.
            var response = new ImageMetaData
            {
                Copyright = metadata.Copyright,
                Description = metadata.Description,
                Filename = metadata.Filename,
                Filesize = metadata.Filesize,
                Height = metadata.Height,
                Id = metadata.Id,
                Keywords = metadata.Keywords,
                Name = metadata.Name,
                Provider = metadata.Provider,
                Thumbnail = metadata.Thumbnail,
                Width = metadata.Width
            };
            return Rest(response);
        }

        /// <summary>
        /// Not supported.
        /// For updating existing assets, use <code>Put</code> instead.
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        [HttpPost]
        public RestResult Post(ImageMetaData metadata)
        {
            // Assets can only be created on the provider itself, so there is nothing to post
            // metadata to.
            throw new NotSupportedException("Metadata can only be saved for existing assets");
        }

        /// <summary>
        /// Updates metadata for an external adaptive image source asset.
        /// </summary>
        /// <param name="payload">
        /// Object containing the asset's metadata's 
        /// metadata-payload means all post-editor javascript metadata
        /// optionIds are the editor-selected things</param>
        /// <returns>The changed metadata.</returns>
        [HttpPut]
        public async Task<RestResult> Put([FromBody] ImageMetaDataStorePayload payload)
        {
            // The null-conditional operators make a missing payload or missing metadata fail here
            // with an argument error.
            if (string.IsNullOrWhiteSpace(payload?.Metadata?.Provider))
                throw new ArgumentException("Meta data must specify image provider", nameof(payload.Metadata.Provider));
            var imageProvider = ImageProviderFactory.Instance.Resolve(payload.Metadata.Provider);
            if (imageProvider == null)
                throw new NotSupportedException("Unsupported image provider '" + payload.Metadata.Provider + "'");

            // Make sure we don't NPE if OptionIds are missing
            var selectedOptions = payload?.OptionIds == null
                ? Array.Empty<IImageProviderOption>()
                : imageProvider.Options.Where(x => payload.OptionIds.Contains(x.Id));

            // Metadata is already known to be non-null at this point, so the final throw is never
            // reached.
            if (payload?.Metadata != null)
            {
                // Only options both offered by the provider and sent by the editor are passed, so
                // unknown IDs are ignored.
                var updatedMetadata = await imageProvider.UpdateAsync(payload.Metadata, selectedOptions);
                return Rest(updatedMetadata);
            }
            throw new ArgumentException("Invalid metadata payload");
        }
    }
}
