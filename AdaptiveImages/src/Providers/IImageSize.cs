/*
 * Read-only image width, height and file size as integers.
 */
namespace AdaptiveImages.Providers
{
    public interface IImageSize
    {
        int Width { get; }
        int Height { get; }
        int Filesize { get; }
    }
}
