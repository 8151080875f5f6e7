/*
 * An exception that records which image provider failed and appends that provider's name to its
 * message.
 */
using System;

namespace AdaptiveImages.Providers
{
    public class ImageProviderException : Exception
    {
        public IImageProvider Provider { get; protected set; }

        public ImageProviderException(IImageProvider provider, string message) : base(message)
        {
            Provider = provider;
        }

        public ImageProviderException(IImageProvider provider, string message, Exception innerException) : base(message, innerException)
        {
            Provider = provider;
        }

        public override string Message
        {
            get
            {
                // For example, "Timeout [Image provider: 'episerver']". With a null provider the
                // suffix reads 'N/A'.
                return base.Message + " [Image provider: '" + (Provider != null ? Provider.Name : "N/A") + "']";
            }
        }
    }
}
