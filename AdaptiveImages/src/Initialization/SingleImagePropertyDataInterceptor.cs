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

/// <summary>
/// Same fallback rules as AdaptiveImagePropertyDataInterceptor, for one image with a single alt
/// text.
/// </summary>
public class SingleImagePropertyDataInterceptor : PropertyDataInterceptor<PropertyBlock<SingleImage>>, IPropertyDataInterceptor
{
    private IContentLoader? _contentLoader;
    private IContentLoader ContentLoader => _contentLoader ??= ServiceLocator.Current.GetInstance<IContentLoader>();

    public SingleImage GetValue(PropertyBlock<SingleImage> propertyData, Type returnType)
    {
        if (propertyData == null)
        {
            throw new ArgumentNullException(nameof(propertyData), "Property may not be null");
        }

        if (propertyData.Block == null)
        {
            return null;
        }

        // A parent holding exactly Large, Medium and Small means this image sits inside an
        // AdaptiveImage, whose interceptor does the fallback, so the block is returned as stored.
        if (propertyData.Parent != null && propertyData.Parent.Count == 3 && propertyData.Parent[0].Name == "Large" && propertyData.Parent[1].Name == "Medium" && propertyData.Parent[2].Name == "Small")
        {
            // we are calling this method twice, first through AdaptiveImage block and then through SingleImage
            // if its first time, owner link wont be set yet. If its second time, we don't care what it returns because its going to be filled by AdaptiveImage
            return propertyData.Block;
        }

        var ownerContentLink = propertyData.Parent?.OwnerLink;
        if (ContentReference.IsNullOrEmpty(ownerContentLink))
        {
            return propertyData.Block;
        }

        var content = ContentLoader.Get<ContentData>(ownerContentLink);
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

        ownerContentLink = ownerContentLink.ToReferenceWithoutVersion();

        // Clone before changing anything, so the shared block stays as loaded.
        var localValue = (SingleImage)propertyData.Block.CreateWritableClone();
        PropertyBlock<SingleImage> masterValue = (PropertyBlock<SingleImage>)ContentLoader
            .Get<IContent>(ownerContentLink, localizable.MasterLanguage)
            .Property[propertyData.Name];

        SingleImage masterSingleImage = masterValue.Block;

        if (cultureSpecificImageAttribute?.Images == true)
        {
            localValue.AlternateText = masterSingleImage.AlternateText;

            return localValue;
        }
        else if (cultureSpecificImageAttribute?.AlternateText == true)
        {
            // Local alt text is kept on a copy of the master image, even when it is null.
            var alt = localValue.AlternateText;

            localValue = (SingleImage)masterSingleImage.CreateWritableClone();
            localValue.AlternateText = alt;

            return localValue;
        }
        else if (cultureSpecificImageAttribute == null || (!cultureSpecificImageAttribute.Images && !cultureSpecificImageAttribute.AlternateText))
        {
            // Unlike the AdaptiveImage version, this returns the master value without checking the
            // content's own language.
            return masterSingleImage;
        }
        else
        {
            throw new AdaptiveImagesException("Unable to get single image property value"); // this should never happen
        }
    }

    public void SetValue(PropertyBlock<SingleImage> propertyData, Type valueType, object value)
    {
        if (value is SingleImage singleImage)
        {
            propertyData.Block = singleImage;
        }
        else
        {
            throw new NotSupportedException("Value is not an SingleImage instance");
        }
    }
}
