/*
 * Answers the editor's settings request with a JSON object that combines add-on configuration with
 * a description of each image provider shown in the media widget. For every provider, Get lists
 * its metadata flags as lower-case names. It also fetches the provider's options under a timeout
 * and serializes them recursively through SerializeProviderOption. A provider whose description
 * fails is logged and left out, and the rest of the response is still returned. When the add-on is
 * disabled, only an enabled flag of false is returned.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Helpers;
using AdaptiveImages.Providers;
using AdaptiveImages.TinyMce;
using EPiServer.Core;
using EPiServer.Framework.Localization;
using EPiServer.Framework.Web.Resources;
using EPiServer.Shell.Services.Rest;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// REST web service for viewing settings.
    /// This uses the GET method.
    /// </summary>
    [RestStore("settings")]
    public class SettingsStore : RestControllerBase
    {
        /// <summary>
        /// Supplies the maximum width, breakpoints, CMS provider name and crop limits that are
        /// copied into the response.
        /// </summary>
        private readonly IAddonSettings _addonSettings;
        /// <summary>
        /// Supplies the TinyMCE block type ID and the image conversion behavior; the behavior is
        /// sent as its enum name.
        /// </summary>
        private readonly ITinyMceAddonSettings _tinyMceAddonSettings;
        private readonly ILogger<SettingsStore> _logger;
        /// <summary>
        /// Its Debug flag is passed through to the client as the debug setting.
        /// </summary>
        private readonly ClientResourceOptions _clientResourceOptions;

        public SettingsStore(IAddonSettings addonSettings, ITinyMceAddonSettings tinyMceAddonSettings, ILogger<SettingsStore> logger, ClientResourceOptions clientResourceOptions)
        {
            _addonSettings = addonSettings;
            _tinyMceAddonSettings = tinyMceAddonSettings;
            _logger = logger;
            _clientResourceOptions = clientResourceOptions;
        }

        /// <summary>
        /// Gets settings for use in the editor. 
        /// </summary>
        /// <returns>The available image providers sorted by their authored sort index.</returns>
        [HttpGet]
        public async System.Threading.Tasks.Task<ActionResult> Get()
        {
            // When disabled, the response carries only enabled: false and no provider is queried.
            if (!AddonSettings.Enabled)
                return new JsonResult(new
                {
                    enabled = false
                });

            // Only providers that report they belong in the media widget are described.
            var validImageProviders = ImageProviderFactory.Instance.List()
                .Where(provider => provider.ShouldBeIncludedInMediaWidget());

            var localizationService = LocalizationService.Current;

            var response = new
            {
                debug = _clientResourceOptions.Debug,
                enabled = true,
                providers = validImageProviders
                    .Select(async provider =>
                    {
                        // Each provider is mapped to a task. Any exception inside it, including
                        // the empty-name check and a failed option read, ends in the catch, which
                        // yields null.
                        try
                        {
                            var metadataProperties = new System.Collections.Generic.List<string>(4);
                            // Every defined enum value is tested with HasFlag and each match is
                            // added in lower case, so a provider reporting two flags yields two
                            // names.
                            foreach (var property in Enum.GetValues(typeof(ImageProviderMetaDataProperty)))
                                if (provider.MetadataProperties.HasFlag((ImageProviderMetaDataProperty)property))
                                {
                                    var propertyName = property?.ToString()?.ToLower();
                                    if (string.IsNullOrWhiteSpace(propertyName))
                                        throw new AdaptiveImagesException("Metadata property name may not be null or empty");
                                    metadataProperties.Add(propertyName);
                                }

                            // Options are read through AsyncUtil with a timeout of 3000 rather
                            // than directly; a failure there drops this provider through the
                            // catch.
                            var options = await AsyncUtil.GetPropertyWithTimeoutAsync(() => provider.Options, 3000);
                            return new
                            {
                                name = provider.Name,
                                displayName = localizationService.GetString($"/adaptiveimages/providers/{provider.Name}/displayName",
                                    provider.DisplayName),
                                metadataProperties,
                                options = options
                                    .Select(SerializeProviderOption)
                            };
                        }
                        catch (Exception ex)
                        {
                            // Logging the provider name and returning null lets the filter below
                            // drop only this provider while the others are still listed.
                            _logger.LogError(ex, $"Failed to get settings for image provider '{provider.Name}'");
                            return null;
                        }
                    })
                    .Where(provider => provider.Result != null)
                    .Select(provider => provider.Result),
                maxImageWidth = _addonSettings.MaxWidth,
                imageWidthBreakpoints = new
                {
                    large = _addonSettings.LargeBreakpoint,
                    medium = _addonSettings.MediumBreakpoint
                },
                cmsProvider = _addonSettings.CmsImageProviderName,
                cropSettings = new
                {
                    width = _addonSettings.MaxCropDialogImageWidth,
                    maxAllowedFilesize = _addonSettings.MaxAllowedFilesize // requested with issue #52
                },
                tinyMce = new
                {
                    pluginName = TinyMceAddonSettings.PluginName,
                    blockTypeId = _tinyMceAddonSettings.BlockContentTypeId,
                    imageConversionBehavior = _tinyMceAddonSettings.ImageConversionBehavior.ToString() // requested with issue #103 & #117
                }
            };
            // The providers sequence is deferred LINQ, so the provider tasks run and are waited on
            // through Result when this result is serialized, not earlier in Get.
            return new JsonResult(response);
        }
        
        /// <summary>
        /// Converts an option and its children recursively into the client shape. Capabilities
        /// become lower-case names of each flag the option has, and a null Children stays null.
        /// </summary>
        private object SerializeProviderOption(IImageProviderOption option)
        {
            var capabilities = new System.Collections.Generic.List<string>(4);
            foreach (ImageProviderOptionCapability capability in Enum.GetValues(typeof(ImageProviderOptionCapability)))
                if (option.Capabilities.HasFlag(capability))
                    capabilities.Add(capability.ToString().ToLower());
            return new
            {
                id = option.Id,
                displayName = option.DisplayName,
                capabilities,
                children = option.Children?.Select(SerializeProviderOption),
                searchResultPageSize = option.SearchResultPageSize
            };
        }
    }
}
