using System.Collections.Generic;

namespace AdaptiveImages.Providers
{
    /// <summary>
    /// An option that a provider offers for browsing, which can hold nested child options.
    /// </summary>
    public class ImageProviderOption : IImageProviderOption
    {
        /// <summary>
        /// Machine name of option, must be unique within scope of provider
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Display name of option, e.g. "All images"
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Determine which capabilities the option has
        /// </summary>
        public ImageProviderOptionCapability Capabilities { get; set; }

        /// <summary>
        /// List of defined options
        /// </summary>
        public IList<IImageProviderOption> Children { get; set; } = new List<IImageProviderOption>();

        /// <summary>
        /// If option supports search, define a result page size, defaults to null - uses default page size from provider
        /// </summary>
        public int? SearchResultPageSize { get; set; } = null;

    }
}
