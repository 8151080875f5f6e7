/*
 * System.Text.Json converter for AdaptiveImage. Reading creates a new AdaptiveImage and fills each
 * form-factor property named in the JSON with a SingleImage read by a nested token loop. Writing
 * emits every form factor in AdaptiveImagePropertyNames order through
 * ImageConverterHelpers.WriteSingleImage, so output and input use the same camel-cased, flat
 * layout.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AdaptiveImages.Shell.Json.Serialization
{
    internal class AdaptiveImageConverter : JsonConverter<AdaptiveImage>
    {
        private readonly Injected<IBlockPropertyFactory> _blockPropertyFactory;

        /// <summary>
        /// Expects the reader on the image's StartObject and returns at the next EndObject, leaving
        /// the reader there for the caller's loop. Values are expected to be flat strings and
        /// numbers.
        /// </summary>
        private SingleImage ReadSingleImage(ref Utf8JsonReader reader)
        {
            SingleImage singleImage = new SingleImage();

            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new InvalidOperationException("Unexpected token type for single image deserialization");
            }

            string propertyName;
            // Held across tokens, so each value token is applied to the property named just before
            // it.
            PropertyInfo? imageProperty = null;

            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.EndObject:
                        return singleImage;
                    case JsonTokenType.PropertyName:
                        propertyName = reader.GetString();
                        if (string.IsNullOrWhiteSpace(propertyName))
                        {
                            throw new AdaptiveImagesException("Unexpected empty property name");
                        }

                        // An unknown name leaves imageProperty null, so its value is skipped
                        // rather than failing.
                        imageProperty = typeof(SingleImage).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        break;
                    case JsonTokenType.String:
                        if (imageProperty != null)
                        {
                            // String values are assigned as they are, so the matched property must
                            // accept a string.
                            imageProperty.SetValue(singleImage, reader.GetString());
                        }
                        break;
                    case JsonTokenType.Number:
                        if (imageProperty != null)
                        {
                            // Width and Height are read as Int32 and other numbers as double:
                            // "left": 12.5 sets 12.5, while "width": 12.5 makes GetInt32 throw a
                            // FormatException.
                            if (imageProperty.Name is "Width" or "Height")
                            {
                                imageProperty.SetValue(singleImage, reader.GetInt32());
                            }
                            else
                            {
                                imageProperty.SetValue(singleImage, reader.GetDouble());
                            }
                        }
                        // Other tokens, such as null or booleans, are skipped and leave the
                        // property at its default.
                        break;
                }
            }

            // Reached only when the input ends before the image's closing brace.
            throw new AdaptiveImagesException("Unexpected JSON for SingleImage deserialization");
        }

        /// <summary>
        /// Any object value whose preceding property name matches an AdaptiveImage property,
        /// ignoring case, is read as a SingleImage; other tokens are skipped. Returns on the
        /// adaptive image's own EndObject.
        /// </summary>
        public override AdaptiveImage? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            AdaptiveImage adaptiveImage = new AdaptiveImage();

            // Remembers the most recent property name until another replaces it.
            string? propertyName = null;

            // ReadSingleImage consumes the nested image's EndObject, so the EndObject that stops
            // this loop is the adaptive image's own.
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.StartObject:
                        if (!string.IsNullOrWhiteSpace(propertyName))
                        {
                            var property = typeof(AdaptiveImage).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            if (property != null)
                            {
                                // Each form factor is a plain new SingleImage, not one created by
                                // the block property factory.
                                property.SetValue(adaptiveImage, ReadSingleImage(ref reader));
                            }
                        }
                        break;
                    case JsonTokenType.PropertyName:
                        propertyName = reader.GetString();
                        break;
                }
            }

            return adaptiveImage;
        }

        public override void Write(Utf8JsonWriter writer, AdaptiveImage value, JsonSerializerOptions options)
        {
            // A null value writes nothing, not even a JSON null.
            if (value is null) return;

            writer.WriteStartObject();

            foreach (var formFactorOption in ImageConverterHelpers.AdaptiveImagePropertyNames)
            {
                // Names are written with a lowered first letter, for example "large".
                writer.WritePropertyName(ImageConverterHelpers.FormatPropertyName(formFactorOption));

                // Every form factor must hold a SingleImage, and a null one throws rather than
                // being written as null.
                var formFactorInstance = value.GetType().GetProperty(formFactorOption)?.GetValue(value) as SingleImage
                    ?? throw new AdaptiveImagesException("Expected a SingleImage instance for form factor " + formFactorOption);

                ImageConverterHelpers.WriteSingleImage(ref writer, formFactorInstance, options);
            }

            writer.WriteEndObject();
            writer.Flush();
        }
    }
}
