using System.ComponentModel.DataAnnotations;
using System.IO;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// Event arguments for image transformations made outside the adaptive images service pipeline.
    /// </summary>
    class CloudinaryTransformationsEventArgs 
    {
        /// <summary>
        /// Instantiates a new image transformations event.
        /// </summary>
        /// <param name="originalImage">The original image that was served.</param>
        /// <param name="imageId">The viewed image's ID on the remote image provider service.</param>
        /// <param name="providerName">The image provider that served the request.</param>
        public CloudinaryTransformationsEventArgs(Stream originalImage, string imageId, string providerName)
        {
            // The constructor stores its arguments as given; a null stream or ID is not rejected
            // here.
            ImageId = imageId;
            ProviderName = providerName;
            OriginalImageStream = originalImage;
            // Both streams start as the same instance, so until a transformation replaces
            // FinalImageStream, disposing one disposes the other.
            FinalImageStream = OriginalImageStream;
        }

        /// <summary>
        /// The viewed image's ID on the remote image provider service.
        /// </summary>
        public string ImageId { get; set; }

        /// <summary>
        /// The image provider that served the request.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// The stream holding the image data after the last transformation,
        /// or the same as <code>OriginalImageStream</code> if no transformations were applied.
        /// </summary>
        public Stream FinalImageStream { get; set; }

        /// <summary>
        /// The stream holding the original image.
        /// </summary>
        public Stream OriginalImageStream { get; protected set; }
    }
}
