namespace AdaptiveImages.TinyMce
{
    /// <summary>
    /// Ask is zero, so an unset value defaults to asking the user.
    /// </summary>
    public enum ImageConversionBehavior
    {
        /// <summary>
        /// Ask user whether to convert the image to an Adaptive Image. Answer will then be remembered.
        /// </summary>
        Ask = 0,

        /// <summary>
        /// Convert all images to Adaptive Images automatically
        /// </summary>
        AlwaysConvert = 1,

        /// <summary>
        /// Only convert images to Adaptive Images if specifically instructed
        /// </summary>
        NeverConvert = 2
    }
}
