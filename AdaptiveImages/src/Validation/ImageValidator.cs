/*
 * Checks image properties on CMS content against size and aspect-ratio attributes and collects
 * ValidationError entries for editors. The protected Validate<TImageProperty>(instance) is the
 * entry point: it clears the shared Errors list, finds the image properties, optionally loads the
 * published version, and calls the per-property overload for each property. That overload reads
 * the value and lowers severity to Warning when lax validation is on and the value serializes the
 * same as the published one. It then calls the per-image Validate once for a single image, or once
 * for each set Large, Medium and Small variant. The per-image method appends to Errors, which the
 * entry method returns as is. When AddonSettings.Enabled is false the constructor resolves no
 * services and both entry overloads return without validating.
 */
using System.Reflection;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using EPiServer;
using EPiServer.Framework.Localization;
using EPiServer.Security;
using EPiServer.Validation;

namespace AdaptiveImages.Validation;

/// <summary>
/// Validate authored properties against soft client-defined constraints and notify editors
/// with informative validation errors and warnings.
/// </summary>
public abstract class ImageValidator
{
    /// <summary>
    /// Instance state shared by all Validate overloads; per-property or per-image calls made
    /// directly, without going through the entry overload, add to whatever is already in it.
    /// </summary>
    internal List<ValidationError> Errors { get; set; } = new ();
    private static readonly ILogger _logger = LogManager.GetLogger();
    private readonly LocalizationService? _localizationService;
    private readonly IContentLoader? _contentLoader;
    private readonly IPublishedStateAssessor? _publishedStateAssessor;
    private readonly IAddonSettings? _addonSettings;

    /// <summary>
    /// Validate authored properties against soft client-defined constraints and notify editors
    /// with informative validation errors and warnings.
    /// </summary>
    public ImageValidator(IContentLoader? contentLoader = null, LocalizationService? localizationService = null,
        IPublishedStateAssessor? publishedStateAssessor = null, IAddonSettings? addonSettings = null)
    {
        // When the add-on is disabled every service field stays null; both entry Validate
        // overloads check the same flag and return early, so they do not reach the services in
        // that case.
        if (!AddonSettings.Enabled)
        {
            return;
        }

        // Each service is taken from the argument when given, otherwise from the service locator's
        // existing registrations; a service found in neither place makes construction fail with
        // ArgumentNullException, and the four blocks apply this rule in the same order.
        if (localizationService is null)
        {
            if (!ServiceLocator.Current.TryGetExistingInstance(out _localizationService))
            {
                throw new ArgumentNullException(nameof(localizationService),
                    "Localization service must be specified when not available through DI container");
            }
        }
        else
        {
            _localizationService = localizationService;
        }

        if (contentLoader is null)
        {
            if (!ServiceLocator.Current.TryGetExistingInstance(out _contentLoader))
            {
                throw new ArgumentNullException(nameof(_contentLoader),
                    "Content loader must be specified when not available through DI container");
            }
        }
        else
        {
            _contentLoader = contentLoader;
        }

        if (publishedStateAssessor is null)
        {
            if (!ServiceLocator.Current.TryGetExistingInstance(out _publishedStateAssessor))
            {
                throw new ArgumentNullException(nameof(_publishedStateAssessor),
                    "Published state assessor must be specified when not available through DI container");
            }
        }
        else
        {
            _publishedStateAssessor = publishedStateAssessor;
        }

        if (addonSettings is null)
        {
            if (!ServiceLocator.Current.TryGetExistingInstance(out _addonSettings))
            {
                throw new ArgumentNullException(nameof(_addonSettings),
                    "Settings must be specified when not available through DI container");
            }
        }
        else
        {
            _addonSettings = addonSettings;
        }
    }

    internal IAddonSettings? Settings => _addonSettings;
    internal IPublishedStateAssessor? PublishedStateAssessor => _publishedStateAssessor;
    internal IContentLoader? ContentLoader => _contentLoader;

    internal string GetLocalizedString(string resourceKey)
    {
        // The service field is left null by the disabled path of the constructor; the key is then
        // returned with a marker prefix instead of throwing.
        if (_localizationService is null)
        {
            return "No localization: " + resourceKey;
        }
        // FallbackBehaviors.Echo makes a missing resource come back as its key, so messages
        // degrade to key text rather than failing.
        return _localizationService.GetString(resourceKey, FallbackBehaviors.Echo);
    }

    /// <summary>
    /// Get single image properties on a <see cref="BlockData"/>-inheriting component via reflection.
    /// </summary>
    protected virtual IEnumerable<(PropertyInfo Info, IContentData InstanceWhichPropertyBelongsTo)>
        GetImageProperties<TImageProperty>(IContentData parent)
        where TImageProperty : BlockData
    {
        // Subclasses can override this to change which properties are found; each returned pair
        // carries the object that owns the property, which need not be the content passed in, and
        // the entry overload reads the value from that owner.
        return ImagePropertiesUtil.GetImageProperties<TImageProperty>(parent);
    }

    internal virtual void Validate(string singleImagePropertyName, string? relatedPropertyName, SingleImage? image,
        ProportionsAttribute? proportionsConstraint = null, SizeAttribute? sizeConstraint = null, CropSettings? cropSettings = null,
        ValidationErrorSeverity severity = ValidationErrorSeverity.Error)
    {
        // An unset image or variant produces no errors here, even when constraints are defined for
        // it.
        if (image is null || !image.IsSet())
        {
            return; // If this variant isn't set, we can't validate anything.
        }

        // The crop settings object is changed in place, so the caller's instance keeps any patched
        // edge after this call.
        if (cropSettings is not null)
        {
            // A crop that has a value but zero height is treated as the older format, and its
            // bottom edge is moved to the full image height; the width case below does the same
            // for the right edge.
            if (cropSettings.HasValue && cropSettings.Height == 0)
            {
                // Dealing with pre V2 crops, where Bottom would usually be 0
                cropSettings.Bottom = image.Height;
            }
            if (cropSettings.HasValue && cropSettings.Width == 0)
            {
                // Dealing with pre V2 crops, where Right would usually be 0
                cropSettings.Right = image.Width;
            }
        }

        // Without crop settings, or with a crop that WouldAffectImage reports as not changing the
        // image, the full image dimensions are what get checked.
        var cropped = cropSettings?.WouldAffectImage(image) ?? false;
        var actualWidth = cropped && cropSettings is not null ? cropSettings.Width : image.Width;
        var actualHeight = cropped && cropSettings is not null ? cropSettings.Height : image.Height;

        // A related property name marks the image as a variant, so the key includes the
        // lower-cased variant name, for example imageDescriptions/large/cropped; a plain single
        // image uses imageDescriptions/original or imageDescriptions/cropped.
        var imageDesc = !string.IsNullOrWhiteSpace(relatedPropertyName)
            ? GetLocalizedString($"/adaptiveimages/validation/imageDescriptions/{singleImagePropertyName.ToLower()}/{(cropped ? "cropped" : "original")}")
            : GetLocalizedString($"/adaptiveimages/validation/imageDescriptions/{(cropped ? "cropped" : "original")}");

        if (sizeConstraint is not null)
        {
            // Width and height are checked independently, so an image too small in both directions
            // gets two errors.
            if (actualWidth < sizeConstraint.MinimumWidth)
            {
                Errors.Add(new ValidationError
                {
                    PropertyName = singleImagePropertyName,
                    RelatedProperties = string.IsNullOrWhiteSpace(relatedPropertyName) ? Array.Empty<string>() : new [] { relatedPropertyName },
                    ErrorMessage = string.Format(GetLocalizedString("/adaptiveimages/validation/notWideEnough"), imageDesc, sizeConstraint.MinimumWidth),
                    Severity = severity
                });
            }

            if (actualHeight < sizeConstraint.MinimumHeight)
            {
                Errors.Add(new ValidationError
                {
                    PropertyName = singleImagePropertyName,
                    RelatedProperties = string.IsNullOrWhiteSpace(relatedPropertyName) ? Array.Empty<string>() : new [] { relatedPropertyName },
                    ErrorMessage = string.Format(GetLocalizedString("/adaptiveimages/validation/notTallEnough"), imageDesc, sizeConstraint.MinimumHeight),
                    Severity = severity
                });
            }
        }

        if (proportionsConstraint is not null)
        {
            // For a free-form constraint X and Y are zero, so this is 0/0, which is NaN in double
            // arithmetic; in the cropped branch the pixel test then compares NaN and is false, so
            // a free-form crop adds no proportions error.
            var proportions = (double)proportionsConstraint.X / proportionsConstraint.Y;

            // An error needs both tests to fail: the ratio is more than 0.003 off, and the height
            // implied by the crop width is more than one pixel off. With 16:9 (1.7778), a 1600x901
            // crop has ratio 1.7758 and passes; a 1000x560 crop has ratio 1.7857 and an implied
            // height of 562.5, which is 2.5 pixels off, so it fails.
            if (cropped)
            {
                // We'll let these slide if the difference is only supposed to be a matter of a few pixels
                if (!(Math.Abs(proportions - ((double)actualWidth / actualHeight)) <= 3E-3)
                    && Math.Abs((actualWidth / proportions) - actualHeight) > 1)
                {
                    Errors.Add(new ValidationError
                    {
                        PropertyName = singleImagePropertyName,
                        RelatedProperties = string.IsNullOrWhiteSpace(relatedPropertyName) ? Array.Empty<string>() : new [] { relatedPropertyName },
                        ErrorMessage = string.Format(GetLocalizedString("/adaptiveimages/validation/proportionsConstraint"), imageDesc, proportionsConstraint.X, proportionsConstraint.Y),
                        Severity = severity
                    });

                    return; // Abort if the proportions aren't maintained within some leeway, or the height is drastically different
                }
            }
            /**
            * Ensure the edges of the crop adjustments fit within the source image.
            */
            else if (!proportionsConstraint.IsFreeForm)
            {
                // Without a size constraint the minimum is one pixel in each direction, so the
                // test below only asks whether a small crop of these proportions fits inside the
                // uncropped image.
                var minWidth = sizeConstraint is not null ? sizeConstraint.MinimumWidth : 1;
                var minHeight = sizeConstraint is not null ? sizeConstraint.MinimumHeight : 1;

                // First attempt: a crop anchored at the top-left whose right edge is the minimum
                // width and whose bottom edge follows from the ratio, rounded to even at
                // midpoints.
                var cropSettingsMinWidth = new CropSettings
                {
                    Left = 0,
                    Top = 0,
                    Right = minWidth,
                    Bottom = (int)Math.Round(minWidth / proportions, 0, MidpointRounding.ToEven)
                };
                // The attempt fails when the crop is larger than the image or the ratio pushes a
                // side under its minimum; only then is the height-first attempt made. Example with
                // 16:9 and a minimum of 800x600: the width-first crop is 800x450, under 600 high,
                // so the height-first crop of round(1066.67) = 1067x600 is tried next.
                if (cropSettingsMinWidth.Width > image.Width
                    || cropSettingsMinWidth.Height > image.Height
                    || cropSettingsMinWidth.Width < minWidth
                    || cropSettingsMinWidth.Height < minHeight)
                {
                    var cropSettingsMinHeight = new CropSettings
                    {
                        Left = 0,
                        Top = 0,
                        Right = (int)Math.Round(minHeight * proportions, 0, MidpointRounding.ToEven),
                        Bottom = minHeight
                    };
                    // If neither attempt fits, no crop at these proportions can meet the minimums
                    // inside this image. Continuing the example, a 1200x700 image can take the
                    // 1067x600 crop, while a 1000x700 image is too narrow and gets an error.
                    if (cropSettingsMinHeight.Width > image.Width
                        || cropSettingsMinHeight.Height > image.Height
                        || cropSettingsMinHeight.Width < minWidth
                        || cropSettingsMinHeight.Height < minHeight)
                    {
                        string errorMessage;
                        // Without a size constraint both minimums are 1, so the minSize message is
                        // chosen with 1 and 1; the other two branches run only when a constraint
                        // sets a minimum of zero or less.
                        if (minWidth > 0 && minHeight > 0)
                        {
                            // Both Min width and height specified
                            errorMessage = string.Format(
                                GetLocalizedString("/adaptiveimages/validation/cannotBeAutoCroppedToProportions/minSize"),
                                imageDesc, proportionsConstraint.X, proportionsConstraint.Y, minWidth, minHeight);
                        }
                        else if (minWidth > 0)
                        {
                            errorMessage = string.Format(
                                GetLocalizedString("/adaptiveimages/validation/cannotBeAutoCroppedToProportions/minWidthOnly"),
                                imageDesc, proportionsConstraint.X, proportionsConstraint.Y, minWidth);
                        }
                        else
                        {
                            errorMessage = string.Format(
                                GetLocalizedString("/adaptiveimages/validation/cannotBeAutoCroppedToProportions/minHeightOnly"),
                                imageDesc, proportionsConstraint.X, proportionsConstraint.Y, minHeight);
                        }

                        Errors.Add(new ValidationError
                        {
                            PropertyName = singleImagePropertyName,
                            RelatedProperties = string.IsNullOrWhiteSpace(relatedPropertyName) ? Array.Empty<string>() : new [] { relatedPropertyName },
                            ErrorMessage = errorMessage,
                            Severity = severity
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Get validation errors, if any.
    /// </summary>
    protected virtual IEnumerable<ValidationError> Validate<TImageProperty>(IContentData instance)
        where TImageProperty : BlockData
    {
        // Returns a fresh empty array rather than the Errors list, so a disabled add-on leaves
        // Errors untouched.
        if (!AddonSettings.Enabled)
        {
            return Array.Empty<ValidationError>();
        }

        if (Settings is null)
        {
            throw new AdaptiveImagesException("Adaptive Images has been initialized without settings");
        }

        if (ContentLoader is null)
        {
            throw new AdaptiveImagesException("Unable to resolve IContentLoader");
        }

        // Each run starts empty, which also means a list returned by an earlier call on the same
        // validator is emptied when this runs again.
        Errors.Clear();
        var properties = GetImageProperties<TImageProperty>(instance);

        IContent? publishedVersionOfContent = null;
        // Only content items have a ContentLink; for other content data the lax comparison is
        // skipped and every property is validated at Error severity.
        var contentReference = (instance as IContent)?.ContentLink;
        if (Settings.LaxValidationOfPublishedImages
            && contentReference is not null
            && !ContentReference.IsNullOrEmpty(contentReference))
        {
            // If people fiddle with CMS mode for sensitive content, it becomes harder to manage published content.
            // Allowing a content version to validate as a warning rather than an error if its image properties haven't
            // changed since the last published version, can alleviate some of this hassle.
            try
            {
                // Both loads use the reference without its version, and the loaded item is kept
                // for comparison only when the assessor reports it as published.
                var contentData = ContentLoader.Get<IContent>(contentReference.ToReferenceWithoutVersion());
                if (PublishedStateAssessor.IsPublished(contentData))
                {
                    publishedVersionOfContent = ContentLoader.Get<IContent>(contentReference.ToReferenceWithoutVersion());
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged; validation continues with no published version, so
                // every property stays at Error severity.
                _logger.Error("Failed to retrieve published version for comparison", ex);
            }
        }

        foreach (var (propertyInfo, propertyInstance) in properties)
        {
            // The published version is passed only when the property owner has the same runtime
            // type as the loaded content. Properties owned by another object, or runs where
            // nothing was loaded, get no comparison.
            if (propertyInstance.GetType() == publishedVersionOfContent?.GetType())
            {
                // Below operations are hopefully rather cheap operations since we've already loaded the RAW data
                // for both the unpublished and published versions of the content.
                Validate<TImageProperty>(propertyInstance, propertyInfo, publishedVersionOfContent);
            }
            else
            {
                Validate<TImageProperty>(propertyInstance, propertyInfo);
            }
        }
        // The same list instance is returned, holding the errors from every property visited in
        // this run.
        return Errors;
    }

    /// <summary>
    /// Get validation errors, if any.
    /// </summary>
    internal virtual void Validate<TImageProperty>(IContentData instance, PropertyInfo imageProperty, IContent? publishedVersion = null)
        where TImageProperty : BlockData
    {
        if (!AddonSettings.Enabled)
        {
            return;
        }

        if (Settings is null)
        {
            throw new AdaptiveImagesException("Adaptive Images has been initialized without settings");
        }

        if (imageProperty is null)
        {
            throw new ArgumentNullException(nameof(imageProperty), "Property is null");
        }

        // Reflection is tried first. A null result falls back to the owner's property collection
        // under the same name, and only when both are null is the property skipped with a logged
        // warning.
        var value = imageProperty.GetValue(instance);
        var content = instance as IContent;
        if (value is null)
        {
            value = instance.Property[imageProperty.Name]?.Value;
            if (value is null)
            {
                if (content is null)
                {
                    _logger.Warning("Unable to get value of '" + imageProperty.Name + "' property from local block");
                }
                else
                {
                    _logger.Warning($"Unable to get value of '{imageProperty.Name}' property from content with ID {content.ContentLink.ID}.");
                }

                // This could indeed be a valid and fine situation for a block on which a Image property isn't required.
                return;
            }
        }

        // Starts as Error and is lowered only when the lax setting is on, a published version was
        // passed, and the JSON of the current and published values match exactly.
        var severity = ValidationErrorSeverity.Error;
        try
        {
            if (Settings.LaxValidationOfPublishedImages
                && publishedVersion is not null)
            {
                // The current value is read from the property collection rather than the reflected
                // value, so both sides of the comparison come from the same kind of source.
                var currentValue = instance.Property[imageProperty.Name]?.Value;
                var publishedValue = publishedVersion.Property[imageProperty.Name]?.Value;
                string currentSerialized;
                string publishedSerialized;
                // Both sides must be the same kind of image; a mix or any other type throws, and
                // the catch below turns that into a log entry, leaving severity at Error.
                if (publishedValue is AdaptiveImage publishedAdaptiveImage
                    && currentValue is AdaptiveImage currentAdaptiveImage)
                {
                    currentSerialized = currentAdaptiveImage.ToJson();
                    publishedSerialized = publishedAdaptiveImage.ToJson();
                }
                else
                {
                    var publishedSingleImage = publishedValue as SingleImage;
                    if (publishedSingleImage is not null
                        && currentValue is SingleImage currentSingleImage)
                    {
                        currentSerialized = currentSingleImage.ToJson();
                        publishedSerialized = publishedSingleImage.ToJson();
                    }
                    else
                    {
                        throw new AdaptiveImagesException("Unsupported property type: " + typeof(TImageProperty).Name);
                    }
                }

                // Plain string equality of the two serialized values, so any difference in the
                // JSON keeps Error severity.
                if (currentSerialized.Equals(publishedSerialized))
                {
                    // IMO this feels slightly risky, since the served content could differ from what's shown in the
                    // editor if the Adaptive Images properties are also quite heavily customized in the model,
                    // there might be some scenarios would should be handled, beyond just escalating the severity of
                    // the validation error.

                    severity = ValidationErrorSeverity.Warning;
                    // A local block has no name or ID to log, so a generic warning is written
                    // instead of the debug message.
                    if (content is null)
                    {
                        _logger.Warning("Value of '" + imageProperty.Name + "' property is identical to published version, treating any validation errors as warnings");
                    }
                    else
                    {
                        _logger.Debug($"Property '{imageProperty.Name}' of content '{content.Name}' with ID {content.ContentLink.ID} is identical to the published version, treating any validation errors as warnings");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Gracefully handle exceptions related to data fetching and serializing etc, and just log it.
            _logger.Error("Unable to compare value to any currently published version", ex);
        }

        // The value is tested as AdaptiveImage first; a non-null value that is neither type throws
        // after the comparison step.
        var adaptiveImageProperty = value as AdaptiveImage;
        if (adaptiveImageProperty is not null)
        {
            // Adaptive Images property
            var largeProportions = instance.GetProportionsConstraint(imageProperty.Name, FormFactor.Large);
            // Constraints are looked up by property name and form factor, so each variant is
            // checked against its own proportions and minimum size.
            var mediumProportions = instance.GetProportionsConstraint(imageProperty.Name, FormFactor.Medium);
            var smallProportions = instance.GetProportionsConstraint(imageProperty.Name, FormFactor.Small);
            var largeConstraint = instance.GetSizeConstraint(imageProperty.Name, FormFactor.Large);
            var mediumConstraint = instance.GetSizeConstraint(imageProperty.Name, FormFactor.Medium);
            var smallConstraint = instance.GetSizeConstraint(imageProperty.Name, FormFactor.Small);
            // Crop settings are read before the IsSet checks; the per-image Validate may patch
            // these objects in place for older-format crops.
            var largeCrop = adaptiveImageProperty.Large.GetCropSettings();
            var mediumCrop = adaptiveImageProperty.Medium.GetCropSettings();
            var smallCrop = adaptiveImageProperty.Small.GetCropSettings();

            if (adaptiveImageProperty.Large.IsSet())
            {
                // The variant name is passed as the error's property name and the owning property
                // as the related one, which also selects the variant-specific description key.
                Validate("Large", imageProperty.Name, adaptiveImageProperty.Large, largeProportions, largeConstraint, largeCrop, severity);
            }

            if (adaptiveImageProperty.Medium.IsSet())
            {
                Validate("Medium", imageProperty.Name, adaptiveImageProperty.Medium, mediumProportions, mediumConstraint, mediumCrop, severity);
            }

            if (adaptiveImageProperty.Small.IsSet())
            {
                Validate("Small", imageProperty.Name, adaptiveImageProperty.Small, smallProportions, smallConstraint, smallCrop, severity);
            }
        }
        else
        {
            var singleImageProperty = value as SingleImage;
            if (singleImageProperty is not null)
            {
                // Single image property
                var proportions = instance.GetProportionsConstraint(imageProperty.Name);
                // A single image uses the constraint lookups without a form factor.
                var constraint = instance.GetSizeConstraint(imageProperty.Name);
                var crop = singleImageProperty.GetCropSettings();
                // A null related name gives the errors an empty related-properties array and
                // selects the generic description key.
                Validate(imageProperty.Name, null, singleImageProperty, proportions, constraint, crop, severity);
            }
            else
            {
                throw new AdaptiveImagesException($"Unsupported image property type: {value.GetType()}");
            }
        }
    }
}
