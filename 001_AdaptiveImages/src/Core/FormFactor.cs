namespace AdaptiveImages.Core
{
    /// <summary>
    /// Identifies a device form factor used when choosing the source of an adaptive image
    /// </summary>
    public enum FormFactor
    {
        /// <summary>
        /// Web
        /// </summary>
        Large = 1,
        /// <summary>
        /// Tablet
        /// </summary>
        Medium = 2,
        /// <summary>
        /// Phone
        /// </summary>
        Small = 4
    }
}
