namespace AdaptiveImages.Providers
{
    /// <summary>
    /// An image provider serving the CMS's own media.
    /// </summary>
    public interface IOptimizelyImageProvider : IImageProvider
    {
    }
}
