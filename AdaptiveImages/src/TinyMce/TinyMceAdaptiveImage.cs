using System.ComponentModel.DataAnnotations;
using AdaptiveImages.Models;
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace AdaptiveImages.TinyMce;

/// <summary>
/// The TinyMce AdaptiveImage <see cref="BlockData" />, which can be inserted into <see cref="ContentArea" />s or inline within any <see cref="XhtmlString" />. An instance of this block is also rendered by <see cref="TinyMceAdaptiveImageController" />, creating the view displaying <see cref="AdaptiveImage" />.
/// </summary>
[ContentType(GUID = "084d5e4f-4885-45bf-93de-9c0ea56116a9", AvailableInEditMode = false, GroupName = "AdaptiveImages")]
public class TinyMceAdaptiveImage : BlockData, ITinyMceAdaptiveImage
{
    /// <summary>
    /// The name of the UIHint for configuring how an <see cref="AdaptiveImage" /> is rendered in TinyMce.
    /// </summary>
    public const string UIHint = "TinyMceAdaptiveImage";

    /// <inheritdoc />
    [UIHint(UIHint)]
    public virtual AdaptiveImage AdaptiveImage { get; set; } = new();
}
