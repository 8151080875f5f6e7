using AdaptiveImages.Providers;
using System;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// Helper methods for the JSON REST web service controllers.
    /// </summary>
    public static class ControllerHelpers
    {
        /// <summary>
        /// Prepares an image provide asset's metadata for responding with the REST controller.
        /// </summary>
        /// <param name="metadata">The adaptive image asset's metadata to view.</param>
        /// <exception cref="ArgumentNullException">If a required property was missing.</exception>
        public static object ToResponseDto(this IImageProviderAsset metadata)
        {
            // The provider is needed by the client to route later requests for this asset, so a
            // response without one is refused.
            if (string.IsNullOrWhiteSpace(metadata.Provider))
                throw new ArgumentNullException(nameof(metadata), "No provider specified");
            // The anonymous object fixes the JSON property names the editor reads; renaming a
            // member changes the client contract.
            return new
            {
                id = metadata.Id,
                name = metadata.Name,
                filename = metadata.Filename,
                filesize = metadata.Filesize,
                width = metadata.Width,
                height = metadata.Height,
                provider = metadata.Provider,
                description = metadata.Description,
                copyright = metadata.Copyright,
                keywords = metadata.Keywords,
                thumbnail = metadata.Thumbnail,
            };
        }
    }
}
