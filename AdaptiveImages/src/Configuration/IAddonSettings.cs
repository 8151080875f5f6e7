namespace AdaptiveImages.Configuration
{
    /// <summary>
    /// Settings of the add-on, registered by AddAdaptiveImages.
    /// </summary>
    public interface IAddonSettings
    {
        /// <summary>
        /// Default rendering width of the large form factor, in pixels.
        /// </summary>
        int LargeWidth { get; set; }

        /// <summary>
        /// Default rendering width of the medium form factor, in pixels.
        /// </summary>
        int MediumWidth { get; set; }

        /// <summary>
        /// Default rendering width of the small form factor, in pixels.
        /// </summary>
        int SmallWidth { get; set; }

        /// <summary>
        /// Smallest viewport width, in pixels, that gets the large form factor.
        /// </summary>
        int LargeBreakpoint { get; set; }

        /// <summary>
        /// Smallest viewport width, in pixels, that gets the medium form factor.
        /// </summary>
        int MediumBreakpoint { get; set; }

        /// <summary>
        /// Widest image ever rendered, in pixels.
        /// </summary>
        int MaxWidth { get; set; }

        /// <summary>
        /// Widest image shown in the crop dialog, in pixels; 0 shows the original size.
        /// </summary>
        int MaxCropDialogImageWidth { get; set; }

        /// <summary>
        /// Largest file editors may upload, in KB; 0 is unrestricted.
        /// </summary>
        int MaxAllowedFilesize { get; set; }

        /// <summary>
        /// Whether images are rendered at the minimum size of their Size constraint unless a view
        /// says otherwise.
        /// </summary>
        bool RenderAccordingToSizeConstraintByDefault { get; set; }

        bool DisableImageCache { get; set; }

        /// <summary>
        /// Whether validation errors of images unchanged since the published version are reported
        /// as warnings.
        /// </summary>
        bool LaxValidationOfPublishedImages { get; set; }

        /// <summary>
        /// Name of the image provider that serves the CMS's own media.
        /// </summary>
        string CmsImageProviderName { get; set; }

        /// <summary>
        /// Folder of the disk cache, relative to the content root unless fully qualified.
        /// </summary>
        string DiskCachePath { get; set; }

        /// <summary>
        /// Address that the add-on reports its name and version to at start; null for no call.
        /// </summary>
        string CallHomeUrl { get; set; }
    }
}
