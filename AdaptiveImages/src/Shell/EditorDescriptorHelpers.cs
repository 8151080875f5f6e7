/*
 * Decides whether a property's image and alternate-text fields are editable or required in the CMS
 * editor. It uses the request's current-content header and the language data of the edited model.
 * Every check starts from IsCreatingNewContent, which loads the master-language version named by
 * the X-EPiCurrentContentContext header. MasterLanguageVersionIsEdited and ShouldRequireImage
 * first rule out a new language version. Nothing is cached, so each check re-reads the header and
 * reloads that content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Shell.Json;
using AdaptiveImages.Validation;
using EPiServer;
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Core;
using EPiServer.Globalization;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using Microsoft.AspNetCore.Http;

namespace AdaptiveImages.Shell
{
	internal class EditorDescriptorHelpers
	{
		/// <summary>
		/// Reads the first CultureSpecificImageAttribute; with null attributes or no such attribute
		/// both flags are false.
		/// </summary>
		private static (bool Images, bool AlternateText) IsCultureSpecific(IEnumerable<Attribute> attributes)
		{
			var attribute = attributes?.OfType<CultureSpecificImageAttribute>().FirstOrDefault();
            return (attribute?.Images ?? false, attribute?.AlternateText ?? false);
		}

        /// <summary>
        /// Returns null when there is no HTTP context, the header is blank, the value does not
        /// parse as a content reference, or the loader cannot return it; otherwise the content
        /// comes back in its master language.
        /// </summary>
        internal static IContent GetCurrentMasterLanguageVersion(IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
        {
            var context = httpContextAccessor.HttpContext;
            var currentContentContext = context?.Request.Headers["X-EPiCurrentContentContext"].FirstOrDefault();
            if (string.IsNullOrWhiteSpace(currentContentContext))
            {
                return null;
            }

            if (!ContentReference.TryParse(currentContentContext, out var contentReference))
            {
                return null;
            }

            if (contentLoader.TryGet<IContent>(contentReference, new LoaderOptions
            {
                LanguageLoaderOption.MasterLanguage(),
            }, out var content))
            {
                return content;
            }

            return null;
        }
        
        /// <summary>
        /// Counts as new content only when the owner content and the header's master version differ
        /// in both content type and ID. Example: with no header the master is null, so an existing
        /// owner compares null against a number twice and the result is true; equal content type
        /// IDs always give false.
        /// </summary>
        internal static bool IsCreatingNewContent(ExtendedMetadata metadata, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
        {
            var contentDataMetaData = metadata as EPiServer.Cms.Shell.UI.ObjectEditing.ContentDataMetadata;
            var currentContent = contentDataMetaData?.OwnerContent as IContent;
            var masterLanguageVersion = GetCurrentMasterLanguageVersion(contentLoader, httpContextAccessor);

            if (masterLanguageVersion?.ContentTypeID != currentContent?.ContentTypeID)
            {
                return masterLanguageVersion?.ContentLink.ID != currentContent?.ContentLink.ID;
            }

            return false;
        }
		
        /// <summary>
        /// Images may be edited in the master language, or in other languages when the attribute
        /// marks images culture-specific; AlternateTextShouldBeEditable does the same for alternate
        /// text.
        /// </summary>
        internal static bool ImageShouldBeEditable(ExtendedMetadata metadata, IEnumerable<Attribute> attributes, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
        {
            return MasterLanguageVersionIsEdited(metadata, contentLoader, httpContextAccessor) || IsCultureSpecific(attributes).Images;
        }

        internal static bool AlternateTextShouldBeEditable(ExtendedMetadata metadata, IEnumerable<Attribute> attributes, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
        {
            return MasterLanguageVersionIsEdited(metadata, contentLoader, httpContextAccessor) || IsCultureSpecific(attributes).AlternateText;
        }

		/// <summary>
		/// A new language version is tested first and wins over new content. Otherwise the master
		/// language is being edited when the parent model is not localizable. It is also being
		/// edited when the model's master language name equals its language, or equals the
		/// preferred culture when Language is null.
		/// </summary>
		internal static bool MasterLanguageVersionIsEdited(ExtendedMetadata metadata, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
		{
			if (IsCreatingNewLanguageVersion(metadata, contentLoader, httpContextAccessor))
			{
				return false;
			}

			if (IsCreatingNewContent(metadata, contentLoader, httpContextAccessor))
			{
				return true;
			}

			var contentData = metadata.Parent?.Model as ILocalizable;
            var culture = contentData?.Language ?? ContentLanguage.PreferredCulture;

            return contentData == null || contentData.MasterLanguage.Name == culture.Name;
		}

        /// <summary>
        /// Needs a RequiredImageAttribute with Images set. A new language version must then supply
        /// an image only if images are culture-specific. An existing version must supply one if it
        /// is the master language or images are culture-specific.
        /// </summary>
        internal static bool ShouldRequireImage(ExtendedMetadata metadata, IEnumerable<Attribute> attributes, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
        {
            var isCultureSpecific = IsCultureSpecific(attributes).Images;
            var requiredImageAttribute = attributes?.Where(x => x is RequiredImageAttribute).FirstOrDefault() as RequiredImageAttribute;

            if (requiredImageAttribute == null || !requiredImageAttribute.Images)
            {
                return false;
            }

            if (IsCreatingNewLanguageVersion(metadata, contentLoader, httpContextAccessor))
            {
                return isCultureSpecific;
            }

            var contentData = metadata.Parent?.Model as ILocalizable;
            var culture = contentData?.Language ?? ContentLanguage.PreferredCulture;

            var isMasterLanguage = contentData == null || contentData.MasterLanguage.Name == culture.Name;
            
            return isMasterLanguage || isCultureSpecific;
        }

		/// <summary>
		/// True only when this is not new content and the parent model is localizable, versionable
		/// and in NotCreated status. It also needs either no loadable localizable master version,
		/// or a master language that differs from the model's language.
		/// </summary>
		internal static bool IsCreatingNewLanguageVersion(ExtendedMetadata metadata, IContentLoader contentLoader, IHttpContextAccessor httpContextAccessor)
		{
			if (IsCreatingNewContent(metadata, contentLoader, httpContextAccessor))
			{
				return false;
			}

			var contentData = metadata.Parent?.Model as ILocalizable;

			if (contentData == null)
			{
				return false;
			}

			var versionable = contentData as IVersionable;

			if (versionable == null)
			{
				return false;
			}

			if (versionable.Status != VersionStatus.NotCreated)
			{
				return false;
			}

			var masterLanguageVersion = GetCurrentMasterLanguageVersion(contentLoader, httpContextAccessor);

			if (masterLanguageVersion == null)
			{
				return true;
			}

			var masterLanguage = masterLanguageVersion as ILocalizable;

			if (masterLanguage == null)
			{
				return true;
			}

			return !masterLanguage.MasterLanguage.Equals(contentData.Language);
		}

		/// <summary>
		/// Settings keys stay unique: a second add under the same name throws instead of
		/// overwriting.
		/// </summary>
		internal static void AddCustomEditorSettingOrThrowIfDuplicate(ExtendedMetadata metadata, string name, object value)
		{
			if (!metadata.CustomEditorSettings.ContainsKey(name))
			{
				metadata.CustomEditorSettings.Add(name, value);
			}
			else
			{
				throw new ArgumentException($"Custom editor setting already added: {name}", nameof(name));
			}
		}
	}
}
