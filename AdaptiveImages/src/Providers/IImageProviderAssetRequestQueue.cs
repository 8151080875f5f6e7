using System.Threading.Tasks;

namespace AdaptiveImages.Providers
{
    /// <summary>
    /// In-Memory queue for managing image asset requests from a remote image provider
    /// </summary>
    internal interface IImageProviderAssetRequestQueue
    {
        /// <summary>
        /// Queue entries are keyed by the pair of image ID and provider name.
        /// </summary>
        bool AddToQueue(string imageId, string providerName);

        void RemoveFromQueue(string imageId, string providerName);

        /// <summary>
        /// Lets a caller wait for an in-progress request for the same image instead of starting
        /// another.
        /// </summary>
        Task<bool> WaitUntilComplete(string imageId, string providerName);
  }
}
