/*
 * Runs each test against the shared example site through its HTTP client, with image URLs from
 * ImageRenderSettings.GetUrl, and inspects the disk cache under the fixture's CachePath. The site
 * and its cache folder belong to the collection's fixture, so files cached by one test can still
 * be present in the next. CachedFiles therefore counts only files whose names start with the
 * seeded image's id.
 */
using System.Net;
using AdaptiveImages.Cache;
using AdaptiveImages.Core;
using AdaptiveImages.Initialization;
using AdaptiveImages.Providers;
using AdaptiveImages.Rendering;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Site;
using Xunit;

namespace AdaptiveImages.Tests;

/// <summary>
/// The image delivery and its disk cache, with URLs built by the add-on's registered URL builder.
/// </summary>
[Collection(SiteCollection.Name)]
public class DeliveryTests(SiteFixture site)
{
    /// <summary>
    /// The seeded media's GUID, which begins the names of that image's cached files in the
    /// optimizely folder.
    /// </summary>
    private static string ImageId => SiteContent.ImageGuid.ToString();

    /// <summary>
    /// A folder that does not exist yet gives an empty array instead of throwing, so Assert.Empty
    /// holds before anything was ever cached.
    /// </summary>
    private string[] CachedFiles()
    {
        var folder = Path.Combine(site.CachePath, "optimizely");
        return Directory.Exists(folder) ? Directory.GetFiles(folder, ImageId + "_*") : Array.Empty<string>();
    }

    [Fact]
    public async Task ACroppedResizedImageIsServedAtThoseDimensionsCachedAndThenServedFromTheCache()
    {
        // With no crop of its own, the 1600×1000 seed cut to 1:1 becomes 1000×1000, and a width of
        // 240 then gives 240×240.
        var url = new ImageRenderSettings(SiteContent.Picture("Harbour"), new Proportions(1, 1)).ResizeToWidth(240).GetUrl();
        var client = site.Client();

        var response = await client.GetAsync(url);
        Assert.Equal("image/png", response.Content.Headers.ContentType?.MediaType);
        var image = Image.Identify(await response.Content.ReadAsByteArrayAsync());
        Assert.Equal((240, 240), (image.Width, image.Height));

        // The cached variant's file name carries its width as "_w-240_". Overwriting it with a 7×7
        // PNG and getting width 7 back shows that the second request was served from the file, not
        // rendered again.
        var cached = Assert.Single(CachedFiles(), x => x.Contains("_w-240_"));
        using (var marker = new Image<Rgb24>(7, 7))
            await marker.SaveAsPngAsync(cached);
        Assert.Equal(7, Image.Identify(await client.GetByteArrayAsync(url)).Width);
    }

    [Fact]
    public async Task AUrlWhoseWidthWasChangedIsRefused()
    {
        // The edit below depends on the URL holding the width as the text "width=320". Without
        // that text, Replace would change nothing and the request would not get 403.
        var url = new ImageRenderSettings(SiteContent.Picture("Harbour")).ResizeToWidth(320).GetUrl();

        Assert.Equal(HttpStatusCode.OK, (await site.Client().GetAsync(url)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await site.Client().GetAsync(url.Replace("width=320", "width=3200"))).StatusCode);
    }

    [Fact]
    public async Task TheAdminCacheDeleteRemovesEveryCachedVersionOfTheImage()
    {
        // Serving any variant of the seed puts at least one file in the cache, so the checks below
        // have something to delete.
        await site.Client().GetAsync(new ImageRenderSettings(SiteContent.Picture("Harbour")).ResizeToWidth(100).GetUrl());
        Assert.NotEmpty(CachedFiles());
        var delete = $"/AdaptiveImages/Admin/Cache/Delete?provider=optimizely&imageId={ImageId}";

        // A client with no role is refused with 401, and the cached files stay in place.
        Assert.Equal(HttpStatusCode.Unauthorized, (await site.Client().GetAsync(delete)).StatusCode);
        Assert.NotEmpty(CachedFiles());
        Assert.Equal(HttpStatusCode.OK, (await site.Client("CmsAdmins").GetAsync(delete)).StatusCode);
        Assert.Empty(CachedFiles());
    }

    [Fact]
    public async Task TheCacheReplacesAVariantWholeAndTheAdminDeleteFindsIdsThatFilenamesFlatten()
    {
        // Two saves under the same provider, id and width go to one file. The 50-byte length shows
        // that the second save replaced the first whole, leaving none of the 200 bytes behind.
        var cache = site.Services.GetRequiredService<IImageCache>();
        await cache.Save(new MemoryStream(new byte[200]), "optimizely", "folder/image", 100);
        await cache.Save(new MemoryStream(new byte[50]), "optimizely", "folder/image", 100);

        var folder = Path.Combine(site.CachePath, "optimizely");
        Assert.Equal(50, new FileInfo(Assert.Single(Directory.GetFiles(folder, "folder_image_*"))).Length);

        // The id is given with its slash, and the cached names hold it as "folder_image". The
        // delete still removes them.
        Assert.Equal(HttpStatusCode.OK, (await site.Client("CmsAdmins").GetAsync("/AdaptiveImages/Admin/Cache/Delete?provider=optimizely&imageId=folder/image")).StatusCode);
        Assert.Empty(Directory.GetFiles(folder, "folder_image_*"));
    }

    [Fact]
    public void TheStartRegistersTheCmsProvidersUnderNamesResolvedInAnyCase()
    {
        // A second start in the same process finds the providers registered already.
        new ServiceCollection().AddAdaptiveImages();
        // Names resolve in any case, so "EpiServer" and "OPTIMIZELY" find the registered
        // providers. Registering a second provider of a type already present throws.
        var provider = ImageProviderFactory.Instance.Resolve("EpiServer");

        Assert.IsType<EpiserverImageProvider>(provider);
        Assert.IsType<OptimizelyImageProvider>(ImageProviderFactory.Instance.Resolve("OPTIMIZELY"));
        Assert.Throws<AdaptiveImagesException>(() => ImageProviderFactory.Instance.Register(new EpiserverImageProvider()));
    }
}
