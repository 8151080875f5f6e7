/*
 * Runs the add-on's features through HTTP against the shared site and checks rendered HTML, served
 * images, JSON stores, admin pages, editor metadata and log output. Most tests fetch "/" or a JSON
 * endpoint and pick pieces out with regular expressions: Section returns the inner HTML of a
 * section by id, and Count counts literal occurrences. The roles of each request are chosen
 * through the fixture's client. The site and its media are shared by all tests, so the test that
 * renames the media restores the old name in a finally block.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Core;
using AdaptiveImages.TinyMce;
using Microsoft.Extensions.DependencyInjection;
using Site;
using Xunit;

namespace AdaptiveImages.Tests;

/// <summary>
/// The jobs of the add-on as the example site serves them.
/// </summary>
[Collection(SiteCollection.Name)]
public class SiteTests(SiteFixture site)
{
    /// <summary>
    /// The default Guid format, with hyphens, is the form the site puts into image URLs.
    /// </summary>
    private static string ImageId => SiteContent.ImageGuid.ToString();

    /// <summary>
    /// The lazy group with Singleline matches across newlines up to the first closing tag, so for
    /// "&lt;section id=\"a\"&gt;x&lt;/section&gt;" it returns "x". When the section is missing, the
    /// failed match yields an empty string, not null.
    /// </summary>
    internal static string Section(string html, string id) => Regex.Match(html, $"<section id=\"{id}\">(.*?)</section>", RegexOptions.Singleline).Groups[1].Value;

    /// <summary>
    /// Escaping makes characters such as "(" or "?" match literally. Matches do not overlap.
    /// </summary>
    private static int Count(string html, string text) => Regex.Matches(html, Regex.Escape(text)).Count;

    [Fact]
    public async Task ThePageRendersItsSingleImageAndItsAdaptiveImageAsAPicture()
    {
        var html = await site.Client().GetStringAsync("/");

        var single = Section(html, "single");
        Assert.Contains("alt=\"Boats in the harbour\"", single);
        Assert.Contains("width=\"300\"", single);
        Assert.Contains("width=\"1023\"", Section(html, "medium"));

        var adaptive = Section(html, "adaptive");
        Assert.StartsWith("<picture>", adaptive);
        Assert.Equal(2, Count(adaptive, "<source "));
        Assert.Contains("media=\"(min-width: 1024px)\"", adaptive);
        Assert.Contains("media=\"(min-width: 768px) and (max-width: 1023px)\"", adaptive);
        Assert.Equal(1, Count(adaptive, "<img "));
    }

    [Fact]
    public async Task TheBlockComponentsRenderWithThePagesOptions()
    {
        var html = await site.Client().GetStringAsync("/");

        var block = Section(html, "block");
        // Carriage returns are removed so the line break inside the tag matches on both newline
        // conventions.
        Assert.Contains("<picture\n class=\"hero\">", block.Replace("\r", ""));
        Assert.Contains("media=\"(min-width: 1200px)\"", block);
        Assert.Contains("media=\"(min-width: 600px) and (max-width: 1199px)\"", block);
        Assert.Contains("class=\"hero-image\" alt=\"Hero from the block\" loading=\"lazy\"", block);
        // The page's quality option of 70 must appear in exactly three URLs of the block.
        Assert.Equal(3, Count(block, "quality=70"));

        var inline = Section(html, "tinymce");
        Assert.StartsWith("<picture>", inline);
        Assert.Contains("alt=\"Harbour\"", inline);
    }

    [Fact]
    public async Task EveryImageUrlOfThePageAnswersWithTheCroppedAndResizedImage()
    {
        var client = site.Client();
        var html = await client.GetStringAsync("/");
        // Only URLs under /AdaptiveImages/ are taken. HtmlDecode turns "&amp;" back into "&" so
        // the query can be requested and parsed, and Distinct fetches each URL once.
        var urls = Regex.Matches(html, "(?:src|srcset)=\"(/AdaptiveImages/[^\"]+)\"").Select(x => WebUtility.HtmlDecode(x.Groups[1].Value)).Distinct().ToList();

        Assert.True(urls.Count >= 8);
        foreach (var url in urls)
        {
            var image = SixLabors.ImageSharp.Image.Identify(await client.GetByteArrayAsync(url));
            // A URL without a width parameter must return the full 1600-pixel width of the media;
            // with "width=768" the test accepts 767 or 768.
            var width = Regex.Match(url, "[?&]width=(\\d+)");
            // Resizing keeps the aspect ratio, which may round the width down by one pixel.
            var expected = width.Success ? int.Parse(width.Groups[1].Value) : 1600;
            Assert.InRange(image.Width, expected - 1, expected);
        }

        // The first src in the single section is the teaser, which must come back square at 300 by
        // 300 pixels.
        var teaser = Regex.Match(Section(html, "single"), "src=\"([^\"]+)\"").Groups[1].Value;
        var teaserImage = SixLabors.ImageSharp.Image.Identify(await client.GetByteArrayAsync(WebUtility.HtmlDecode(teaser)));
        Assert.Equal((300, 300), (teaserImage.Width, teaserImage.Height));
    }

    [Fact]
    public async Task TheStoresAnswerSettingsAndImageUrls()
    {
        var client = site.Client();

        var settings = JsonDocument.Parse(await client.GetStringAsync("/stores/settings")).RootElement;
        Assert.True(settings.GetProperty("enabled").GetBoolean());
        Assert.Equal("optimizely", settings.GetProperty("cmsProvider").GetString());
        Assert.Equal(1024, settings.GetProperty("imageWidthBreakpoints").GetProperty("large").GetInt32());

        // Local and non-local URLs must both start under the provider and image id and serve an
        // image 200 pixels wide.
        foreach (var local in new[] { true, false })
        {
            var answer = JsonDocument.Parse(await client.GetStringAsync($"/stores/imageurl?provider=optimizely&imageId={ImageId}&width=200&local={local}")).RootElement;
            var url = answer.GetProperty("url").GetString();
            Assert.StartsWith($"/AdaptiveImages/optimizely/{ImageId}/", url);
            Assert.Equal(200, SixLabors.ImageSharp.Image.Identify(await client.GetByteArrayAsync(url)).Width);
        }
    }

    [Fact]
    public async Task TheMetadataStoreReadsAndRenamesTheMedia()
    {
        var client = site.Client();
        var url = $"/stores/imagemetadata?provider=optimizely&imageId={ImageId}";

        var metadata = JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
        Assert.Equal(("Harbour", 1600), (metadata.GetProperty("name").GetString(), metadata.GetProperty("width").GetInt32()));

        // Other tests expect the name "Harbour" and the file name "harbour.png", so the finally
        // block restores both even if an assert fails.
        try
        {
            var renamed = await client.PutAsJsonAsync("/stores/imagemetadata", new { metadata = new { id = ImageId, provider = "optimizely", name = "Old harbour", filename = "old-harbour.png" } });
            Assert.Equal("Old harbour", JsonDocument.Parse(await renamed.Content.ReadAsStringAsync()).RootElement.GetProperty("name").GetString());
            Assert.Equal("old-harbour.png", JsonDocument.Parse(await client.GetStringAsync(url)).RootElement.GetProperty("filename").GetString());
        }
        finally
        {
            await client.PutAsJsonAsync("/stores/imagemetadata", new { metadata = new { id = ImageId, provider = "optimizely", name = "Harbour", filename = "harbour.png" } });
        }
    }

    [Fact]
    public async Task TheContentStoreCreatesAnImageBlockInTheOwnersAssetFolderForEditorsOnly()
    {
        var dto = new { ownerContentId = SiteContent.StartPage.ID, provider = "optimizely", imageId = ImageId, width = 1600, height = 1000, name = "Harbour", filename = "harbour.png" };

        // Without roles the store answers 401. With the editor role the body is the new content id
        // as a plain integer.
        Assert.Equal(HttpStatusCode.Unauthorized, (await site.Client().PostAsJsonAsync("/stores/content", dto)).StatusCode);

        var response = await site.Client("CmsEditors").PostAsJsonAsync("/stores/content", dto);
        var id = int.Parse(await response.Content.ReadAsStringAsync());
        var repository = site.Services.GetRequiredService<IContentRepository>();
        var block = repository.Get<TinyMceAdaptiveImage>(new ContentReference(id));
        // The block must be created in the start page's asset folder, so its parent link is
        // compared with that folder.
        var folder = site.Services.GetRequiredService<ContentAssetHelper>().GetOrCreateAssetFolder(SiteContent.StartPage);

        Assert.Equal("Image: Harbour (harbour.png)", ((IContent)block).Name);
        Assert.Equal(folder.ContentLink, ((IContent)block).ParentLink);
        // The image of the request goes into the Small form factor, and that is enough for IsSet
        // to be true.
        Assert.Equal(ImageId, block.AdaptiveImage.Small.Id);
        Assert.True(block.AdaptiveImage.IsSet());
    }

    [Fact]
    public async Task TheAdminPagesAnswerAdminsOnly()
    {
        var admin = site.Client("CmsAdmins");

        var providers = await admin.GetStringAsync("/AdaptiveImages/Admin/Providers");
        Assert.Contains("<code>optimizely</code>", providers);
        Assert.Contains("<code>episerver</code>", providers);
        Assert.Contains("<a href=\"/AdaptiveImages/Admin/Configuration\">Configuration</a>", providers);
        // The large breakpoint of 1024 is shown with a thousands separator.
        Assert.Contains("<code>1,024 px</code>", await admin.GetStringAsync("/AdaptiveImages/Admin/Configuration"));

        var usages = await admin.GetStringAsync($"/AdaptiveImages/Admin/Usages?provider=optimizely&imageId={ImageId}");
        Assert.Contains(">Start</a>", usages);
        Assert.Contains("<code>Hero</code>", usages);
        Assert.Contains("<code>Teaser</code>", usages);

        // Anonymous callers get 401 and editors get 403, so only the admin role can open these
        // pages.
        Assert.Equal(HttpStatusCode.Unauthorized, (await site.Client().GetAsync("/AdaptiveImages/Admin/Providers")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await site.Client("CmsEditors").GetAsync("/AdaptiveImages/Admin/Providers")).StatusCode);
    }

    [Fact]
    public async Task TheInitializationModuleHidesTheMediaWidgetAndCallsHomeToARefusal()
    {
        var widget = JsonDocument.Parse(await site.Client().GetStringAsync("/shell/widget")).RootElement;
        Assert.Equal(new[] { "none" }, widget.GetProperty("allowedRoles").EnumerateArray().Select(x => x.GetString()));

        // The call home runs in the background. The loop polls up to 50 times at 100 ms, about
        // five seconds, and stops as soon as a refusal is logged; the assert then checks the full
        // message.
        for (var i = 0; i < 50 && !Logged("answered 403"); i++)
            await Task.Delay(100);
        Assert.True(Logged("answered 403: No licence for this installation"));
    }

    private bool Logged(string text)
    {
        lock (site.Log)
            return site.Log.Any(x => x.Contains(text));
    }

    [Fact]
    public async Task TheSwedishBranchTakesImagesOrAltTextsFromTheMasterAsCultureSpecificImageSays()
    {
        var images = JsonDocument.Parse(await site.Client().GetStringAsync("/page/images?lang=sv")).RootElement;

        var large = images.GetProperty("hero").GetProperty("large");
        // The Swedish hero keeps a Swedish alt text with top 50, while the teaser's alt text is
        // the English one from the master.
        Assert.Equal(50, large.GetProperty("top").GetDouble());
        Assert.Equal("Hamnen i skymningen", large.GetProperty("alternateText").GetString());

        var teaser = images.GetProperty("teaser");
        Assert.Equal(300, teaser.GetProperty("left").GetDouble());
        Assert.Equal("Boats in the harbour", teaser.GetProperty("alternateText").GetString());
    }

    [Fact]
    public async Task SavingRefusesATooSmallCropOrAMissingAltTextWithTheLocalizedMessage()
    {
        var client = site.Client();

        // The crop from 0 to 100 is only 100 pixels wide, below the teaser minimum of 300, so
        // saving is refused with 400.
        var tooSmall = await client.PostAsJsonAsync("/page/save", new { teaser = new { id = ImageId, provider = "optimizely", width = 1600, height = 1000, alternateText = "Boats", left = 0, top = 0, right = 100, bottom = 100 } });
        Assert.Equal(HttpStatusCode.BadRequest, tooSmall.StatusCode);
        Assert.Contains("The cropped image must be at least 300 pixels wide.", await tooSmall.Content.ReadAsStringAsync());

        // A teaser without alternateText is refused with the required-alt-text message.
        var noAltText = await client.PostAsJsonAsync("/page/save", new { teaser = new { id = ImageId, provider = "optimizely", width = 1600, height = 1000 } });
        Assert.Equal(HttpStatusCode.BadRequest, noAltText.StatusCode);
        Assert.Contains("Alternate text is required for Teaser image.", await noAltText.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheMenuShowsEachHelpLinkToItsRole()
    {
        // A local function that fetches the menu with the given roles and returns its paths.
        async Task<string[]> Paths(string roles) => JsonDocument.Parse(await site.Client(roles).GetStringAsync("/shell/menu")).RootElement
            .EnumerateArray().Select(x => x.GetProperty("path").GetString()).ToArray();

        Assert.Equal(new[] { "/global/help/adaptiveimages-editors" }, await Paths("CmsEditors"));
        Assert.Equal(new[] { "/global/help/adaptiveimages-developers" }, await Paths("CmsAdmins"));
        // Without roles the menu is empty.
        Assert.Empty(await Paths(null));
    }

    [Fact]
    public async Task TheEditorMetadataComesFromTheAddonsDescriptors()
    {
        var client = site.Client();
        // The property argument may carry a query string, as in "Teaser?lang=sv".
        async Task<JsonElement> Metadata(string property) => JsonDocument.Parse(await client.GetStringAsync($"/shell/metadata/{property}")).RootElement;

        var teaser = await Metadata("Teaser");
        Assert.Equal("adaptiveimages/widget/editors/singleimage/SingleImageEditor", teaser.GetProperty("clientEditingClass").GetString());
        Assert.Equal(300, teaser.GetProperty("customEditorSettings").GetProperty("minimum_width").GetInt32());
        Assert.True(teaser.GetProperty("customEditorSettings").GetProperty("required_alternateText").GetBoolean());

        var swedishTeaser = (await Metadata("Teaser?lang=sv")).GetProperty("customEditorSettings");
        Assert.True(swedishTeaser.GetProperty("readonly_alternateText").GetBoolean());
        // The master value arrives as a JSON string, so the English alt text is searched for
        // inside that string.
        Assert.Contains("\"alternateText\":\"Boats in the harbour\"", swedishTeaser.GetProperty("master_language_value").GetString());

        var body = (await Metadata("MainBody")).GetProperty("editorConfiguration").GetProperty("AllowedDndTypes");
        Assert.Equal(new[] { "link", "image", "adaptiveimage" }, body.EnumerateArray().Select(x => x.GetString()));

        var gallery = (await Metadata("Gallery")).GetProperty("customEditorSettings");
        Assert.Equal("Image", gallery.GetProperty("imageproperties")[0].GetString());
        // The Image constraint of the gallery has a horizontal proportion of 4.
        Assert.Equal(4, gallery.GetProperty("constraints").GetProperty("Image").GetProperty("proportions").GetProperty("x").GetInt32());
    }
}
