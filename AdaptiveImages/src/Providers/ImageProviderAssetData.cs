namespace AdaptiveImages.Providers
{
    /// <summary>
    /// The raw bytes of a downloaded asset together with its mime type.
    /// </summary>
    public class ImageProviderAssetData : IImageProviderAssetData
    {
        /// <summary>
        /// Mime-type of image, e.g. image/jpeg
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// Raw image asset
        /// </summary>
        public byte[] Bytes { get; set; }
    }
}
