using System.Collections.Generic;

namespace AdaptiveImages.Providers
{
    /// <summary>
    /// Describes one asset that a provider returns for browsing and search.
    /// </summary>
    public class ImageProviderAsset : IImageProviderAsset
    {
        /// <summary>
        /// Unique identifier across all providers
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of owner image  provider
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Name of asset
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of asset
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Copyright notice
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// List of keywords associated with asset
        /// </summary>
        public IEnumerable<string> Keywords { get; set; }

        /// <summary>
        /// File name of the asset
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Size of asset in bytes
        /// </summary>
        public long Filesize { get; set; }

        /// <summary>
        /// Original width of asset
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Original height of asset
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// URL to a thumbnail version of the asset, Should be a square ratio
        /// </summary>
        public string Thumbnail { get; set; }
    }
}
