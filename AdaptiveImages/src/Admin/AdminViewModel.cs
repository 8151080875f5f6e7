using System.Collections.Generic;
using System.Linq;
using AdaptiveImages.Providers;

namespace AdaptiveImages.Admin
{
    public class AdminViewModel
    {
        public string Name { get; set; }

        /// <summary>
        /// The registered image providers, in the order they were registered.
        /// </summary>
        public List<IImageProvider> ImageProviders { get; set; } = ImageProviderFactory.Instance.List().ToList();
    }
}
