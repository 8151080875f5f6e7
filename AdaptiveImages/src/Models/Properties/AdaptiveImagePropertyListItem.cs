/*
 * Obsolete base for list items that carries a single AdaptiveImage property named Image, shown at
 * display order 100.
 */
using System;
using System.ComponentModel.DataAnnotations;
#nullable enable
namespace AdaptiveImages.Models.Properties;

[Obsolete("This base class is no longer needed. It can be replaced for existing POCO classes by adding a property called Image of type AdaptiveImage.")]
public abstract class AdaptiveImagePropertyListItem
{
	[Display(Order = 100)]
	public virtual AdaptiveImage Image { get; set; } = null!;
}
