/*
 * Tracks image downloads in progress so that concurrent requests for the same image can wait
 * rather than fetch it again. A caller claims an image with AddToQueue and must call
 * RemoveFromQueue when done. WaitUntilComplete polls until that key disappears or the timeout
 * passes. Keys join the provider name and image ID with an underscore, and the concurrent
 * dictionary serves only as a set.
 */
using EPiServer.Logging;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AdaptiveImages.Providers
{
    internal class ImageProviderAssetRequestQueue : IImageProviderAssetRequestQueue
    {
        /// <summary>
        /// Held in milliseconds, although the constructor takes seconds.
        /// </summary>
        private int _timeoutInMilliseconds;

        private readonly ILogger _logger = LogManager.GetLogger(typeof(ImageProviderAssetRequestQueue));
        /// <summary>
        /// Values are always null; only the keys carry meaning.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte?> _queue = new ConcurrentDictionary<string, byte?>();

        /// <summary>
        /// For example, a timeout of 30 is stored as 30000.
        /// </summary>
        public ImageProviderAssetRequestQueue(int timeout) => _timeoutInMilliseconds = timeout * 1000;

        private static void VerifyParameters(string imageId, string providerName)
        {
            if (string.IsNullOrWhiteSpace(imageId))
            {
                throw new ArgumentNullException("imageId");
            }

            if (string.IsNullOrWhiteSpace(providerName))
            {
                throw new ArgumentNullException("providerName");
            }
        }

        public bool AddToQueue(string imageId, string providerName)
        {
            VerifyParameters(imageId, providerName);

            // TryAdd is atomic, so only one caller gets true for a given key. Any later caller
            // gets false until the key is removed.
            bool added = _queue.TryAdd($"{providerName}_{imageId}", null);
            if(added) _logger.Debug($"Added image with ID {imageId} from provider {providerName} to download queue");
            return added;
        }

        public void RemoveFromQueue(string imageId, string providerName)
        {
            VerifyParameters(imageId, providerName);

            var key = $"{providerName}_{imageId}";
            // Removing a key that is absent does nothing, but the debug line below is still
            // logged.
            _queue.TryRemove(key, out _);
            _logger.Debug($"Removed image with ID {imageId} from provider {providerName} from download queue");
        }

        public async Task<bool> WaitUntilComplete(string imageId, string providerName)
        {
            VerifyParameters(imageId, providerName);

            // The polling runs on a thread-pool thread and blocks it with Thread.Sleep for the
            // whole wait.
            return await Task.Run(() =>
            {
                string key = $"{providerName}_{imageId}";

                int i = 0;
                while (_queue.ContainsKey(key))
                {
                    // With a 1 s timeout (1000 ms), the checks at 0, 500 and 1000 ms keep waiting.
                    // At i = 3 the total is 1500 ms, which exceeds 1000, so it returns after about
                    // 1.5 s.
                    int totalWaitMilliseconds = i * 500;
                    if (totalWaitMilliseconds > _timeoutInMilliseconds)
                    {
                        _logger.Debug($"Image with ID {imageId} from provider {providerName} timed out in download queue");
                        return true; // Queue timeout - returns true because asset may not exist
                    }

                    Thread.Sleep(500);
                    i++;
                    _logger.Debug($"Waiting for image with ID {imageId} from provider {providerName} in download queue, {totalWaitMilliseconds} ms has passed...");
                }

                _logger.Debug($"Image with ID {imageId} from provider {providerName} is no longer present in the download queue");
                // False means the key is gone, or was never queued at all.
                return false;
            });
        }
    }
}
