/*
 * Shared pieces for the image JSON converters. Fixed lists of property names drive reading,
 * writing and property-bag copying by reflection. A formatter lowers the first character of a
 * name. A writer emits a SingleImage in list order with per-property null handling, and another
 * helper copies CLR property values into a block's property bag.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using System.Reflection;
using System.Text.Json;

namespace AdaptiveImages.Shell.Json.Serialization
{
    internal class ImageConverterHelpers
    {
        /// <summary>
        /// A null image writes nothing, so the caller must have written a property name the JSON
        /// will then lack a value for.
        /// </summary>
        internal static void WriteSingleImage(ref Utf8JsonWriter writer, SingleImage? value, JsonSerializerOptions options)
        {
            if (value is null) return;

            writer.WriteStartObject();

            foreach (var singleImageProperty in SingleImagePropertyNames)
            {
                writer.WritePropertyName(FormatPropertyName(singleImageProperty));

                // The value may still be null, and each case below checks before casting.
                var singleImagePropertyValue = value.GetType().GetProperty(singleImageProperty)?.GetValue(value)!;

                switch (singleImageProperty)
                {
                    case nameof(SingleImage.Id):
                    case nameof(SingleImage.Provider):
                    case nameof(SingleImage.Filename):
                    case nameof(SingleImage.AlternateText):
                        if (singleImagePropertyValue != null)
                        {
                            writer.WriteStringValue((string)singleImagePropertyValue);
                        }
                        else
                        {
                            writer.WriteNullValue();
                        }
                        break;

                    case nameof(SingleImage.Width):
                    case nameof(SingleImage.Height):
                        if (singleImagePropertyValue != null)
                        {
                            writer.WriteNumberValue((int)singleImagePropertyValue);
                        }
                        else
                        {
                            writer.WriteNullValue();
                        }
                        break;

                    case nameof(SingleImage.Right):
                    case nameof(SingleImage.Bottom):
                    case nameof(SingleImage.Left):
                    case nameof(SingleImage.Top):
                        // The four crop edges are all-or-nothing. If any is set, missing ones are
                        // written as 0: Left 10 with the rest null gives bottom 0, left 10, right
                        // 0, top 0. If none is set, all four are null.
                        if ((value.Top.HasValue || value.Bottom.HasValue || value.Left.HasValue || value.Right.HasValue)
                            && singleImagePropertyValue == null)
                        {
                            singleImagePropertyValue = 0d;
                        }

                        if (singleImagePropertyValue != null)
                        {
                            // The boxed value is cast to double, so the edge properties must hold
                            // doubles.
                            writer.WriteNumberValue((double)singleImagePropertyValue);
                        }
                        else
                        {
                            writer.WriteNullValue();
                        }
                        break;

                    case nameof(SingleImage.FocalPointX):
                    case nameof(SingleImage.FocalPointY):
                        // The focal point pair follows the same rule, so a lone X of 0.3 writes Y
                        // as 0.
                        if ((value.FocalPointX.HasValue || value.FocalPointY.HasValue)
                            && singleImagePropertyValue == null)
                        {
                            singleImagePropertyValue = 0d;
                        }
                        if (singleImagePropertyValue != null)
                        {
                            writer.WriteNumberValue((double)singleImagePropertyValue);
                        }
                        else
                        {
                            writer.WriteNullValue();
                        }
                        break;
                    // Any listed name without a case here is written as null.
                    default:
                        writer.WriteNullValue();
                        break;
                }
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// A new array is returned on each access, in the order Large, Medium, Small, which is the
        /// order written.
        /// </summary>
        internal static string[] AdaptiveImagePropertyNames => new[] { nameof(AdaptiveImage.Large), nameof(AdaptiveImage.Medium), nameof(AdaptiveImage.Small) };
        /// <summary>
        /// The order here is the order properties are written, with the focal point pair last.
        /// </summary>
        internal static string[] SingleImagePropertyNames => new[]
        {
            nameof(SingleImage.AlternateText), nameof(SingleImage.Bottom), nameof(SingleImage.Filename), nameof(SingleImage.Height), nameof(SingleImage.Id),
            nameof(SingleImage.Left), nameof(SingleImage.Provider), nameof(SingleImage.Right), nameof(SingleImage.Top), nameof(SingleImage.Width),
            nameof(SingleImage.FocalPointX), nameof(SingleImage.FocalPointY)
        };

        /// <summary>
        /// "FocalPointX" becomes "focalPointX", and an empty name throws because it has no first
        /// character.
        /// </summary>
        internal static string FormatPropertyName(string propertyName) => propertyName[0].ToString().ToLowerInvariant() + propertyName.Substring(1);

        /// <summary>
        /// Only names already present in the bag are copied, so a bag lacking one is skipped
        /// instead of failing.
        /// </summary>
        internal static void PopulatePropertyBag(SingleImage singleImage)
        {
            foreach (var propertyName in SingleImagePropertyNames)
            {
                if (singleImage.Property.Contains(propertyName))
                {
                    var propertyValue = typeof(SingleImage).GetProperty(propertyName)?.GetValue(singleImage);
                    singleImage.Property[propertyName].Value = propertyValue;
                }
            }
        }
    }
}
