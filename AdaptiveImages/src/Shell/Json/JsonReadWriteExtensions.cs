/*
 * Newtonsoft.Json helpers for SingleImage and AdaptiveImage blocks. The writer emits a SingleImage
 * as an object with camel-cased names. Each reader builds an empty block of the matching content
 * type and lets the CMS BlockDataConverter fill it. If the result reports it is not set, the
 * readers re-read the JSON with System.Text.Json and copy each listed property onto both the CLR
 * property and the block's property bag. CMS services come from Injected fields, so they are
 * resolved from the service locator when used.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using AdaptiveImages.Shell.Json.Serialization;
using EPiServer.Cms.Shell.Json.Internal;
using EPiServer.Construction;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Newtonsoft.Json;

namespace AdaptiveImages.Shell.Json
{
    internal static class JsonReadWriteExtensions
    {
        /// <summary>
        /// Built once, at the class's first use, from the services resolved at that moment; every
        /// later read shares this instance.
        /// </summary>
        private static readonly BlockDataConverter _blockDataConverter = new BlockDataConverter(_blockTypeRepository.Service, _blockPropertyFactory.Service);
        private static readonly Injected<IContentTypeRepository<BlockType>> _blockTypeRepository;
        private static readonly Injected<IContentDataFactory<BlockData>> _blockDataFactory;
        private static readonly Injected<IContentDataBuilder> _blockDataBuilder;
        private static readonly Injected<IBlockPropertyFactory> _blockPropertyFactory;

        /// <summary>
        /// Writes the reader's current token, with all its children when it starts an object or
        /// array, and returns that JSON text. This advances the reader past it.
        /// </summary>
        internal static string ReadAll(this JsonReader jsonReader)
        {
            using var stringWriter = new StringWriter();
            using var jsonTextWriter = new JsonTextWriter(stringWriter);
            jsonTextWriter.WriteToken(jsonReader);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Names follow the order of SingleImagePropertyNames, and each value goes through the
        /// caller's serializer, so registered converters apply.
        /// </summary>
        internal static void WriteAsJsonObject(this JsonWriter jsonWriter, SingleImage singleImage, JsonSerializer serializer)
        {
            jsonWriter.WriteStartObject();

            foreach (var propertyName in ImageConverterHelpers.SingleImagePropertyNames)
            {
                // A name with no matching property is written as null rather than failing.
                var propertyValue = typeof(SingleImage).GetProperty(propertyName)?.GetValue(singleImage);

                jsonWriter.WritePropertyName(StringUtility.ToCamelCase(propertyName));
                serializer.Serialize(jsonWriter, propertyValue);
            }

            jsonWriter.WriteEndObject();
        }

        internal static SingleImage? ParseToSingleImageProxyType(this JsonReader jsonReader, JsonSerializer serializer)
        {
            // The content type must be registered for SingleImage, otherwise reading stops with an
            // AdaptiveImagesException.
            var blockType = _blockTypeRepository.Service.Load(typeof(SingleImage));
            if (blockType == null)
            {
                throw new AdaptiveImagesException("Unable to load content type for block type: " + nameof(SingleImage));
            }

            var blockData = _blockDataFactory.Service.CreateInstance(blockType);
            // Adds the content type's properties to the fresh block without setting their values,
            // so the converter has a property bag to fill.
            _blockDataBuilder.Service.AddProperties(blockData, new BuildingContext(blockType) {SetPropertyValues = false});

            // A result that is not a SingleImage becomes null and is returned as null.
            var singleImage = _blockDataConverter.ReadJson(jsonReader, typeof(SingleImage), blockData, serializer) as SingleImage;
            if (singleImage is null)
            {
                return null;
            }

            if (singleImage.IsSet())
            {
                return singleImage;
            }

            // Workaround for CMS12 SP1 where the regular `ReadJson` yields a null-object value.
            var proxyImage = System.Text.Json.JsonSerializer.Deserialize<SingleImage>(jsonReader.ReadAll());
            foreach (var propertyName in ImageConverterHelpers.SingleImagePropertyNames)
            {
                var propertyInfo = typeof(SingleImage).GetProperty(propertyName);
                var propertyValue = propertyInfo?.GetValue(proxyImage);

                propertyInfo?.SetValue(singleImage, propertyValue);
                // Both the CLR property and the property bag entry are written so the two views of
                // the block hold the same value.
                singleImage.Property[propertyName].Value = propertyValue;
            }

            return singleImage;
        }

        /// <summary>
        /// Works like the SingleImage reader, but the fallback copies values one form factor at a
        /// time.
        /// </summary>
        internal static AdaptiveImage? ParseToAdaptiveImageProxyType(this JsonReader jsonReader, JsonSerializer serializer)
        {
            var blockType = _blockTypeRepository.Service.Load(typeof(AdaptiveImage));
            if (blockType == null)
            {
                throw new AdaptiveImagesException("Unable to load content type for block type: " + nameof(AdaptiveImage));
            }

            var blockData = _blockDataFactory.Service.CreateInstance(blockType);
            _blockDataBuilder.Service.AddProperties(blockData, new BuildingContext(blockType) {SetPropertyValues = false});

            var adaptiveImage = _blockDataConverter.ReadJson(jsonReader, typeof(AdaptiveImage), blockData, serializer) as AdaptiveImage;
            if (adaptiveImage is null)
            {
                return null;
            }

            if (adaptiveImage.IsSet())
            {
                return adaptiveImage;
            }

            // Workaround for CMS12 SP1 where the regular `ReadJson` yields a null-object value.
            var proxyImage = System.Text.Json.JsonSerializer.Deserialize<AdaptiveImage>(jsonReader.ReadAll());
            foreach (var propertyName in ImageConverterHelpers.AdaptiveImagePropertyNames)
            {
                // Every listed form-factor name must exist on AdaptiveImage, otherwise an
                // AdaptiveImagesException is thrown.
                var property = typeof(AdaptiveImage).GetProperty(propertyName)
                               ?? throw new AdaptiveImagesException($"Expected a {propertyName} property");

                // Only form factors that deserialized to a SingleImage are copied, so a null one
                // leaves the block's value as the converter set it.
                if (property?.GetValue(proxyImage) is SingleImage proxyFormFactor)
                {
                    // The copy target is the block's own form-factor object taken from its
                    // property bag, and it must be ContentData.
                    var formFactor = adaptiveImage.Property[propertyName].Value as ContentData
                                     ?? throw new AdaptiveImagesException("Unexpected form factor type");

                    foreach (var proxyPropertyName in ImageConverterHelpers.SingleImagePropertyNames)
                    {
                        var propertyInfo = typeof(SingleImage).GetProperty(proxyPropertyName);
                        var propertyValue = propertyInfo?.GetValue(proxyFormFactor);

                        propertyInfo?.SetValue(formFactor, propertyValue);
                        // Keeps the form factor's property bag in step with the CLR property just
                        // set.
                        formFactor.Property[proxyPropertyName].Value = propertyValue;
                    }
                }
            }

            return adaptiveImage;
        }
    }
}
