using System;

namespace AdaptiveImages.Core
{
    /// <summary>
    /// Raised when the add-on meets a state or input it cannot work with.
    /// </summary>
    public class AdaptiveImagesException : Exception
    {
        public AdaptiveImagesException(string message) : base(message)
        {
        }

        public AdaptiveImagesException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
