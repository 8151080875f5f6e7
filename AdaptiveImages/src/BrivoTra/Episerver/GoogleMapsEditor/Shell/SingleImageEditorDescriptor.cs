/*
 * Sets up the editing metadata for SingleImage properties. When the add-on is enabled, it points
 * the client at the SingleImage widget and fills CustomEditorSettings from the property's
 * attributes with valid proportions, minimum size, localization limits and the required flag. The
 * attributes come from the call when a model is present, otherwise from the container's property
 * by reflection. The localization step runs before the required step so that a variation it locks
 * is not then marked required. The base class always gets an attribute list, which is empty when
 * the add-on is disabled.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer.Core;
using EPiServer;
using EPiServer.Globalization;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivoTra.Episerver.GoogleMapsEditor.Shell
{
    [EditorDescriptorRegistration(TargetType = typeof(SingleImage), EditorDescriptorBehavior = EditorDescriptorBehavior.PlacedOnly)]
    public class SingleImageEditorDescriptor : EditorDescriptor
    {
        /// <summary>
        /// Used only to load the master-language version in ConfigureForLocalization.
        /// </summary>
        private readonly IContentLoader _contentLoader;

        public SingleImageEditorDescriptor(IContentLoader contentLoader)
        {
            _contentLoader = contentLoader;
        }

        public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            IEnumerable<Attribute> appliedAttributes = null;

            if (AddonSettings.Enabled)
            {
                ClientEditingClass = "adaptiveimages/widget/editors/singleimage/SingleImageEditor";

                // With no model, the passed attributes are replaced by those declared on the
                // container's property, inherited ones included, read by reflection.
                appliedAttributes = metadata.Model != null ? attributes : metadata.ContainerType.GetProperty(metadata.PropertyName).GetCustomAttributes(true).OfType<Attribute>();
                SetProportionSettings(metadata, appliedAttributes);
                SetImageSizeSettings(metadata, appliedAttributes);
                ConfigureForLocalization(metadata, appliedAttributes);
                ConfigureRequired(metadata, appliedAttributes);

            }

            // The list is null only when the add-on is disabled, and the empty array keeps null
            // from reaching the base class.
            base.ModifyMetadata(metadata, appliedAttributes ?? Array.Empty<Attribute>());
        }

        private static void ConfigureRequired(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            // Properties that are read-only, including variations locked by
            // ConfigureForLocalization, are never marked required.
            if (metadata.IsReadOnly)
                return;
            if (attributes.Where(x => x is RequiredImageAttribute).FirstOrDefault() is RequiredImageAttribute requiredImage)
            {
                metadata.IsRequired = true;
                if (requiredImage.AlternateText)
                    metadata.CustomEditorSettings.Add("required_alternateText", true);
            }
        }

        private void ConfigureForLocalization(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            CultureSpecificImageAttribute cultureSpecificImageAttribute = attributes.OfType<CultureSpecificImageAttribute>().FirstOrDefault();
            var contentData = metadata.Parent?.Model as ILocalizable;
            var currentLanguage = contentData?.Language ?? ContentLanguage.PreferredCulture;

            // Nothing is done for a parent that is not localizable, or when the master language
            // itself is being edited.
            if (contentData is null || contentData.MasterLanguage.Name == currentLanguage.Name)
                return;

            // Loads the same content in its master language, with the version stripped from the
            // link, and takes this property's value from it.
            var masterLanguageData = _contentLoader.Get<IContent>(((IContent)contentData).ContentLink.ToReferenceWithoutVersion(), contentData.MasterLanguage).Property[metadata.PropertyName].Value as SingleImage;

            // Provide master language definition for creating default values
            metadata.CustomEditorSettings.Add("master_language_value", masterLanguageData.ToJson(Formatting.None));

            // A missing attribute, or one that allows neither images nor alternate text, locks the
            // whole property.
            if (cultureSpecificImageAttribute is null || (!cultureSpecificImageAttribute.AlternateText && !cultureSpecificImageAttribute.Images))
            {
                // Completely disable for variations since nothing is allowed
                metadata.IsReadOnly = true;
                return;
            }

            if (cultureSpecificImageAttribute != null)
            {
                // Otherwise only the part that may not vary per language is flagged read-only for
                // the client.
                if (!cultureSpecificImageAttribute.Images)
                    metadata.CustomEditorSettings.Add("readonly_images", true);
                if (!cultureSpecificImageAttribute.AlternateText)
                    metadata.CustomEditorSettings.Add("readonly_alternateText", true);
            }
        }

        private static void SetImageSizeSettings(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            IEnumerable<AdaptiveImages.Validation.SizeAttribute> sizeAttributes = attributes.OfType<AdaptiveImages.Validation.SizeAttribute>();
            // Two or more Size attributes throw instead of one being picked.
            if (sizeAttributes.Count() > 1)
                throw new NotSupportedException("Single image may not have more than one Size attribute");

            AdaptiveImages.Validation.SizeAttribute size = sizeAttributes.FirstOrDefault();
            if (size == null)
                return;

            // Only general sizes are allowed
            if (!size.FormFactor.HasFlag(FormFactor.All))
                throw new NotSupportedException("Single image may not have form factor-specific Size attribute");

            // Only the minimum width and height of the Size attribute reach the editor.
            metadata.CustomEditorSettings.Add("minimum_width", size.MinimumWidth);
            metadata.CustomEditorSettings.Add("minimum_height", size.MinimumHeight);
        }

        private static void SetProportionSettings(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            List<ProportionsAttribute> proportionAttributes = attributes.OfType<ProportionsAttribute>().ToList();
            // When ResolveDefault finds no default, a 0 by 0 ProportionsAttribute for
            // FormFactor.All is appended, so the list always has a fallback entry.
            if (ProportionsAttribute.ResolveDefault(proportionAttributes) == null)
                proportionAttributes.Add(new ProportionsAttribute(0, 0, FormFactor.All, true));

            // Each attribute becomes an anonymous object with snake_case keys, and @default
            // escapes the C# keyword.
            IEnumerable<dynamic> definitions = proportionAttributes.Select(attribute => new
            {
                name = attribute.Name,
                free_form = attribute.IsFreeForm,
                @default = attribute.IsDefault,
                x = attribute.X,
                y = attribute.Y
            });

            metadata.CustomEditorSettings.Add("valid_proportions", definitions);
        }
    }
}
