namespace AdaptiveImages.Core
{
    /// <summary>
    /// Identifies a device form factor used when choosing the source of an adaptive image
    /// </summary>
    public enum FormFactor
    {
        /// <summary>
        /// No form factor
        /// </summary>
        None = 0,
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
        Small = 4,
        /// <summary>
        /// Every form factor
        /// </summary>
        All = Large | Medium | Small
    }
}
