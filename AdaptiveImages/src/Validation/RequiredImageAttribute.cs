using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using EPiServer.Core;
using EPiServer.Framework.Localization;

// ReSharper disable once CheckNamespace
namespace AdaptiveImages.Validation;

/// <summary>
/// Specifies that a data field value is a valid <see cref="AdaptiveImage"/> or <see cref="SingleImage"/>.
/// </summary>
/// <seealso cref="AdaptiveImages.Validation.ImageValidationAttribute" />
/// <example>
/// Validates that an adaptive image property is not null
/// <code lang="C#">
/// [RequiredImage(FormFactor.All)]
/// public virtual AdaptiveImage HeroImage { get; set; }
/// </code>
/// </example>
/// <example>
/// Validates that an image property is not null
/// <code lang="C#">
/// [RequiredImage]
/// public virtual SingleImage BackgroundImage { get; set; }
/// </code>
/// </example>
/// <example>
/// Validates that the medium form factor of an adaptive image property is not null
/// <code lang="C#">
/// [RequiredImage(FormFactor.Medium)]
/// public virtual AdaptiveImage HeroImage { get; set; }
/// </code>
/// </example>
/// <example>
/// Validates both the image and the alternate text properties for an adaptive image property.
/// <code lang="C#">
/// [RequiredImage(AlternateText = true)]
/// public virtual AdaptiveImage HeroImage { get; set; }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class RequiredImageAttribute : ImageValidationAttribute
{
    /// <summary>
    /// Per-call state, reset at the start of every IsValid and kept per thread, so one instance
    /// validating in parallel does not mix results.
    /// </summary>
    [ThreadStatic]
    private static List<string> _failedFormFactors;

    /// <summary>
    /// Gets or sets a value indicating whether to validate image and alternate text
    /// </summary>
    /// <value><c>true</c> if image and alternate text are validated, otherwise <c>false</c> for image only</value>
    /// <example>
    /// Validates both the image and the alternate text properties for an adaptive image property.
    /// <code lang="C#">
    /// [RequiredImage(AlternateText = true)]
    /// public virtual AdaptiveImage HeroImage { get; set; }
    /// </code>
    /// </example>
    public bool AlternateText { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to validate images
    /// </summary>
    /// <value><c>true</c> if images are validated, otherwise <c>false</c></value>
    /// <example>
    /// Validates the medium form factor property is not null, but not its caption.
    /// <code lang="C#">
    /// [RequiredImage(Images = false)]
    /// public virtual AdaptiveImage HeroImage { get; set; }
    /// </code>
    /// </example>
    public bool Images { get; set; } = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="RequiredImageAttribute"/> class that validates all form factors for an adaptive image
    /// </summary>
    public RequiredImageAttribute()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RequiredImageAttribute"/> class that validates the specific <see cref="FormFactor"/> for an adaptive image
    /// </summary>
    /// <param name="formFactor">A valid <see cref="FormFactor"/> identifying the image to be validated. Only applicable to <see cref="AdaptiveImage"/></param>
    public RequiredImageAttribute(FormFactor formFactor)
    {
        FormFactor = formFactor;
    }

    /// <inheritdoc />
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // MemberName is needed to look up the property and its CultureSpecificImageAttribute.
        if (validationContext.MemberName == null)
        {
            throw new AdaptiveImagesException("Member name of validation context may not be null");
        }

        var type = validationContext.ObjectInstance.GetType();
        var propInfo = type.GetProperty(validationContext.MemberName);
        var cultureAttribute =
            propInfo?.GetCustomAttributes(
                typeof(CultureSpecificImageAttribute)).FirstOrDefault() as CultureSpecificImageAttribute;

        // "Culture specific" being set to true also means that we should skip cultures that doesn't have the original set
        if (cultureAttribute is not { Images: true })
        {
            // Skip fallback culture content
            if (validationContext.ObjectInstance is ILocalizable localizable && localizable.Language?.Name != localizable.MasterLanguage.Name)
            {
                // Null means success, so content in a non-master language is not checked unless
                // the property opts in with Images on CultureSpecificImageAttribute.
                return null;
            }
        }

        // AdaptiveImages minimize recursion when validating, so we should restart the validation state for each validation
        _failedFormFactors = new List<string>();

        switch (value)
        {
            case AdaptiveImage adaptiveImage:
                // The alternate text rule passes when any one form factor has text. It applies
                // only when at least one image is set, so an empty image falls through to the
                // Images check.
                if ((adaptiveImage.Large.IsSet() || adaptiveImage.Medium.IsSet() || adaptiveImage.Small.IsSet()) &&
                    AlternateText && String.IsNullOrWhiteSpace(adaptiveImage.Large.AlternateText) &&
                    String.IsNullOrWhiteSpace(adaptiveImage.Medium.AlternateText) &&
                    String.IsNullOrWhiteSpace(adaptiveImage.Small.AlternateText))
                {
                    return new ValidationResult(this.FormatAlternateTextErrorMessage(validationContext));
                }

                return this.IsValidAdaptiveImage(adaptiveImage, validationContext);

            case SingleImage singleImage:
                // FormFactor is a flags value; any specific flag on a single image is a usage
                // error and throws instead of returning a validation result.
                if (FormFactor > FormFactor.None)
                {
                    throw new NotSupportedException(
                        "Form factors may not be specified for RequiredImage attributes on SingleImage properties");
                }

                if (singleImage.IsSet() && AlternateText && String.IsNullOrWhiteSpace(singleImage.AlternateText))
                {
                    return new ValidationResult(this.FormatAlternateTextErrorMessage(validationContext));
                }

                return this.IsValidSingleImage(singleImage, validationContext);
            default:
                return null;
        }
    }

    private ValidationResult IsValidAdaptiveImage(AdaptiveImage adaptiveImage, ValidationContext validationContext)
    {
        if (_failedFormFactors == null)
        {
            throw new AdaptiveImagesException("List of failed form factors may not be null");
        }

        // Check if any specific form factor(s) is specified
        if (FormFactor > FormFactor.None)
        {
            // Each of the three form factors is used as an indexer key, and a non-SingleImage result
            // counts as missing when its flag matches.
            foreach (var formFactorValue in new[] { FormFactor.Large, FormFactor.Medium, FormFactor.Small })
            {
                var singleImage = adaptiveImage[formFactorValue.ToString()] as SingleImage;

                // Does the form factor match the input and should we validate the value?
                if (FormFactor.HasFlag(formFactorValue) && Images)
                {
                    // Does the image not validate?
                    if (singleImage == null || singleImage.IsSet() == false)
                    {
                        // The localized caption of the form factor is collected so the message can
                        // list every missing one at once, for example "\"Hero\" requires images
                        // for: Large, Small".
                        _failedFormFactors.Add(LocalizationService.Current.GetString(
                            $"/ContentTypes/AdaptiveImage/properties/{formFactorValue}/caption",
                            formFactorValue.ToString()));
                    }
                }
            }

            if (_failedFormFactors.Any()) //At least one form factor failed validation
            {
                return new ValidationResult(this.CreateErrorMessage(validationContext));
            }
        }
        // No form factor specified, we only want to validate the image
        // It means that all sub images needs to be validated with this attributes, not just some
        else if (Images && adaptiveImage.IsSet() == false)
        {
            return new ValidationResult(this.CreateErrorMessage(validationContext));
        }

        return null;
    }

    private ValidationResult IsValidSingleImage(SingleImage singleImage, ValidationContext validationContext)
    {
        if (Images && singleImage.IsSet() == false)
        {
            return new ValidationResult(this.CreateErrorMessage(validationContext));
        }

        return null;
    }

    private string CreateErrorMessage(ValidationContext validationContext)
    {
        // Chooses the per-form-factor message only after a specific-form-factor failure; otherwise
        // the generic required message is used.
        if (_failedFormFactors?.Any() == true)
        {
            return string.Format(LocalizationService.Current.GetString(
                "/adaptiveimages/validation/required/specific", "\"{0}\" requires images for: {1}"),
                validationContext.DisplayName, String.Join(", ", _failedFormFactors));
        }

        return string.Format(
            LocalizationService.Current.GetString("/adaptiveimages/validation/required/all",
                "Required property: {0}"),
            validationContext.DisplayName);
    }

    private string FormatAlternateTextErrorMessage(ValidationContext validationContext)
    {
        return string.Format(
            LocalizationService.Current.GetString("/adaptiveimages/validation/required/alternateText",
                "Required property: {0}"),
            validationContext.DisplayName);
    }
}
