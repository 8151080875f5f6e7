using System;
using System.ComponentModel.DataAnnotations;

namespace AdaptiveImages.Shell;

/// <summary>
/// Specifies user defined display names for <see cref="AdaptiveImages.Models.AdaptiveImage" /> form factors.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class DisplayNamesAttribute : Attribute
{
    /// <summary>
    /// Gets or sets the display name for the <see cref="Large" /> form factor.
    /// </summary>
    /// <value>The display name for the <see cref="Large" /> form factor</value>
    /// <example>
    /// Renames the "large" form factor to "Widescreen".
    /// <code lang="C#">
    /// [DisplayNames(Large = "Widescreen")]
    /// public virtual AdaptiveImage HeroImage { get; set; }
    /// </code>
    /// </example>
    public string Large { get; set; }

    /// <summary>
    /// Gets or sets the display name for the <see cref="Medium" /> form factor.
    /// </summary>
    /// <value>The display name for the <see cref="Medium" /> form factor.</value>
    /// <example>
    /// Renames the "medium" form factor to "Tablet".
    /// <code lang="C#">
    /// [DisplayNames(Medium = "Tablet")]
    /// public virtual AdaptiveImage HeroImage { get; set; }
    /// </code>
    /// </example>
    public string Medium { get; set; }

    /// <summary>
    /// Gets or sets the display name for the <see cref="Small" /> form factor.
    /// </summary>
    /// <value>The display name for the <see cref="Small" /> form factor.</value>
    /// <example>
    /// Renames the "small" form factor to "Mobile".
    /// <code lang="C#">
    /// [DisplayNames(Small = "Mobile")]
    /// public virtual AdaptiveImage HeroImage { get; set; }
    /// </code>
    /// </example>
    public string Small { get; set; }
}
