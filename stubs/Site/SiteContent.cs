// The example site's content: one media image with real bytes, a start page with image properties,
// an image block such as the rich-text editor inserts, and a Swedish language branch of the page.
using System.Globalization;
using AdaptiveImages.Models;
using AdaptiveImages.TinyMce;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework.Blobs;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Site.Models;

namespace Site;

public static class SiteContent
{
    public static ContentReference StartPage { get; private set; }

    public static ContentReference Image { get; private set; }

    public static Guid ImageGuid { get; private set; }

    public static void Seed(IServiceProvider services)
    {
        var repository = services.GetRequiredService<IContentRepository>();

        var image = repository.GetDefault<ImageFile>(ContentReference.EmptyReference);
        image.Name = "Harbour";
        image.RouteSegment = "harbour.png";
        image.BinaryData = services.GetRequiredService<IBlobFactory>().CreateBlob(".png");
        image.BinaryData.Write(CreatePng(1600, 1000));
        Image = repository.Save(image, SaveAction.Publish);
        // Picture reads ImageGuid, so every Picture call below depends on the image being saved
        // and this value set first.
        ImageGuid = image.ContentGuid;

        var page = repository.GetDefault<StartPage>(ContentReference.EmptyReference);
        page.Name = "Start";
        page.Hero = new AdaptiveImage
        {
            Large = Picture("Harbour at dusk", 0, 50, 1600, 950),
            Medium = Picture("Harbour at dusk"),
            Small = Picture("Harbour at dusk")
        };
        page.Teaser = Picture("Boats in the harbour");
        page.Teaser.FocalPointX = 0.7;
        page.Teaser.FocalPointY = 0.4;
        page.MainBody = new XhtmlString("<p>Welcome to the harbour.</p>");
        page.Gallery = new List<GalleryItem> { new GalleryItem { Image = Picture("Harbour") } };
        StartPage = repository.Save(page, SaveAction.Publish);

        var folder = services.GetRequiredService<ContentAssetHelper>().GetOrCreateAssetFolder(StartPage);
        var block = repository.GetDefault<TinyMceAdaptiveImage>(folder.ContentLink);
        block.AdaptiveImage = new AdaptiveImage { Large = Picture("Harbour"), Medium = Picture("Harbour"), Small = Picture("Harbour") };
        ((IContent)block).Name = "Image: Harbour";
        // The block's asset folder belongs to the saved page. The page is therefore saved once
        // before the block, then saved again as a writable clone holding the block's reference.
        page = (StartPage)repository.Get<StartPage>(StartPage).CreateWritableClone();
        page.InlineImage = repository.Save((IContent)block, SaveAction.Publish);
        repository.Save(page, SaveAction.Publish);

        // Hero keeps its own alternate texts and takes the master's images; Teaser keeps its own
        // image and takes the master's alternate text (see the CultureSpecificImage attributes).
        var swedish = repository.CreateLanguageBranch<StartPage>(StartPage, CultureInfo.GetCultureInfo("sv"));
        swedish.Name = "Start (sv)";
        swedish.Hero = new AdaptiveImage
        {
            Large = Picture("Hamnen i skymningen", 0, 0, 1600, 900),
            Medium = Picture("Hamnen i skymningen"),
            Small = Picture("Hamnen i skymningen")
        };
        swedish.Teaser = Picture("Båtar i hamnen", 300, 100, 1100, 900);
        repository.Save(swedish, SaveAction.Publish);
    }

    /// <summary>
    /// The seeded image as the editor picks it, with an optional crop.
    /// </summary>
    public static SingleImage Picture(string alternateText, int? left = null, int? top = null, int? right = null, int? bottom = null) => new SingleImage
    {
        Id = ImageGuid.ToString(),
        Provider = "optimizely",
        Filename = "harbour.png",
        Width = 1600,
        Height = 1000,
        AlternateText = alternateText,
        Left = left,
        Top = top,
        Right = right,
        Bottom = bottom
    };

    private static byte[] CreatePng(int width, int height)
    {
        using var picture = new Image<Rgb24>(width, height);
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
            picture[x, y] = new Rgb24((byte)(255 * x / width), (byte)(255 * y / height), 128);
        using var stream = new MemoryStream();
        picture.SaveAsPng(stream);
        return stream.ToArray();
    }
}
