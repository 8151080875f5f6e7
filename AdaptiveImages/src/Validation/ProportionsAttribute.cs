using EPiServer.Framework.Localization;
using AdaptiveImages.Core;

namespace AdaptiveImages.Validation;

/// <summary>
/// Define constraints, options, and default selection for a single image instance.
/// Multiple attributes of this type for single image properties make more sense for a when placed on adaptive
/// image variant grouping properties.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
public class ProportionsAttribute : ImageValidationAttribute, IProportions, IEquatable<ProportionsAttribute>
{
    #region Constructors
    public ProportionsAttribute(int relativeWidth, int relativeHeight, FormFactor formFactor, string name, bool isDefault, bool allowCropping, bool allowFocalPoint)
    {
        // Zero in either dimension means free form; only negative values are rejected.
        if (relativeWidth < 0
            || relativeHeight < 0)
        {
            throw new ArgumentException("Both relativeWidth and relativeHeight must be positive integers, or set to zero to allow any proportions");
        }

        if (formFactor == FormFactor.None)
        {
            throw new ArgumentException("One or more form factors have to be specified", nameof(formFactor));
        }
        FormFactor = formFactor;

        // A zero on just one side is enough to make the preset free form, and both X and Y are
        // then stored as zero.
        IsFreeForm = relativeWidth == 0 || relativeHeight == 0;
        if (!IsFreeForm)
        {
            // Normalizing means equal ratios stored with different numbers compare and display the
            // same, which Equals and ResolveCurrent depend on.
            var proportions = Proportions.Normalize(relativeWidth, relativeHeight);
            X = proportions.X;
            Y = proportions.Y;
        }
        else
        {
            // Free form has no definitive aspect ratio
            X = 0;
            Y = 0;
        }

        if (!string.IsNullOrWhiteSpace(name))
        {
            Name = name;
        }
        else
        {
            // An unnamed preset is named after its ratio, or "Any" when free form, so Equals can
            // still tell unnamed presets apart.
            Name = IsFreeForm ? "Any" : $"{X}:{Y}";
        }

        IsDefault = isDefault;
        AllowCropping = allowCropping;
        AllowFocalPoint = allowFocalPoint;
    }

    public ProportionsAttribute(FormFactor formFactor, string name, bool isDefault)
        : this(0, 0, formFactor, name, isDefault, true, true) { }

    public ProportionsAttribute(FormFactor formFactor, string name)
        : this(0, 0, formFactor, name, false, true, true) { }

    public ProportionsAttribute(string name, bool isDefault)
        : this(0, 0, FormFactor.All, name, isDefault, true, true) { }

    public ProportionsAttribute(string name)
        : this(0, 0, FormFactor.All, name, false, true, true) { }

    public ProportionsAttribute(bool isDefault)
        : this(0, 0, FormFactor.All, null!, isDefault, true, true) { }

    public ProportionsAttribute()
        : this(0, 0, FormFactor.All, null!, false, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, FormFactor formFactor, string name, bool isDefault)
        : this(relativeWidth, relativeHeight, formFactor, name, isDefault, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, FormFactor formFactor, string name)
        : this(relativeWidth, relativeHeight, formFactor, name, false, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, FormFactor formFactor, bool isDefault)
        : this(relativeWidth, relativeHeight, formFactor, null!, isDefault, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, FormFactor formFactor)
        : this(relativeWidth, relativeHeight, formFactor, null!, false, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, string name, bool isDefault)
        : this(relativeWidth, relativeHeight, FormFactor.All, name, isDefault, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, string name)
        : this(relativeWidth, relativeHeight, FormFactor.All, name, false, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight, bool isDefault)
        : this(relativeWidth, relativeHeight, FormFactor.All, null!, isDefault, true, true) { }

    public ProportionsAttribute(int relativeWidth, int relativeHeight)
        : this(relativeWidth, relativeHeight, FormFactor.All, null!, false, true, true) { }
    #endregion

    /// <summary>
    /// Gets or sets a custom proportions name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets whether this preset allows any combination of width and height, effectively meaning you will
    /// have to specify a minimum size rule in order to ensure some kind of quality.
    /// </summary>
    public bool IsFreeForm { get; internal set; }

    /// <summary>
    /// Gets or sets whether this aspect ratio preset should be preferred for its form factor.
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Gets or sets whether to allow cropping to a different aspect ratio than what is preferred.
    /// </summary>
    public bool AllowCropping { get; set; }

    /// <summary>
    /// Gets or sets whether to allow editors to adjusting the focal point.
    /// </summary>
    public bool AllowFocalPoint { get; set; }

    /// <summary>
    /// Gets the horizontal (width) portion of the aspect ratio.
    /// </summary>
    public int X { get; }

    /// <summary>
    /// Gets the vertical (height) portion of the aspect ratio.
    /// </summary>
    public int Y { get; }

    /// <summary>
    /// Get the ratio of the aspect ratio (in other words, the width MULTIPLIER - height would be 1.0)
    /// </summary>
    public double Ratio
    {
        get
        {
            // Free-form presets report a ratio of zero instead of dividing by zero.
            if (Y <= 0)
            {
                return 0d;
            }

            return (double)X / Y;
        }
    }

    #region Overrides
    public override string ToString()
    {
        return $"{X}x{Y}";
    }
    #endregion

    #region Statics
    /// <summary>
    /// Gets a default proportions attribute for a given form factor.
    /// </summary>
    internal static ProportionsAttribute? ResolveDefault(IEnumerable<ProportionsAttribute>? attributes, FormFactor? formFactor = null, bool useFallback = false)
    {
        // Prefers a preset marked default among those whose form factor includes the requested
        // one, else the first; a non-default pick is returned as a new copy marked default so the
        // caller's attribute is not changed.
        if (attributes != null && attributes.Any())
        {
            var eligibleAttributes = formFactor.HasValue
                ? attributes.Where(x => x.FormFactor.HasFlag(formFactor.Value))
                : attributes;

            if (eligibleAttributes.Any())
            {
                var relevantAttribute = eligibleAttributes.FirstOrDefault(x => x.IsDefault) ?? eligibleAttributes.First();
                if (!relevantAttribute.IsDefault)
                {
                    return new ProportionsAttribute(relevantAttribute.X, relevantAttribute.Y, relevantAttribute.FormFactor, relevantAttribute.Name, true, relevantAttribute.AllowCropping, relevantAttribute.AllowFocalPoint);
                }

                return relevantAttribute;
            }
        }

        // The fallback is a free-form preset for all form factors with cropping and focal point
        // both turned off.
        return useFallback ? new ProportionsAttribute(){ IsDefault = true, AllowCropping = false, AllowFocalPoint = false } : null;
    }
    internal static ProportionsAttribute? ResolveCurrent(IEnumerable<ProportionsAttribute>? attributes, CropSettings cropSettings, FormFactor? formFactor = null)
    {
        if (attributes is null)
        {
            return null;
        }

        if (!attributes.Any())
        {
            return null;
        }

        // Eligible attributes
        var eligibleAttributes = formFactor.HasValue
            ? attributes.Where(x => x.FormFactor.HasFlag(formFactor.Value))
            : attributes;

        // Without a usable crop the default preset is chosen, picked only from presets already
        // filtered by form factor.
        if (cropSettings is null || !cropSettings.HasValue)
        {
            // If there are no crop settings, find the default proportions for given formfactor.
            return ResolveDefault(eligibleAttributes);
        }

        /**
         * Figure out current selected proportions, based on supplied crop settings.
         * Do this be establishing which proportions defined in source data are the closest to the crop settings'
         * proportions.
         */
        var cropProportions = (double)cropSettings.Width / cropSettings.Height;

        // Always default to a free form option, if one is available
        var freeForm = eligibleAttributes.FirstOrDefault(x => x.IsFreeForm);

        // Finds the fixed-ratio preset nearest to the crop ratio; diffPixels is how far, in pixels
        // along the height, that preset's height would be from the crop's for the same width.
        var closest =
            // Start by limiting the proportions definitions to only supported proportions (i.e. not Any)
            eligibleAttributes.Where(x => !x.IsFreeForm)
                // Then create a new sequence of three element object, containing all these supported proportions
                // combined with the ratio difference between the crop settings and current proportions option
                .Select(x => new { proportions = x,
                    diffRelative = Math.Abs(x.Ratio - cropProportions),
                    diffPixels = Math.Abs((cropSettings.Width / x.Ratio) - (cropSettings.Width / cropProportions)) })
                // Sort the sequence in ascending order by the ratio difference
                .OrderBy(x => x.diffRelative)
                // Then take the first one (thus, the ones with the least diff is first)
                .FirstOrDefault();

        // A fixed preset more than one pixel off loses to a free-form preset only when one exists;
        // otherwise the nearest fixed preset is returned even when it is far off.
        if (closest is null
            // Fail on condition that the closest one is off by more than one pixel
            // AND the current formfactor supports free form proportions
            || closest.diffPixels > 1.0
            && freeForm is not null)
        {
            /**
             * If there were no proportions in the list supplied, or it contains unexpected IsFreeForm proportions,
             * just default to a free form definition, which all UI options can support.
             */
            return freeForm;
        }

        // Only reached with a non-null match, since a null closest returns earlier.
        return closest.proportions;
    }

    /// <summary>
    /// Translate proportions attributes to well defined anonymous object that is only aware of very simple serializable types, for easy transport to javascript.
    /// </summary>
    internal static dynamic? ToDynamic(IEnumerable<ProportionsAttribute>? proportionsAttributes, ProportionsAttribute? defaultAttribute)
    {
        // Labels use the preset name as a localization key and fall back to the name itself, so
        // plain names show unchanged.
        return proportionsAttributes?.Select(attribute => new
        {
            label = Localization.GetString(attribute.Name, attribute.Name),
            isFreeForm = attribute.IsFreeForm,
            allowCropping = attribute.AllowCropping,
            allowFocalPoint = attribute.AllowFocalPoint,
            isDefault = defaultAttribute != null && attribute.Equals(defaultAttribute),
            x = attribute.X,
            y = attribute.Y
        });
    }

    /// <summary>
    /// The localization service is resolved lazily once and then cached for all instances.
    /// </summary>
    private static LocalizationService Localization => _localizationService ??= LocalizationService.Current;
    private static LocalizationService? _localizationService;
    #endregion

    /// <summary>
    /// Indicates whether the current <see cref="T:System.Object"/> is equal to another instance of its own type.
    /// </summary>
    /// <returns>
    /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
    /// </returns>
    /// <param name="other">An object to compare with this object.</param>
    public bool Equals(ProportionsAttribute? other)
    {
        // Equality ignores IsDefault, AllowCropping and AllowFocalPoint, so a default copy
        // compares equal to its source preset.
        if (other == null)
        {
            return false;
        }

        return this.X == other.X && this.Y == other.Y && this.Name == other.Name && this.FormFactor == other.FormFactor;
    }
}
