namespace AdaptiveImages.Configuration
{
    public class AddonSettings : IAddonSettings
    {
        /// <summary>
        /// Whether the add-on is enabled for the whole process.
        /// </summary>
        public static bool Enabled { get; internal set; } = true;

        public int LargeWidth { get; set; } = 1920;

        /// <summary>
        /// One pixel below the large breakpoint.
        /// </summary>
        public int MediumWidth { get; set; } = 1023;

        /// <summary>
        /// One pixel below the medium breakpoint.
        /// </summary>
        public int SmallWidth { get; set; } = 767;

        public int LargeBreakpoint { get; set; } = 1024;

        public int MediumBreakpoint { get; set; } = 768;

        public int MaxWidth { get; set; } = 1920;

        public int MaxCropDialogImageWidth { get; set; } = 1000;

        public int MaxAllowedFilesize { get; set; }

        public bool RenderAccordingToSizeConstraintByDefault { get; set; }

        public bool DisableImageCache { get; set; }

        public bool LaxValidationOfPublishedImages { get; set; }

        public string CmsImageProviderName { get; set; } = "optimizely";

        public string DiskCachePath { get; set; } = "~/App_Data/AdaptiveImages";

        public string CallHomeUrl { get; set; }
    }
}
