namespace AdaptiveImages.Providers
{
    /// <summary>
    /// Values are single bits with no zero member, so they can be OR-ed into a set; new members
    /// need an unused power of two. Default is the set of all of them.
    /// </summary>
    public enum ImageProviderMetaDataProperty
    {
        /// <summary>
        /// The name of the image
        /// </summary>
        Name = 0b0010, 

        /// <summary>
        /// The filename of the image
        /// </summary>
        Filename = 0b0100, 

        /// <summary>
        /// The description or caption of the image
        /// </summary>
        Description = 0b1000,

        /// <summary>
        /// Keywords or tags for the image
        /// </summary>
        Keywords = 0b10000,

        /// <summary>
        /// Copyright information for the image
        /// </summary>
        Copyright = 0b100000, 

        /// <summary>
        /// Every metadata property
        /// </summary>
        Default = Name | Filename | Description | Keywords | Copyright
    }
}
