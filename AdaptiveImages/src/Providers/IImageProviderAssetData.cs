namespace AdaptiveImages.Providers
{
    /// <summary>
    /// Interface for image provider asset data, which is used to transport
    /// the binary bytes of an asset over to a remote image provider for importing/uploading
    /// </summary>
    public interface IImageProviderAssetData
    {
        /// <summary>
        /// The mime type of the image, read-only
        /// </summary>
        public string MimeType { get; }

        /// <summary>
        /// The raw byte data of the image, read-only
        /// </summary>
        public byte[] Bytes { get; }
    }
}
