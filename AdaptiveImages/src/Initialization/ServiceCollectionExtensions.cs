using AdaptiveImages.Cache;
using AdaptiveImages.Configuration;
using AdaptiveImages.Delivery;
using AdaptiveImages.Providers;
using AdaptiveImages.TinyMce;
using AdaptiveImages.Validation;
using EPiServer.Core;
using EPiServer.Validation;
using Microsoft.Extensions.DependencyInjection;

namespace AdaptiveImages.Initialization;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the add-on's services and the image providers of the CMS's own media.
    /// </summary>
    public static IServiceCollection AddAdaptiveImages(this IServiceCollection services, Action<AddonSettings>? configure = null)
    {
        var addonSettings = new AddonSettings();
        configure?.Invoke(addonSettings);

        services.AddSingleton<IAddonSettings>(addonSettings);
        services.AddSingleton<ITinyMceAddonSettings, TinyMceAddonSettings>();
        services.AddSingleton<IImageCache, DiskCache>();
        services.AddSingleton<IAdaptiveImageUrlBuilder, AdaptiveImageUrlBuilder>();
        services.AddSingleton<IImageProviderAssetRequestQueue>(new ImageProviderAssetRequestQueue(30));
        services.AddTransient<IValidate<IContent>, SingleImageValidator>();

        // The registry is process-wide, so a second host in the same process finds them there.
        foreach (var provider in new IImageProvider[] { new OptimizelyImageProvider(), new EpiserverImageProvider() })
        {
            if (!ImageProviderFactory.Instance.Contains(provider.Name))
                ImageProviderFactory.Instance.Register(provider);
        }

        return services;
    }
}
