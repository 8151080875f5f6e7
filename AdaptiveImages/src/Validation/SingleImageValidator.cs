using System.Collections.Generic;
using AdaptiveImages.Configuration;
using AdaptiveImages.Models;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Localization;
using EPiServer.Validation;

namespace AdaptiveImages.Validation;

/// <summary>
/// Validates that <see cref="SingleImage"/> is properly setup. Additionally, adds a hierarchal culture fallback
/// </summary>
/// <seealso cref="AdaptiveImages.Validation.ImageValidator" />
public class SingleImageValidator : ImageValidator, IValidate<IContent>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SingleImageValidator"/> class.
    /// </summary>
    /// <param name="contentLoader">The content loader.</param>
    /// <param name="localizationService">The localization service.</param>
    /// <param name="publishedStateAssessor">The published state assessor.</param>
    /// <param name="addonSettings">The addon settings.</param>
    public SingleImageValidator(IContentLoader contentLoader = null, LocalizationService localizationService = null,
        IPublishedStateAssessor publishedStateAssessor = null, IAddonSettings addonSettings = null)
        : base(contentLoader, localizationService, publishedStateAssessor, addonSettings)
    {
    }

    /// <summary>
    /// Validates the data according to the specified validation context.
    /// </summary>
    /// <param name="instance">The instance to validate</param>
    /// <returns>
    /// A list of <see cref="T:EPiServer.Validation.ValidationError" /> indicating what is wrong with the passed instance. If the instance
    /// is valid an empty list is returned
    /// </returns>
    public IEnumerable<ValidationError> Validate(IContent instance)
    {
        // All checks are done by the base ImageValidator, with the property type set to
        // SingleImage.
        return this.Validate<SingleImage>(instance);
    }
}
