using System.Collections.Generic;

namespace AdaptiveImages.Providers
{
    /// <summary>
    /// Interface for an image provider asset
    /// </summary>
    public interface IImageProviderAsset
    {
        /// <summary>
        /// The ID of an asset, unique per provider used
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The name of the provider, unique per instance created
        /// </summary>
        public string Provider { get; }

        /// <summary>
        /// The name of the asset/resource, typically the filename, e.g. unique through the folder/path
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Description of the image, prefilled when available, optional
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Image ownership/copyright notice, prefilled when known/available, optional
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// Any keywords stored with the image, prefilled when known/available, optional
        /// </summary>
        public IEnumerable<string> Keywords { get; set; }

        /// <summary>
        /// Full filename, including filename extension (if any), read-only
        /// </summary>
        public string Filename { get; }

        /// <summary>
        /// The number of bytes of image data, read-only
        /// </summary>
        public long Filesize { get; }

        /// <summary>
        /// Pixel width, read-only
        /// </summary>
        public int Width { get; }

        /// <summary>
        /// Pixel height, read-only
        /// </summary>
        public int Height { get; }

        /// <summary>
        /// The URL to the thumbnail of the image, optional
        /// </summary>
        public string Thumbnail { get; set; }
    }
}
