using AdaptiveImages.Rendering;

namespace AdaptiveImages.Delivery
{
    /// <summary>
    /// Methods for composing up URLs to adaptive images
    /// </summary>
    public interface IAdaptiveImageUrlBuilder
    {
        /// <summary>
        /// Composes an URL to the adaptive image with the specified settings
        /// </summary>
        string GetImageUrl(ImageRenderSettings settings);
    }
}
