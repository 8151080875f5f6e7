/*
 * System.Text.Json converter for SingleImage. Reading creates the image through the block property
 * factory when one is available, otherwise with new. It then fills properties from a flat token
 * loop and copies the values into the property bag. Writing hands non-null images to
 * ImageConverterHelpers.WriteSingleImage and flushes.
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
    internal class SingleImageConverter : JsonConverter<SingleImage>
    {
        private static readonly Injected<IBlockPropertyFactory> _blockPropertyFactory;

        private static bool HasBlockPropertyFactory
        {
            get
            {
                // The factory counts as available unless the accessor's target is of a type named
                // EmptyServiceProvider, so a null accessor or target also counts as available.
                return _blockPropertyFactory.Accessor?.Target?.GetType().Name != "EmptyServiceProvider";
            }
        }

        public override SingleImage? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Through the factory the image is created from the SingleImage content type's GUID,
            // so it comes with that type's property bag.
            var singleImage = HasBlockPropertyFactory
                ? (SingleImage)_blockPropertyFactory.Service.Create(new Guid(SingleImage.ContentTypeGuid))
                : new SingleImage();

            string? propertyName;
            // Held across tokens, so each value lands on the property named just before it, and
            // unknown names leave it null so their values are skipped.
            PropertyInfo? imageProperty = null;

            // Reads up to the image's own EndObject, so the tokens after it are left to the caller.
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.PropertyName:
                        propertyName = reader.GetString();
                        if (string.IsNullOrWhiteSpace(propertyName))
                        {
                            throw new AdaptiveImagesException("Unexpected empty property name");
                        }

                        imageProperty = typeof(SingleImage).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        break;
                    case JsonTokenType.String:
                        if (imageProperty != null)
                        {
                            imageProperty.SetValue(singleImage, reader.GetString());
                        }
                        break;
                    case JsonTokenType.Number:
                        if (imageProperty != null)
                        {
                            // Width and Height take Int32, other numbers take double, and a
                            // fractional width makes GetInt32 throw.
                            if (imageProperty.Name is "Width" or "Height")
                            {
                                imageProperty.SetValue(singleImage, reader.GetInt32());
                            }
                            else
                            {
                                imageProperty.SetValue(singleImage, reader.GetDouble());
                            }
                        }
                        break;
                }
            }

            // Copies the values just set into the property bag so block-based consumers see them
            // too.
            ImageConverterHelpers.PopulatePropertyBag(singleImage);
            return singleImage;
        }

        public override void Write(Utf8JsonWriter writer, SingleImage? value, JsonSerializerOptions options)
        {
            // A null image writes nothing.
            if (value is not null)
            {
                ImageConverterHelpers.WriteSingleImage(ref writer, value, options);
                writer.Flush();
            }
        }
    }
}
