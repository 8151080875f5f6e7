using System;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using EPiServer.Framework.Localization;

// ReSharper disable once CheckNamespace
namespace AdaptiveImages.Validation;

/// <summary>
/// Specifies that a data field value is valid <see cref="AdaptiveImage"/> or <see cref="SingleImage"/>.
/// </summary>
/// <seealso cref="AdaptiveImages.Validation.ImageValidationAttribute" />
/// <seealso cref="System.IEquatable{T}" />
/// <example>
/// Validates that the medium form factor of an adaptive image property is at least 100x200 pixels
/// <code lang="C#">
/// [Size(100, 200, FormFactor.Medium) ]
/// public virtual AdaptiveImage HeroImage { get; set; }
/// </code>
/// </example>
/// <example>
/// Validates that an image property is at least 100x200 pixels
/// <code lang="C#">
/// [Size(100, 200)]
/// public virtual SingleImage BackgroundImage { get; set; }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
public class SizeAttribute : ImageValidationAttribute, ISizeConstraint, IEquatable<SizeAttribute>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SizeAttribute" /> class.
    /// </summary>
    /// <param name="minimumWidth">The minimum width. Use 0 for unconstrained width</param>
    /// <param name="minimumHeight">The minimum height. Use 0 for unconstrained height</param>
    /// <param name="formFactor">A valid <see cref="FormFactor"/> identifying the image to be validated. Only applicable to <see cref="AdaptiveImage"/></param>
    public SizeAttribute(int minimumWidth, int minimumHeight, FormFactor formFactor)
    {
        // Zero means no limit on that side; negatives are refused when the attribute is built, so
        // a bad declaration fails on first reflection over the attribute.
        if (minimumWidth < 0 || minimumHeight < 0)
        {
            throw new ArgumentException("Both minimumWidth and minimumHeight must be integer values of zero or higher");
        }

        this.MinimumWidth = minimumWidth;
        this.MinimumHeight = minimumHeight;
        this.FormFactor = formFactor;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SizeAttribute" /> class.
    /// </summary>
    /// <param name="minimumWidth">The minimum width. Use 0 for unconstrained width</param>
    /// <param name="minimumHeight">The minimum height. Use 0 for unconstrained height</param>
    public SizeAttribute(int minimumWidth, int minimumHeight)
        : this(minimumWidth, minimumHeight, FormFactor.All)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SizeAttribute" /> class.
    /// </summary>
    /// <param name="minimumWidth">The minimum width. Use 0 for unconstrained width.</param>
    /// <param name="formFactor">A valid <see cref="FormFactor"/> identifying the image to be validated. Only applicable to <see cref="AdaptiveImage"/></param>
    public SizeAttribute(int minimumWidth, FormFactor formFactor)
        : this(minimumWidth, 0, formFactor)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SizeAttribute" /> class.
    /// </summary>
    /// <param name="minimumWidth">The minimum width. Use 0 for unconstrained width</param>
    public SizeAttribute(int minimumWidth)
        : this(minimumWidth, 0, FormFactor.All)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SizeAttribute" /> class that validates all form factors for an
    /// adaptive image's size using default unconstrained dimensions
    /// </summary>
    public SizeAttribute()
        : this(0, 0, FormFactor.All)
    {
    }

    /// <inheritdoc />
    public int MinimumWidth { get; set; }

    /// <inheritdoc />
    public int MinimumHeight { get; set; }

    /// <summary>
    /// Returns a <see cref="string" /> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="string" /> that represents this instance.</returns>
    public override string ToString()
    {
        // Gives text such as "100x200"; an unconstrained side shows as 0, so [Size(100)] gives
        // "100x0".
        return $"{this.MinimumWidth}x{this.MinimumHeight}";
    }

    /// <summary>
    /// Determines whether the specified <see cref="SizeAttribute" />, is equal to this instance.
    /// </summary>
    /// <param name="other">The <see cref="SizeAttribute" /> to compare with this instance.</param>
    /// <returns><c>true</c> if the specified <see cref="SizeAttribute" /> is equal to this instance; otherwise, <c>false</c>.</returns>
    public bool Equals(SizeAttribute other)
    {
        // Equal means the same width, height and form factor. Error messages and base attribute
        // state are not compared, and GetHashCode is not overridden to match.
        if (other == null)
        {
            return false;
        }

        // AllowMultiple is on, so one property can hold several sizes, for example one per form
        // factor; this comparison tells them apart.
        return this.MinimumWidth == other.MinimumWidth && this.MinimumHeight == other.MinimumHeight &&
               this.FormFactor == other.FormFactor;
    }
}
