/*
 * Decides which AdaptiveImage a PropertyBlock returns when read, by merging the stored block with
 * the master-language block according to the CultureSpecificImageAttribute on the owner content's
 * property. GetValue loads the owner content and finds the property by name through reflection. It
 * then returns one of four results: the stored block, a copy of it with master alt texts, a copy
 * of the master block with local alt text, or the master block itself. SetValue accepts only
 * AdaptiveImage values.
 */
using System;
using System.Linq;
using System.Reflection;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;

namespace AdaptiveImages.Initialization;

public class AdaptiveImagePropertyDataInterceptor : PropertyDataInterceptor<PropertyBlock<AdaptiveImage>>, IPropertyDataInterceptor
{
    private IContentLoader? _contentLoader;
    private IContentLoader ContentLoader => _contentLoader ??= ServiceLocator.Current.GetInstance<IContentLoader>();

    /// <summary>
    /// The stored block comes back unchanged when there is no owner link, the property is not on
    /// the owner's type, both parts are culture-specific, the content is not localizable, or the
    /// preferred culture is the master language.
    /// </summary>
    public AdaptiveImage GetValue(PropertyBlock<AdaptiveImage> propertyData, Type returnType)
    {
        var ownerContentLink = propertyData.Parent.OwnerLink;

        if (ContentReference.IsNullOrEmpty(ownerContentLink))
        {
            return propertyData.Block;
        }

        if (propertyData.Block == null)
        {
            return null;
        }

        var content = ContentLoader.Get<ContentData>(ownerContentLink);
        // The lookup is by property name on the owner's runtime type, so a name with no matching
        // property gives null and the stored block is returned.
        PropertyInfo? contentProperty = content.GetType().GetProperty(propertyData.Name);

        if (contentProperty == null)
        {
            return propertyData.Block;
        }

        var cultureSpecificImageAttribute = Attribute.GetCustomAttributes(contentProperty, typeof(CultureSpecificImageAttribute)).FirstOrDefault() as CultureSpecificImageAttribute;

        // if localizable and images and alt text are specified to be saved to specific culture, we don't need to check it for master language because it will always return values from localized file
        var localizable = content as ILocalizable;

        if (cultureSpecificImageAttribute?.Images == true && cultureSpecificImageAttribute?.AlternateText == true)
        {
            return propertyData.Block;
        }

        if (localizable == null || ContentLanguage.PreferredCulture.Equals(localizable.MasterLanguage))
        {
            return propertyData.Block; //if master language no need to continue because is same as fallback value
        }

        // The version is dropped so the next load fetches the master-language branch instead of
        // the exact version the owner link named.
        ownerContentLink = ownerContentLink.ToReferenceWithoutVersion();

        // The block is cloned writable so the alt text assignments below change a copy, not the
        // block held by the property.
        var localValue = (AdaptiveImage)propertyData.Block.CreateWritableClone();
        PropertyBlock<AdaptiveImage> masterValue = (PropertyBlock<AdaptiveImage>)ContentLoader
            .Get<IContent>(ownerContentLink, localizable.MasterLanguage)
            .Property[propertyData.Name];

        AdaptiveImage masterAdaptiveImage = masterValue.Block;

        if (cultureSpecificImageAttribute?.Images == true)
        {
            localValue.Large.AlternateText = masterAdaptiveImage.Large.AlternateText;
            localValue.Medium.AlternateText = masterAdaptiveImage.Medium.AlternateText;
            localValue.Small.AlternateText = masterAdaptiveImage.Small.AlternateText;

            return localValue;
        }
        else if (cultureSpecificImageAttribute?.AlternateText == true)
        {
            // Takes the first non-null of Large, Medium and Small. For example, Large null and
            // Medium "Hero" gives "Hero" for all three sizes on a copy of the master block.
            var alt = localValue.Large.AlternateText ?? localValue.Medium.AlternateText ?? localValue.Small.AlternateText;

            localValue = (AdaptiveImage)masterAdaptiveImage.CreateWritableClone();
            localValue.Large.AlternateText = alt;
            localValue.Medium.AlternateText = alt;
            localValue.Small.AlternateText = alt;

            return localValue;
        }
        else if (cultureSpecificImageAttribute == null || (!cultureSpecificImageAttribute.Images && !cultureSpecificImageAttribute.AlternateText))
        {
            // When neither part is localized, the master block is returned, unless the loaded
            // content's own language is the master language, in which case the local copy is
            // returned.
            return localizable.Language.Equals(localizable.MasterLanguage) ? localValue : masterAdaptiveImage;
        }
        else
        {
            throw new AdaptiveImagesException("Unable to get adaptive image property value"); // this should never happen
        }
    }

    public void SetValue(PropertyBlock<AdaptiveImage> propertyData, Type valueType, object value)
    {
        // Any other value, null included, throws; the value is not converted.
        if (value is AdaptiveImage adaptiveImage)
        {
            propertyData.Block = adaptiveImage;
        }
        else
        {
            throw new NotSupportedException("Value is not an AdaptiveImage instance");
        }
    }
}
