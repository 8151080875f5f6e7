// Page type of the example site: one adaptive image, one single image and an image list.
using System.ComponentModel.DataAnnotations;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace Site.Models;

[ContentType(GUID = "5d3c5f0e-4d7a-4a51-9a55-2f8a4ab1c001", DisplayName = "Start page")]
public class StartPage : PageData
{
    [Display(Name = "Hero image")]
    [Size(400, 200, FormFactor.Large)]
    [Proportions(16, 9, FormFactor.Large)]
    [RequiredImage]
    [CultureSpecificImage(AlternateText = true)]
    public virtual AdaptiveImage Hero { get; set; } = new AdaptiveImage();

    [Display(Name = "Teaser image")]
    [Size(300, 300)]
    [Proportions(1, 1)]
    [RequiredImage(AlternateText = true)]
    [CultureSpecificImage(Images = true)]
    public virtual SingleImage Teaser { get; set; } = new SingleImage();

    public virtual XhtmlString MainBody { get; set; }

    public virtual IList<GalleryItem> Gallery { get; set; }

    /// <summary>
    /// An image block such as the rich-text editor inserts.
    /// </summary>
    public virtual ContentReference InlineImage { get; set; }
}

public class GalleryItem
{
    [Proportions(4, 3)]
    [Size(200, 150)]
    public virtual SingleImage Image { get; set; }
}
