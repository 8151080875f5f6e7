// The example site that hosts the add-on in place of a CMS site.
using System.Globalization;
using AdaptiveImages.Delivery;
using AdaptiveImages.Initialization;
using EPiServer.Framework.Initialization;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Authentication;
using Site;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddCms();
builder.Services.AddAdaptiveImages(settings =>
{
    settings.CallHomeUrl = builder.Configuration["AdaptiveImages:CallHomeUrl"];
    settings.DiskCachePath = builder.Configuration["AdaptiveImages:DiskCachePath"] ?? settings.DiskCachePath;
});
builder.Services.AddControllersWithViews()
    .AddApplicationPart(typeof(IAdaptiveImageUrlBuilder).Assembly)
    .AddApplicationPart(typeof(AspNetCore.AdaptiveImages_Views_Views_Admin_Usages).Assembly);
builder.Services.AddAuthentication(HeaderAuthentication.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, HeaderAuthentication>(HeaderAuthentication.SchemeName, null);
builder.Services.AddAuthorization();

var app = builder.Build();

ServiceLocator.SetServiceProvider(app.Services);
SiteContent.Seed(app.Services);
// The modules run once the site listens, so the add-on's call home can reach the licence-server
// stand-in of this same site.
app.Lifetime.ApplicationStarted.Register(() => new InitializationEngine().Initialize());

// The lang query parameter picks the language content is read in, e.g. /?lang=sv.
app.Use((context, next) =>
{
    ContentLanguage.PreferredCulture = CultureInfo.GetCultureInfo(context.Request.Query["lang"].FirstOrDefault() ?? "en");
    return next(context);
});
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();

public partial class Program
{
}
