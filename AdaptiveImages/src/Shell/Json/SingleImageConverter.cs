using System;
using AdaptiveImages.Models;
using Newtonsoft.Json;

namespace AdaptiveImages.Shell.Json
{
    /// <summary>
    /// Newtonsoft converter for <see cref="SingleImage"/>: reads through the CMS block converter
    /// and writes every image property in camel case.
    /// </summary>
    public class SingleImageConverter : JsonConverter<SingleImage>
    {
        public override SingleImage ReadJson(JsonReader reader, Type objectType, SingleImage existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : reader.ParseToSingleImageProxyType(serializer);
        }

        public override void WriteJson(JsonWriter writer, SingleImage value, JsonSerializer serializer)
        {
            writer.WriteAsJsonObject(value, serializer);
        }
    }
}
