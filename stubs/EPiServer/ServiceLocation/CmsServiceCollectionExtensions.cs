// Plain stand-in for the CMS API (not the real product): registers the CMS services.
using EPiServer.Cms.Shell.UI.ObjectEditing;
using EPiServer.Construction;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.Localization;
using EPiServer.Framework.Web.Resources;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EPiServer.ServiceLocation;

public static class CmsServiceCollectionExtensions
{
    /// <summary>Registers every CMS service as a singleton; a second call adds nothing.</summary>
    public static IServiceCollection AddCms(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();

        services.TryAddSingleton<ContentTypeRepository>();
        services.TryAddSingleton<IContentTypeRepository>(sp => sp.GetRequiredService<ContentTypeRepository>());
        services.TryAddSingleton<IContentTypeRepository<BlockType>>(sp => sp.GetRequiredService<ContentTypeRepository>());

        services.TryAddSingleton<InMemoryContentRepository>();
        services.TryAddSingleton<IContentRepository>(sp => sp.GetRequiredService<InMemoryContentRepository>());
        services.TryAddSingleton<IContentLoader>(sp => sp.GetRequiredService<InMemoryContentRepository>());
        services.TryAddSingleton<IContentModelUsage, ContentModelUsage>();
        services.TryAddSingleton<IPublishedStateAssessor, PublishedStateAssessor>();
        services.TryAddSingleton<ContentAssetHelper>();

        services.TryAddSingleton<IContentDataBuilder, ContentDataBuilder>();
        services.TryAddSingleton<ContentDataFactory>();
        services.TryAddSingleton<IContentDataFactory<BlockData>>(sp => sp.GetRequiredService<ContentDataFactory>());
        services.TryAddSingleton<IBlockPropertyFactory>(sp => sp.GetRequiredService<ContentDataFactory>());
        services.TryAddSingleton<ContentDataInterceptorHandler>();

        services.TryAddSingleton<IBlobFactory, InMemoryBlobFactory>();
        services.TryAddSingleton<IUrlResolver, UrlResolver>();
        services.TryAddSingleton<LocalizationService>();
        services.TryAddSingleton<IComponentManager, ComponentManager>();
        services.TryAddSingleton<ContentMetadataProvider>();
        services.TryAddSingleton<ClientResourceOptions>();
        return services;
    }
}
