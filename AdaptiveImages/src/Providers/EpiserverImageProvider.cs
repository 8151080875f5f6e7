/*
 * Registers the base Optimizely image provider under its own identity. It passes the optional
 * content repository and blob factory through to the base with a null third argument, and
 * overrides only the name and display name.
 */
using AdaptiveImages.Models;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Blobs;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.StaticFiles;
using AdaptiveImages.Core;

namespace AdaptiveImages.Providers
{
    internal class EpiserverImageProvider : OptimizelyImageProvider
    {
        public EpiserverImageProvider(IContentRepository contentRepository = null, IBlobFactory blobFactory = null) : base(contentRepository, blobFactory, null)
        {
        }

        public override string Name
        {
            get
            {
                // ImageProviderFactory stores providers by lower-cased name, so registering a
                // second provider named "episerver" in any case throws.
                return "episerver";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Episerver";
            }
        }
    }
}
