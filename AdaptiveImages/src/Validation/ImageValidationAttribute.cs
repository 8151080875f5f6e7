using System.ComponentModel.DataAnnotations;
using AdaptiveImages.Core;

namespace AdaptiveImages.Validation;

/// <summary>
/// Base of the image rules placed on image properties. Size and proportions are checked by
/// <see cref="ImageValidator"/>, so the attribute itself always validates.
/// </summary>
public abstract class ImageValidationAttribute : ValidationAttribute
{
    /// <summary>
    /// The form factors of an adaptive image that the rule applies to.
    /// </summary>
    public FormFactor FormFactor { get; set; }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        return ValidationResult.Success;
    }
}
