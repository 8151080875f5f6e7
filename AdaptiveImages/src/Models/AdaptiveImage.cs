/*
 * Models a block made of three SingleImage form factors (large, medium and small) that editors
 * cannot create directly and that has its own JSON converters for both Newtonsoft and
 * System.Text.Json. The block counts as set only when all three parts report set, and two blocks
 * are equal when each pair of parts is equal.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;
#nullable enable

namespace AdaptiveImages.Models;

[ContentType(GUID =  ContentTypeGuid, AvailableInEditMode = false, GroupName = "AdaptiveImages", Order = 10000)]
[Newtonsoft.Json.JsonConverter(typeof(AdaptiveImages.Shell.Json.AdaptiveImageConverter))]
[System.Text.Json.Serialization.JsonConverter(typeof(AdaptiveImages.Shell.Json.Serialization.AdaptiveImageConverter))]
public class AdaptiveImage : BlockData, IEquatable<AdaptiveImage>
{
	internal const string ContentTypeGuid = "88f20953-0cec-4aab-a8f4-c164a49ca2c4";
	
	[Display(Order = 1)]
	public virtual SingleImage Large { get; set; } = new SingleImage();
	
	[Display(Order = 2)]
	public virtual SingleImage Medium { get; set; } = new SingleImage();

	[Display(Order = 3)]
	public virtual SingleImage Small { get; set; } = new SingleImage();

	public AdaptiveImage() { }
	/// <summary>
	/// Builds one SingleImage from the reference and assigns it to all three form factors, so a
	/// single image serves every size.
	/// </summary>
	public AdaptiveImage(ContentReference contentReference)
	{
		Medium = Small = new SingleImage(contentReference);
		Large = Medium;
	}

	/// <summary>
	/// Set only when all three form factors are set.
	/// </summary>
	public bool IsSet() => Large?.IsSet() == true && Medium?.IsSet() == true && Small?.IsSet() == true;

	#region Implementation

	public bool Equals(AdaptiveImage other)
	{
		if (other == null)
			return false;

		// A null part on the other instance makes the result false, even when the same part on
		// this instance is also null.
		return other.Small?.Equals(Small) == true //if small matches
		&& other.Medium?.Equals(Medium) == true //and if medium matches
		&& other.Large?.Equals(Large) == true; //and if large matches
	}

	#endregion
}
