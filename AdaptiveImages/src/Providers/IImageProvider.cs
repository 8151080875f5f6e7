using System.Collections.Generic;
using System.Threading.Tasks;

namespace AdaptiveImages.Providers
{
    /// <summary>
    /// Interface for an image provider, used on the editor-facing side
    /// </summary>
    public interface IImageProvider
    {
        /// <summary>
        /// The name of the provider, unique per instance created (automatically provided by an Init function)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The display name of the provider, e.g. friendly name shown in UIs and reports
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Retrieves image information with a specific ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Metadata for the requested image, or null if not found</returns>
        Task<IImageProviderAsset> GetAsync(string id);

        /// <summary>
        /// Retrieves an image, in full resolution, from its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns>An image representation, or null if the download fails</returns>
        Task<IImageProviderAssetData> DownloadAsync(string id);

        /// <summary>
        /// Retrieves a download URL for an image
        /// </summary>
        /// <param name="id"></param>
        /// <returns>An absolute URL</returns>
        Task<string> GetUrlAsync(string id);

        /// <summary>
        /// Searches for an image by the given search criteria, e.g. MyPhotos/Summer could match files in a folder with the same name, or items with those keywords
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="options"></param>
        /// <param name="searchResultPage"></param>
        /// <returns></returns>
        Task<IList<IImageProviderAsset>> SearchAsync(string criteria, IEnumerable<IImageProviderOption> options = null, int? searchResultPage = null);

        /// <summary>
        /// Uploads an image at the provider, returning an IAssetInfo object for the uploaded image with a populated Id field
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="payload"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IImageProviderAsset> UploadAsync(IImageProviderAsset metadata, IImageProviderAssetData payload, IEnumerable<IImageProviderOption> options = null);

        /// <summary>
        /// Performs an update to the asset metadata
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IImageProviderAsset> UpdateAsync(IImageProviderAsset metadata, IEnumerable<IImageProviderOption> options = null);

        /// <summary>
        /// Determines which metadata properties are editable through the Image Provider admin panel and how they are exposed
        /// </summary>
        ImageProviderMetaDataProperty MetadataProperties { get; }

        /// <summary>
        /// Specifies which optional capabilities are supported by this provider instance. If none exist, returns an empty readonly list.
        /// </summary>
        IList<IImageProviderOption> Options { get; }
    }
}
