/*
 * Round-trips SingleImage and AdaptiveImage through System.Text.Json and Newtonsoft and compares
 * them with Equals, so a value that a converter drops or changes fails the test. The images are
 * built from SiteContent.Picture, so they carry the seeded image's id.
 */
using AdaptiveImages.Models;
using Newtonsoft.Json;
using Site;
using Xunit;

namespace AdaptiveImages.Tests;

/// <summary>
/// Both JSON libraries round-trip images through the add-on's converters; the Newtonsoft one reads
/// through the CMS's block converter, so it needs the site's services.
/// </summary>
[Collection(SiteCollection.Name)]
public class JsonTests(SiteFixture site)
{
    /// <summary>
    /// Adds a crop and a focal point to what Picture sets, so the round trip covers every optional
    /// value as well.
    /// </summary>
    private static SingleImage CroppedWithFocalPoint()
    {
        var image = SiteContent.Picture("Harbour", 100, 50, 900, 650);
        image.FocalPointX = 0.25;
        image.FocalPointY = 0.5;
        return image;
    }

    [Fact]
    public void SystemTextJsonRoundTripsBothModels()
    {
        var single = CroppedWithFocalPoint();
        var adaptive = new AdaptiveImage { Large = CroppedWithFocalPoint(), Medium = SiteContent.Picture("Medium"), Small = SiteContent.Picture("Small") };

        // Equals compares the images by value; the deserialized object is always a new instance.
        Assert.True(single.Equals(System.Text.Json.JsonSerializer.Deserialize<SingleImage>(System.Text.Json.JsonSerializer.Serialize(single))));
        Assert.True(adaptive.Equals(System.Text.Json.JsonSerializer.Deserialize<AdaptiveImage>(System.Text.Json.JsonSerializer.Serialize(adaptive))));

        // Nested in an array, each image is read up to its own end.
        var singles = System.Text.Json.JsonSerializer.Deserialize<SingleImage[]>(System.Text.Json.JsonSerializer.Serialize(new[] { single, SiteContent.Picture("Second") }));
        // The first alternate text comes from the cropped image and the second from
        // Picture("Second"). If a reader overran its object, the order or count here would break.
        Assert.Equal(new[] { "Harbour", "Second" }, singles.Select(x => x.AlternateText));
        var adaptives = System.Text.Json.JsonSerializer.Deserialize<AdaptiveImage[]>(System.Text.Json.JsonSerializer.Serialize(new[] { adaptive, adaptive }));
        // The second element is the one read straight after another adaptive image, so it is the
        // one that would suffer from an overrun.
        Assert.True(adaptives.Length == 2 && adaptive.Equals(adaptives[1]));
    }

    [Fact]
    public void NewtonsoftRoundTripsBothModels()
    {
        // Touching the fixture's services first makes sure the site is built before any Newtonsoft
        // read, because that read goes through the CMS converter.
        Assert.NotNull(site.Services);
        var single = CroppedWithFocalPoint();
        var adaptive = new AdaptiveImage { Large = CroppedWithFocalPoint(), Medium = SiteContent.Picture("Medium"), Small = SiteContent.Picture("Small") };

        // ToJson writes camelCase property names and the focal point as a plain number.
        Assert.Contains("\"focalPointX\":0.25", single.ToJson());
        Assert.True(single.Equals(JsonConvert.DeserializeObject<SingleImage>(single.ToJson())));
        // The indented form reads back equal, so the reader does not depend on compact output.
        Assert.True(adaptive.Equals(JsonConvert.DeserializeObject<AdaptiveImage>(adaptive.ToJson(Formatting.Indented))));
    }
}
