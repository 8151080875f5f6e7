using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Providers;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.ServiceLocation;
using System;
#nullable enable

namespace AdaptiveImages.Models;

/// <summary>
/// One image of an image provider, with the editor's crop, focal point and alternate text. Crop
/// edges are pixel coordinates of the source image; focal points are fractions from 0 to 1.
/// </summary>
[ContentType(GUID = ContentTypeGuid, AvailableInEditMode = false, GroupName = "AdaptiveImages", Order = 10010)]
[Newtonsoft.Json.JsonConverter(typeof(AdaptiveImages.Shell.Json.SingleImageConverter))]
[System.Text.Json.Serialization.JsonConverter(typeof(AdaptiveImages.Shell.Json.Serialization.SingleImageConverter))]
public class SingleImage : BlockData, IEquatable<SingleImage>
{
	/// <summary>
	/// Must stay fixed; the CMS matches the stored content type by this GUID.
	/// </summary>
	internal const string ContentTypeGuid = "bb4ba9aa-aa76-4167-91af-9e1f297076fb";

	public virtual string? Id { get; set; }

	public virtual string? Provider { get; set; }

	public virtual string? Filename { get; set; }

	public virtual string? AlternateText { get; set; }

	public virtual int Width { get; set; }

	public virtual int Height { get; set; }

	public virtual double? Left { get; set; }

	public virtual double? Top { get; set; }

	public virtual double? Right { get; set; }

	public virtual double? Bottom { get; set; }

	public virtual double? FocalPointX { get; set; }

	public virtual double? FocalPointY { get; set; }

	public SingleImage() { }

	/// <summary>
	/// An image of the CMS's own image provider, filled from that provider's metadata for the
	/// content.
	/// </summary>
	public SingleImage(ContentReference contentReference)
	{
		var addonSettings = ServiceLocator.Current.GetInstance<IAddonSettings>();
		var provider = ImageProviderFactory.Instance.Resolve(addonSettings.CmsImageProviderName)
			?? throw new AdaptiveImagesException($"No image provider called '{addonSettings.CmsImageProviderName}' is registered");
		var content = ServiceLocator.Current.GetInstance<IContentLoader>().Get<IContent>(contentReference);
		var asset = provider.GetAsync(content.ContentGuid.ToString()).GetAwaiter().GetResult();

		Id = asset.Id;
		Provider = asset.Provider;
		Filename = asset.Filename;
		Width = asset.Width;
		Height = asset.Height;
	}

	/// <summary>
	/// An image is set when it names both an image and its provider.
	/// </summary>
	public bool IsSet() => !string.IsNullOrWhiteSpace(Id) && !string.IsNullOrWhiteSpace(Provider);

	/// <summary>
	/// The editor's stored crop, rounded to whole pixels.
	/// </summary>
	public CropSettings GetCropSettings()
	{
		var cropSettings = new CropSettings
		{
			Left = ToPixels(Left),
			Top = ToPixels(Top),
			Right = ToPixels(Right),
			Bottom = ToPixels(Bottom)
		};
		cropSettings.ExplicitCoordinates = cropSettings.HasValue;
		return cropSettings;
	}

	public bool HasFocalPoint() => FocalPointX.HasValue || FocalPointY.HasValue;

	public bool IsCropped() => GetCropSettings().WouldAffectImage(this);

	public bool Equals(SingleImage? other)
	{
		return other != null
			&& Id == other.Id && Provider == other.Provider && Filename == other.Filename && AlternateText == other.AlternateText
			&& Width == other.Width && Height == other.Height
			&& Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom
			&& FocalPointX == other.FocalPointX && FocalPointY == other.FocalPointY;
	}

	private static int? ToPixels(double? value) => value.HasValue ? (int)Math.Round(value.Value, MidpointRounding.AwayFromZero) : null;
}
