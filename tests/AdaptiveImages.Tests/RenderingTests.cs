/*
 * Checks how ImageRenderSettings turns proportions, crops, resizes and crop-to-width into an
 * output size and a crop kept in source pixels. Also covers when CropSettings counts as cutting
 * anything, and how DefaultSizeResolver picks a target width.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Rendering;
using AdaptiveImages.Validation;
using Xunit;

namespace AdaptiveImages.Tests;

public class RenderingTests
{
    /// <summary>
    /// Builds an uncropped test image under the "test" provider; it is internal so other tests can
    /// reuse it.
    /// </summary>
    internal static SingleImage Image(int width, int height) => new SingleImage { Id = "image", Provider = "test", Width = width, Height = height };

    private static (int, int) Size(ImageRenderSettings settings) => (settings.Dimensions.Width, settings.Dimensions.Height);

    [Fact]
    public void ProportionsCropTheImageAndAResizeKeepsThem()
    {
        // 1:1 on a 1000×500 image is limited by its height, giving a 500×500 crop. A resize to 250
        // keeps the square.
        var settings = new ImageRenderSettings(Image(1000, 500), new Proportions(1, 1));

        Assert.True(settings.Cropped);
        Assert.Equal((500, 500), Size(settings));
        Assert.Equal((250, 250), Size(settings.ResizeToWidth(250)));
    }

    [Fact]
    public void CropToSizeCutsTheSourceToThatSize()
    {
        // Here the crop and the output both take the requested 400×300.
        var settings = new ImageRenderSettings(Image(1000, 800), new Dimensions { Width = 400, Height = 300 });

        Assert.Equal((400, 300), Size(settings));
        Assert.Equal((400, 300), (settings.Cropping.Width, settings.Cropping.Height));
    }

    [Fact]
    public void ACropAfterAResizeIsKeptInSourcePixels()
    {
        // The resize halves 1000×800 to 500×400. A width of 200 in output pixels is 400 source
        // pixels, so Right is 400 and the output is 200×400.
        var settings = new ImageRenderSettings(Image(1000, 800)).ResizeToWidth(500).CropToWidth(200);

        Assert.Equal((200, 400), Size(settings));
        Assert.Equal(400, settings.Cropping.Right);
    }

    [Fact]
    public void APartialCropKeepsTheOtherEdgesOfTheEarlierCrop()
    {
        var settings = new ImageRenderSettings(Image(1000, 800), new CropSettings { Left = 100, Top = 100, Right = 700, Bottom = 500 });

        // Only Right is given, so the earlier Left, Top and Bottom remain.
        settings.Crop(new CropSettings { Right = 600 });

        Assert.Equal((100, 100, 600, 500), (settings.Cropping.Left, settings.Cropping.Top, settings.Cropping.Right, settings.Cropping.Bottom));
    }

    [Fact]
    public void TheEditorsCropIsTweakedToProportionsAroundItsCentre()
    {
        var image = Image(1000, 800);
        image.Left = 100;
        image.Top = 100;
        image.Right = 700;
        image.Bottom = 500;

        // The 600×400 crop is centred at x 400. Cut to 1:1 at its own height of 400, it spans 200
        // to 600, with Top and Bottom unchanged.
        var settings = new ImageRenderSettings(image, new Proportions(1, 1), image.GetCropSettings());

        Assert.Equal((200, 100, 600, 500), (settings.Cropping.Left, settings.Cropping.Top, settings.Cropping.Right, settings.Cropping.Bottom));
        Assert.Equal((400, 400), Size(settings));
    }

    [Fact]
    public void CropSettingsAffectAnImageOnlyWhenTheyCutSomethingOff()
    {
        var image = Image(1000, 800);

        // Edges at the image's own bounds cut nothing. Right and Bottom of 0 count as unset, not
        // as an empty crop.
        Assert.False(new CropSettings { Left = 0, Top = 0, Right = 1000, Bottom = 800 }.WouldAffectImage(image));
        Assert.False(new CropSettings { Right = 0, Bottom = 0 }.WouldAffectImage(image));
        // A Right of 999 removes one column, and a Top of 1 removes one row.
        Assert.True(new CropSettings { Right = 999 }.WouldAffectImage(image));
        Assert.True(new CropSettings { Top = 1 }.WouldAffectImage(image));

        var freeForm = new CropSettings { Left = 10, Right = 110, Bottom = 50 };
        // A parameterless ProportionsAttribute leaves every edge as it was.
        freeForm.TweakTo(new ProportionsAttribute());
        Assert.Equal((10, 110, 50), (freeForm.Left, freeForm.Right, freeForm.Bottom));
    }

    [Fact]
    public void TheSizeResolverCapsWidthsAndHonoursSizeConstraintsWhenAsked()
    {
        var addonSettings = new AddonSettings { MaxWidth = 1600 };
        var ignoring = new DefaultSizeResolver(null, null, addonSettings);
        var honouring = new DefaultSizeResolver(null, false, addonSettings);

        // The resolver has no resize and no size attribute, so the 1024 passed in is used.
        Assert.Equal(1024, ignoring.GetTargetWidth(new ImageRenderSettings(Image(2000, 1000)), null, 1024));
        // An explicit resize to 1200 comes before the 1024 passed in.
        Assert.Equal(1200, ignoring.GetTargetWidth(new ImageRenderSettings(Image(2000, 1000)).ResizeToWidth(1200), null, 1024));
        // This resolver ignores the size attribute, and with no width passed in, the 2000-pixel
        // source is capped at MaxWidth 1600.
        Assert.Equal(1600, ignoring.GetTargetWidth(new ImageRenderSettings(Image(2000, 1000)), new SizeAttribute(500, 0), null));
        Assert.Equal(500, honouring.GetTargetWidth(new ImageRenderSettings(Image(2000, 1000)), new SizeAttribute(500, 0), 1024));
        // A height of 300 on a 2:1 source gives a width of 600.
        Assert.Equal(600, honouring.GetTargetWidth(new ImageRenderSettings(Image(2000, 1000)), new SizeAttribute(0, 300), 1024));
    }
}
