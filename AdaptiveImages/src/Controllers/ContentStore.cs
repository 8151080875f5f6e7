/*
 * Handles an editor's POST that turns an image chosen on a registered provider into a published
 * block in the owner content's asset folder. Post checks the DTO in a fixed order and resolves the
 * provider through ImageProviderFactory. It then creates a default block of the configured TinyMCE
 * block type and copies the same image data into its Small, Medium and Large slots. Finally it
 * builds a localized name and publishes the block. The client gets either the new content ID or an
 * object holding the validation error message.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Providers;
using AdaptiveImages.TinyMce;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.Localization;
using EPiServer.Shell.Services.Rest;
using EPiServer.ServiceLocation;
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;

namespace AdaptiveImages.Controllers
{
    /// <summary>
    /// REST web service for storing new <code>AdaptiveImageBlock</code>s.
    /// This uses the POST method.
    /// </summary>
    [RestStore("content")]
    public class ContentStore : RestControllerBase
    {
        private readonly IAddonSettings _addonSettings;
        /// <summary>
        /// Its BlockContentTypeId decides which block type Post creates; when it is null the
        /// built-in TinyMceAdaptiveImage type is used.
        /// </summary>
        private readonly ITinyMceAddonSettings _tinyMceSettings;

        public ContentStore(IAddonSettings addonSettings, ITinyMceAddonSettings tinyMceSettings)
        {
            _addonSettings = addonSettings;
            _tinyMceSettings = tinyMceSettings;
        }

        /// <summary>
        /// Creates a new <code>AdaptiveImageBlock</code> instance from the
        /// provided web service POST data, saves it to the repository,
        /// and returns the new content's reference ID.
        /// </summary>
        /// <param name="parameters">Web service JSON DTO.</param>
        /// <returns>The result of the web service operation.</returns>
        /// <exception cref="ArgumentException">On empty owner content id.</exception>
        /// <exception cref="ArgumentNullException">On null or empty required arguments.</exception>
        [HttpPost]
        [Authorize(Roles = AuthorizeGroups.EditorsAndAdmins)]
        public ActionResult Post([FromBody] Dto parameters)
        {
            // When the add-on is disabled the endpoint answers 404 before any input is checked.
            if (!AddonSettings.Enabled)
                return NotFound();
            // Owner IDs of zero or below are rejected because the new block is stored under that
            // content's asset folder.
            if (parameters.ownerContentId < 1)
                throw new ArgumentException("Invalid owner content ID", nameof(parameters.ownerContentId));
            if (string.IsNullOrEmpty(parameters.provider))
                throw new ArgumentNullException(nameof(parameters.provider), "No provider specified for adaptive image block");

            // The provider is resolved before imageId and name are checked, so an unknown provider
            // is reported first even when other fields are missing too.
            var provider = ImageProviderFactory.Instance.Resolve(parameters.provider);
            if (provider == null)
                throw new ArgumentException("No registered image provider called '" + parameters.provider + "'", nameof(parameters.provider));

            if (string.IsNullOrEmpty(parameters.imageId))
                throw new ArgumentNullException(nameof(parameters.imageId), "No image ID specified for adaptive image block");
            // IsNullOrEmpty lets a whitespace-only name through; the display-name logic below then
            // falls back to filename or imageId.
            if (string.IsNullOrEmpty(parameters.name))
                throw new ArgumentNullException(nameof(parameters.name), "No image name specified for adaptive image block");

            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // The owner's asset folder is created if it does not exist yet, and it becomes the
            // parent of the new block.
            var owner = ServiceLocator.Current.GetInstance<ContentAssetHelper>().GetOrCreateAssetFolder(new ContentReference(parameters.ownerContentId));

            // With a configured type ID the default block is cast to ITinyMceAdaptiveImage, so
            // that block type must implement the interface or the cast throws
            // InvalidCastException.
            var adaptiveImage = _tinyMceSettings.BlockContentTypeId == null
                ? contentRepository.GetDefault<TinyMceAdaptiveImage>(owner.ContentLink)
                : (ITinyMceAdaptiveImage)contentRepository.GetDefault<BlockData>(owner.ContentLink, _tinyMceSettings.BlockContentTypeId.Value);

            // All three breakpoint images get the same source, trimmed filename and dimensions;
            // width and height are 0 when the request omits them.
            adaptiveImage.AdaptiveImage.Small.Id = parameters.imageId;
            adaptiveImage.AdaptiveImage.Small.Provider = parameters.provider;
            adaptiveImage.AdaptiveImage.Small.Filename = parameters.filename?.Trim();
            adaptiveImage.AdaptiveImage.Small.Width = parameters.width;
            adaptiveImage.AdaptiveImage.Small.Height = parameters.height;

            adaptiveImage.AdaptiveImage.Medium.Id = parameters.imageId;
            adaptiveImage.AdaptiveImage.Medium.Provider = parameters.provider;
            adaptiveImage.AdaptiveImage.Medium.Filename = parameters.filename?.Trim();
            adaptiveImage.AdaptiveImage.Medium.Width = parameters.width;
            adaptiveImage.AdaptiveImage.Medium.Height = parameters.height;

            adaptiveImage.AdaptiveImage.Large.Id = parameters.imageId;
            adaptiveImage.AdaptiveImage.Large.Provider = parameters.provider;
            adaptiveImage.AdaptiveImage.Large.Filename = parameters.filename?.Trim();
            adaptiveImage.AdaptiveImage.Large.Width = parameters.width;
            adaptiveImage.AdaptiveImage.Large.Height = parameters.height;

            var content = (IContent)adaptiveImage;
            string prefix;
            // Only the CMS's own provider gets the plain prefix; the display name of any other
            // provider is formatted into the second localized string.
            if (provider is OptimizelyImageProvider)
                prefix = LocalizationService.Current.GetString("/adaptiveimages/tinymce/blockprefix");
            else
                prefix = string.Format(LocalizationService.Current.GetString("/adaptiveimages/tinymce/blockprefixWithProviderName"), provider.DisplayName);

            // Picks the first non-blank of name, filename and imageId; name and filename are
            // trimmed, imageId is used as given.
            string displayName = !string.IsNullOrWhiteSpace(parameters.name)
                ? parameters.name.Trim()
                : !string.IsNullOrWhiteSpace(parameters.filename)
                    ? parameters.filename.Trim()
                    : parameters.imageId;
            // The filename is shown only when it is non-blank and differs from the chosen display
            // name ignoring case. For example, name "Sunset" with filename "sunset" hides it,
            // while "sunset.jpg" gives "Prefix: Sunset (sunset.jpg)". A null interpolation adds
            // nothing and Trim drops the trailing space.
            bool showFilename = !string.IsNullOrWhiteSpace(parameters.filename) && !parameters.filename.Equals(displayName, StringComparison.InvariantCultureIgnoreCase);
            // Omit filename part if the image ID was used as the name 
            content.Name = $"{prefix}: {parameters.name} {(showFilename ? "(" + parameters.filename + ")" : null)}".Trim();
            // Publishing runs validation; only a DataAnnotations ValidationException becomes an
            // error response, and other exceptions propagate.
            try
            {
                // Give up if it breaks validation, e.g. too long name (see issue #17)
                var result = contentRepository.Save(content, SaveAction.Publish);
                // Return the content's ID to the front-end
                return Rest(result.ID);
            }
            catch (ValidationException ex)
            {
                // The failure goes back as a REST result with an error property holding the
                // trimmed message, not as the content ID.
                return Rest(new { error = ex.Message.Trim() });
            }
        }

        /// <summary>
        /// The lower-case property names match the JSON fields bound from the request body; missing
        /// numbers bind as 0 and missing strings as null.
        /// </summary>
        public class Dto
        {
            public int ownerContentId { get; set; }
            public string provider { get; set; }
            public string imageId { get; set; }
            public int width { get; set; }
            public int height { get; set; }
            public string name { get; set; }
            public string filename { get; set; }
        }
    }
}
