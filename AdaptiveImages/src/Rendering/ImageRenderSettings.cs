using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Models;
using EPiServer.ServiceLocation;
using System;

namespace AdaptiveImages.Rendering
{
	/// <summary>
	/// Builds the crop, resize and presentation settings for one image. Resize and crop calls can
	/// be chained because each returns this, and later calls read Dimensions, so the order of the
	/// calls changes the result.
	/// </summary>
	public class ImageRenderSettings
    {
        private int? _resizeWidth;

        #region ctor

        public ImageRenderSettings(SingleImage singleImage) : this(singleImage, singleImage.GetCropSettings())
        {
        }

        public ImageRenderSettings(SingleImage singleImage, IProportions proportions) : this(singleImage, proportions, null)
        {
        }

        public ImageRenderSettings(SingleImage singleImage, CropSettings cropping) : this(singleImage, null, cropping)
        {
        }

        public ImageRenderSettings(SingleImage singleImage, IDimensions cropToSize) : this(singleImage, null, null)
        {
            if (cropToSize.Width > 0 && cropToSize.Height > 0)
            {
                ResetCropping();
                CropToWidth(cropToSize.Width);
                CropToHeight(cropToSize.Height);
            }
        }

        public ImageRenderSettings(SingleImage singleImage, IProportions proportions, CropSettings cropping)
        {
            Image = singleImage;
            // When cropping is given it wins. With no proportions the image's own crop is used.
            // With proportions a fresh CropSettings is used, so that Crop(proportions) below
            // starts from the whole image.
            Cropping = cropping ?? (proportions == null ? singleImage.GetCropSettings() : new CropSettings());

            // An unset image stops here with no alt text and Cropped false. The resize and crop
            // methods then leave the settings unchanged.
            if (!singleImage.IsSet())
                return;

            AlternateText = singleImage.AlternateText;

            // Determine if image file has already been cropped
            if (Cropping.HasValue &&
                ((Cropping.Width != Image.Width) || (Cropping.Height != Image.Height)))
            {
                Cropped = true;
            }

            // If a focal point has yet to be set, we default resting proportions to the image's
            // constraints by cropping the image in order to resolve them (mimics legacy functionality)
            if (proportions != null)
            {
                // A crop stored on the image only counts as cropped when its size differs from the
                // file. A crop covering the whole image still goes through Crop(proportions).
                if (Cropped)
                {
                    // If image is already cropped, crop will be adjusted to meet proportions constraints
                    Cropping.TweakTo(proportions);
                }
                else
                {
                    Crop(proportions);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Base image that formed the basis of this class
        /// </summary>
        public SingleImage Image { get; private set; }

        /// <summary>
        /// Dimensions to crop the image to
        /// </summary>
        public CropSettings Cropping
        {
            get
            {
                return _cropSettings;
            }
            // Image must be assigned before this setter runs, because a zero width or height is
            // widened to the full image edge.
            private set
            {
                _cropSettings = value;

                // A zero width or height stands for the whole edge of the image:
                if (_cropSettings.Width == 0)
                {
                    _cropSettings.Right = Image.Width;
                }
                if (_cropSettings.Height == 0)
                {
                    _cropSettings.Bottom = Image.Height;
                }
            }
        }
        private CropSettings _cropSettings = new CropSettings();

        /// <summary>
        /// Get the effective proportions of the image
        /// </summary>
        public Proportions Proportions
        {
            get
            {
                return new Proportions(Dimensions.Width, Dimensions.Height);
            }
        }

        /// <summary>
        /// Orientation of image
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return Dimensions.Orientation;
            }
        }

        /// <summary>
        /// Fetches the current uncropped dimensions of the image, excluding any scaling done for cropping purposes
        /// </summary>
        private Dimensions CurrentUncroppedDimensions
        {
            get
            {
                // The height follows the resize width so the aspect ratio holds. For example,
                // 1200x800 resized to width 600 gives a scale of 0.5 and a height of 400.
                if (Resized)
                {
                    if (!_resizeWidth.HasValue)
                    {
                        throw new AdaptiveImagesException("Render settings indicate image has been resized but no width is specified");
                    }

                    // fixes distorted images as a result of mixing px with %
                    double widthScale = (double)_resizeWidth.Value / Image.Width;
                    return new Dimensions {
                        Width = _resizeWidth.Value,
                        Height = (int)Math.Round(Image.Height * widthScale)
                    };
                }
                else
                {
                    return new Dimensions
                    {
                        Width = Image.Width,
                        Height = Image.Height
                    };
                }
            }
        }
        /// <summary>
        /// Calculates the ratio based upon original/resized width
        /// </summary>
        private double CurrentResizeRatio
        {
            get
            {
                return (double)CurrentUncroppedDimensions.Width / Image.Width;
            }
        }
        /// <summary>
        /// Fetches the current width of the image, taking into account any resizing and cropping that has been done
        /// </summary>
        public Dimensions Dimensions
        {
            get
            {
                if (!Cropped)
                {
                    return CurrentUncroppedDimensions;
                }
                else
                {
                    if (!Resized)
                    {
                        return new Dimensions
                        {
                            Width = Cropping.Width > 0 ? Cropping.Width : Image.Width,
                            Height = Cropping.Height > 0 ? Cropping.Height : Image.Height
                        };
                    }
                    else
                    {
                        double multiplier;
                        // If a crop was set after a resize, the crop is in source pixels and
                        // scales by the resize ratio. If the resize came after the crop, the crop
                        // is scaled to fill the resize width.
                        if (CroppedScaledImage)
                        {
                            multiplier = CurrentResizeRatio;
                        }
                        else
                        {
                            // Need to generate multiplier from calculated figures
                            multiplier = (double)CurrentUncroppedDimensions.Width / Cropping.Width;
                        }

                        return new Dimensions
                        {
                            Width = (int)Math.Round(Cropping.Width * multiplier),
                            Height = (int)Math.Round(Cropping.Height * multiplier)
                        };
                    }
                }
            }
        }

        public string Title { get; set; }

        public string AlternateText { get; set; }

        /// <summary>
        /// Css class of image
        /// </summary>
        public string CssClass { get; set; }

        /// <summary>
        /// Determine if image should use the client optimised lazy loading
        /// </summary>
        public bool LazyLoad { get; set; }
        
        /// <summary>
        /// Determine which image loading option to use for progressive rendering
        /// </summary>
        public ProgressiveRenderingOption ProgressiveRendering { get; set; } = ProgressiveRenderingOption.Standard;

        /// <summary>
        /// Determine the JPEG-quality (from 0 to 100) to be used
        /// </summary>
        public int? Quality { get; set; }
        #endregion

        #region Public methods

        #region Resizing

        /// <summary>
        /// Resize image to width
        /// </summary>
        /// <param name="width">Width in pixels</param>
        public ImageRenderSettings ResizeToWidth(int width)
        {
            if (!Image.IsSet())
                return this;

            _resizeWidth = width;
            Resized = true;

            return this;
        }

        /// <summary>
        /// Resize image to height
        /// </summary>
        /// <param name="height">Height in pixels</param>
        public ImageRenderSettings ResizeToHeight(int height)
        {
            if (!Image.IsSet())
                return this;

            // Proportions.Ratio is width over height, so this turns a height into a width. For
            // example, height 300 at a ratio of 1.5 gives a width of 450.
            _resizeWidth = (int)Math.Round((height * Proportions.Ratio), 0, MidpointRounding.AwayFromZero);
            Resized = true;

            return this;

        }

        /// <summary>
        /// Resize image to max height/width
        /// </summary>
        /// <param name="size">Width/height in pixels</param>
        public ImageRenderSettings ResizeToMax(int size)
        {
            // Portrait images are bounded by their height and all others by their width, so the
            // longer edge ends up at size.
            if (Dimensions.Orientation == Orientation.Portrait)
            {
                ResizeToHeight(size);
            }
            else
            {
                ResizeToWidth(size);
            }

            return this;
        }

        #endregion

        #region Cropping

        public ImageRenderSettings CropToHeight(int height)
        {
            // Check if image should be cropped
            if (!Image.IsSet() || (height > Dimensions.Height))
                return this;


            int desiredHeight = height;
            // Builder previous top - if the image has been cropped and contains no focal point, increasing the size
            // should maintain the top cropping of the last set (mimics legacy functionality)
            int? previousTop = null;
            if (Cropped && !Image.HasFocalPoint())
            {
                previousTop = Cropping.Top;
            }

            // Recalculate height accounting for any resizing that has already been performed
            if (Resized)
            {
                CroppedScaledImage = true;
                // For example, with a resize ratio of 0.5, a rendered height of 200 becomes a crop
                // of 400 source pixels.
                height = (int)Math.Round(desiredHeight / CurrentResizeRatio, 0);
            }

            // Without a kept top this sets Top to null and Bottom to height, so the crop is taken
            // from the top edge.
            Cropping.Top = previousTop;
            Cropping.Bottom = height + (previousTop ?? 0);

            // Mark image as cropped
            Cropped = true;

            return this;
        }

        public ImageRenderSettings CropToWidth(int width)
        {
            // Check if image should be cropped
            if (!Image.IsSet() || (width > Dimensions.Width))
                return this;

            // Recalculate width accounting for any resizing that has already been performed
            if (Resized)
            {
                CroppedScaledImage = true;
                width = (int)Math.Round(width / CurrentResizeRatio, 0);
            }

            // Builder previous left - if the image has been cropped and contains no focal point, increasing the size
            // should maintain the left cropping of the last set (mimics legacy functionality)
            int? previousLeft = null;
            if (Cropped && !Image.HasFocalPoint())
            {
                previousLeft = Cropping.Left;
            }
            Cropping.Left = previousLeft;
            // Without a kept left the crop starts at the left edge and Right equals the width.
            Cropping.Right = width + (previousLeft ?? 0);

            // Mark image as cropped
            Cropped = true;

            return this;
        }

        /// <summary>
        /// Crop image to specified size
        /// </summary>
        public ImageRenderSettings CropToMax(int size)
        {
            // Width is cropped first, so the height check reads the dimensions after the width
            // crop.
            CropToWidth(size);
            CropToHeight(size);
            return this;
        }

        public ImageRenderSettings ResetCropping()
        {
            Cropping = new CropSettings();
            Cropped = false;
            CroppedScaledImage = false;
            return this;
        }

        /// <summary>
        /// Crop image to fit specified proportions
        /// </summary>
        public ImageRenderSettings Crop(IProportions proportions)
        {
            // Check if image should and can be cropped
            if (!Image.IsSet() || (proportions.Ratio == 0))
            {
                return this;
            }

            // A zero-sized image would make the ratio below divide by zero.
            if (Image.Width == 0 || Image.Height == 0)
            {
                throw new NotSupportedException("Cannot crop image with a width or height of zero");
            }

            // Crop image, keeping existing image dimensions
            // as boundaries
            if (Proportions.Ratio > proportions.Ratio)
            {
                // Expand width to fit
                CropToWidth((int)Math.Round((proportions.Ratio * Dimensions.Height), 0, MidpointRounding.AwayFromZero));

                if (!Cropping.Bottom.HasValue)
                {
                    Cropping.Bottom = Image.Height;
                }
            }
            else
            {
                // Expand height to fit
                CropToHeight((int)Math.Round((Dimensions.Width / proportions.Ratio), 0, MidpointRounding.AwayFromZero));

                if (!Cropping.Right.HasValue)
                {
                    Cropping.Right = Image.Width;
                }
            }

            return this;
        }

        /// <summary>
        /// Crop image to specified dimensions
        /// </summary>
        public ImageRenderSettings Crop(CropSettings cropSettings)
        {
            // Check if image should be cropped
            if (!Image.IsSet())
            {
                return this;
            }

            // Make sure we don't pass in any dimensions off the image
            if (cropSettings.Right >= Dimensions.Width)
            {
                cropSettings.Right = Dimensions.Width;
            }
            if (cropSettings.Bottom >= Dimensions.Height)
            {
                cropSettings.Bottom = Dimensions.Height;
            }

            // If image is already resized, proceed to modify crop dimensions
            // to size
            if (Resized)
            {
                CroppedScaledImage = true;

                // Reduce crop settings to compensate for prior resize,
                // e.g. an image resized to 50% would scale all crop
                // dimensions to 50% - this keeps crop settings constant
                if (cropSettings.Left.HasValue)
                    cropSettings.Left = (int)Math.Round(cropSettings.Left.Value / CurrentResizeRatio);

                if (cropSettings.Right.HasValue)
                    cropSettings.Right = (int)Math.Round(cropSettings.Right.Value / CurrentResizeRatio);

                if (cropSettings.Top.HasValue)
                    cropSettings.Top = (int)Math.Round(cropSettings.Top.Value / CurrentResizeRatio);

                if (cropSettings.Bottom.HasValue)
                    cropSettings.Bottom = (int)Math.Round(cropSettings.Bottom.Value / CurrentResizeRatio);
            }

            // Replace existing crop settings dimensions with any new ones defined
            if (Cropped)
            {
                if (!cropSettings.Left.HasValue)
                    cropSettings.Left = Cropping.Left ?? default(int);

                if (!cropSettings.Right.HasValue)
                    cropSettings.Right = Cropping.Right ?? default(int);

                if (!cropSettings.Top.HasValue)
                    cropSettings.Top = Cropping.Top ?? default(int);

                if (!cropSettings.Bottom.HasValue)
                    cropSettings.Bottom = Cropping.Bottom ?? default(int);
            }

            Cropping = cropSettings;
            // The image counts as cropped only when the new crop actually changes the image.
            Cropped = cropSettings.WouldAffectImage(Image);

            return this;
        }

        #endregion


        public string GetUrl(IAdaptiveImageUrlBuilder urlBuilder = null)
        {
            // With no builder passed, the one registered in the service locator is used.
            urlBuilder = urlBuilder ?? ServiceLocator.Current.GetInstance<IAdaptiveImageUrlBuilder>();
            return urlBuilder.GetImageUrl(this);
        }

        #endregion

        #region State

        public bool Resized { get; protected set; }

        public bool Cropped { get; protected set; }

        public bool Thumbnail { get; set; }
        #endregion

        #region Private properties

        private bool CroppedScaledImage { get; set; }
        #endregion


    }
}
