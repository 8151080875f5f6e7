/*
 * Converts an adaptive image to and from JSON with Newtonsoft. Reading hands any non-null token to
 * the proxy-type parse extension. Writing builds one JSON object with a camel-cased property for
 * each name in ImageConverterHelpers.AdaptiveImagePropertyNames, and WriteAsJsonObject writes each
 * value as a single image.
 */
using System;
using AdaptiveImages.Helpers;
using AdaptiveImages.Models;
using AdaptiveImages.Shell.Json.Serialization;
using Newtonsoft.Json;

namespace AdaptiveImages.Shell.Json
{
    /// <summary>
    /// Newtonsoft converter for <see cref="AdaptiveImage"/>: reads through the CMS block converter
    /// and writes the three form factors as single image objects.
    /// </summary>
    public class AdaptiveImageConverter : JsonConverter<AdaptiveImage>
    {
        public override AdaptiveImage ReadJson(JsonReader reader, Type objectType, AdaptiveImage existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null image rather than an empty one; every other token goes to
            // the parse extension along with the same serializer.
            return reader.TokenType == JsonToken.Null ? null : reader.ParseToAdaptiveImageProxyType(serializer);
        }

        public override void WriteJson(JsonWriter writer, AdaptiveImage value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            // The order of the names in the helper list sets the order of the properties in the
            // JSON output.
            foreach (var formFactor in ImageConverterHelpers.AdaptiveImagePropertyNames)
            {
                writer.WritePropertyName(formFactor.ToCamelCase());
                // Each name is looked up on AdaptiveImage by reflection, so every listed name must
                // match a public property holding a SingleImage. If it does not, GetProperty
                // returns null and the GetValue call throws, or the cast fails.
                writer.WriteAsJsonObject((SingleImage)typeof(AdaptiveImage).GetProperty(formFactor).GetValue(value), serializer);
            }
            writer.WriteEndObject();
        }
    }
}
