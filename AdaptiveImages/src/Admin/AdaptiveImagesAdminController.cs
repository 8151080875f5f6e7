/*
 * Serves the Adaptive Images admin pages under AdaptiveImages/Admin, open only to users in one of
 * the admin roles. Index, Providers and Configuration each render an embedded view with a named
 * model. FindUsages loads every content item that the CMS reports as using the SingleImage type,
 * then checks its AdaptiveImage and SingleImage properties against the requested provider and
 * image ID. RemoveFromCache passes a provider and image ID to the injected image cache and reports
 * the outcome as an HTTP status.
 */
using AdaptiveImages.Cache;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using AdaptiveImages.Providers;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Editor;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace AdaptiveImages.Admin
{
    /// <summary>
    /// The roles string is comma-separated, and ASP.NET Core treats it as a list where membership
    /// in any one role is enough.
    /// </summary>
    [Route("AdaptiveImages/Admin")]
    [Authorize(Roles = AuthorizeGroups.Admins)]
    public class AdaptiveImagesAdminController : Controller
    {
        private readonly IImageCache _imageCache;

        public AdaptiveImagesAdminController(IImageCache imageCache)
        {
            _imageCache = imageCache;
        }

        [Route("")]
        public ActionResult Index()
        {
            // Returns the Providers result directly rather than redirecting, so the admin root URL
            // shows the providers page.
            return Providers();
        }

        /// <summary>
        /// Shows the image provider administration interface
        /// </summary>
        /// <returns></returns>
        [Route("Providers")]
        public ActionResult Providers()
        {
            var model = new AdminViewModel
            {
                Name = "Image Providers"
            };
            return View($"~/{VersionUtil.ModuleName}.Views/Views/Admin/Providers.cshtml", model);
        }

        /// <summary>
        /// Shows the configuration administration interface
        /// </summary>
        /// <returns></returns>
        [Route("Configuration")]
        public ActionResult Configuration()
        {
            var model = new AdminViewModel
            {
                Name = "Configuration"
            };
            return View($"~/{VersionUtil.ModuleName}.Views/Views/Admin/Configuration.cshtml", model);
        }

        /// <summary>
        /// Finds images managed by Adaptive Images based on provider and image ID
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="imageId"></param>
        /// <returns></returns>
        [Route("Usages")]
        public ActionResult FindUsages(string provider, string imageId)
        {
            var model = new UsagesAdminViewModel
            {
                Name = "Usages",
            };

            // The search runs only when both values are non-blank; otherwise model.Usages stays
            // null and the view gets an empty model.
            if (!string.IsNullOrWhiteSpace(provider) && !string.IsNullOrWhiteSpace(imageId))
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                // Services are resolved from the service locator on each search, not through the
                // constructor.
                var typeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
                var contentModelUsage = ServiceLocator.Current.GetInstance<IContentModelUsage>();
                var contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
                var imageType = typeRepository.Load<SingleImage>();

                // The usage list can hold several entries for one content item, so TotalCount
                // counts usage entries before de-duplication and can exceed the number of items
                // scanned.
                var usages = contentModelUsage.ListContentOfContentType(imageType);

                // Distinct keeps only the numeric ID, so each item is loaded once as the default
                // version; loading is deferred until the loop enumerates it.
                var content = usages.Select(x => x.ContentLink.ID).Distinct().Select(x => contentLoader.Get<IContent>(new ContentReference(x)));

                var result = new UsagesAdminViewModel.Result
                {
                    Provider = provider,
                    ImageId = imageId,
                    TotalCount = usages.Count
                };

                var urlResolver = UrlResolver.Current;
                foreach (var c in content)
                {
                    // Matches properties whose value type is AdaptiveImage or derived from it.
                    foreach (var adaptive in from x in c.Property where typeof(AdaptiveImage).IsAssignableFrom(x.PropertyValueType) select x)
                    {
                        var img = (AdaptiveImage)adaptive.Value;

                        // image used here?
                        if (img.Large.Provider == provider && (string.IsNullOrEmpty(imageId) || img.Large.Id == imageId)
                            || (img.Medium.Provider == provider && (string.IsNullOrEmpty(imageId) || img.Medium.Id == imageId)
                                || (img.Small.Provider == provider && (string.IsNullOrEmpty(imageId) || img.Small.Id == imageId))))
                        {
                            // Adds one entry per matching property even when several of the Large,
                            // Medium and Small sizes match. For example, if only Small matches the
                            // provider and ID, the property is still recorded once.
                            result.Content.Add(new UsagesAdminViewModel.ContentUseDetails
                            {
                                ContentUrl = PageEditing.GetEditUrl(c.ContentLink),
                                ContentName = c.Name,
                                PropertyName = adaptive.Name
                            });
                        }
                    }

                    // Checks standalone SingleImage properties the same way, matching both
                    // provider and ID.
                    foreach (var single in from x in c.Property where typeof(SingleImage).IsAssignableFrom(x.PropertyValueType) select x)
                    {
                        var img = (SingleImage)single.Value;

                        // image used here?
                        if (img.Provider == provider)
                        {
                            if (string.IsNullOrEmpty(imageId) || img.Id == imageId)
                            {
                                result.Content.Add(new UsagesAdminViewModel.ContentUseDetails
                                {
                                    ContentUrl = PageEditing.GetEditUrl(c.ContentLink),
                                    ContentName = c.Name,
                                    PropertyName = single.Name
                                });
                            }
                        }
                    }
                }
                stopWatch.Stop();
                // Duration is in seconds and covers service resolution, content loading and the
                // property scan.
                result.Duration = stopWatch.Elapsed.TotalSeconds;

                model.Usages = result;
            }
            // The same view is returned whether or not a search ran.
            return View($"~/{VersionUtil.ModuleName}.Views/Views/Admin/Usages.cshtml", model);
        }

        [Route("Cache/Delete")]
        public async Task<ActionResult> RemoveFromCache(string provider, string imageId)
        {
            // Returns 204 when either value is blank or no cache is registered, so nothing is
            // attempted.
            if (string.IsNullOrWhiteSpace(provider) || string.IsNullOrWhiteSpace(imageId) || _imageCache == null)
            {
                return NoContent();
            }
            try
            {
                // With the disk cache, this removes every cached variant file for the image ID
                // under the provider's folder.
                await _imageCache.Delete(provider, imageId);
            }
            catch
            {
                // Any failure in Delete is caught and reported as 204 instead of an error, and
                // only success returns 200.
                return NoContent();
            }
            return Ok();
        }
    }

    /// <summary>
    /// Usages stays null until FindUsages runs a search.
    /// </summary>
    public class UsagesAdminViewModel : AdminViewModel
    {
        public Result Usages { get; set; }

        public class Result
        {
            /// <summary>
            /// The JSON names are set explicitly so the serialized keys stay camelCase whatever the
            /// C# property names are.
            /// </summary>
            [JsonProperty("provider")]
            public string Provider { get; set; }

            [JsonProperty("imageId")]
            public string ImageId { get; set; }

            [JsonProperty("duration")]
            public double Duration { get; set; }

            /// <summary>
            /// Serialized as contentCount but holds the raw usage entry count, not the number of
            /// matches.
            /// </summary>
            [JsonProperty("contentCount")]
            public int TotalCount { get; set; }

            /// <summary>
            /// Starts as an empty list so matches can be added without a null check.
            /// </summary>
            [JsonProperty("content")]
            public List<ContentUseDetails> Content { get; set; } = new List<ContentUseDetails>();

            /// <summary>
            /// Constructor
            /// </summary>
            public Result()
            {
            }
        }

        public class ContentUseDetails
        {
            /// <summary>
            /// Holds the edit-mode URL built by PageEditing.GetEditUrl for the content item.
            /// </summary>
            [JsonProperty("editUrl")]
            public string ContentUrl { get; set; }

            [JsonProperty("name")]
            public string ContentName { get; set; }

            [JsonProperty("property")]
            public string PropertyName { get; set; }
        }
    }
}
