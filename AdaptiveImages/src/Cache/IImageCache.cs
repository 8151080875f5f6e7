using System.IO;
using System.Threading.Tasks;

namespace AdaptiveImages.Cache
{
    /// <summary>
    /// Stores processed versions of provider images, one per image ID and set of resize, crop,
    /// quality and thumbnail parameters.
    /// </summary>
    public interface IImageCache
    {
        /// <summary>
        /// Returns (null, null) when the version is not cached; the caller closes the stream.
        /// </summary>
        Task<(Stream image, string mimeType)> Load(
            string providerName,
            string imageId,
            int? width = null, int? height = null,
            int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            bool thumbnail = false,
            int? quality = null);

        Task Save(
            Stream image,
            string providerName,
            string imageId,
            int? width = null, int? height = null,
            int? cropleft = null, int? croptop = null, int? cropright = null, int? cropbottom = null,
            bool thumbnail = false,
            int? quality = null);

        /// <summary>
        /// Deletes every cached version of the image.
        /// </summary>
        Task Delete(string providerName, string imageId);
    }
}
