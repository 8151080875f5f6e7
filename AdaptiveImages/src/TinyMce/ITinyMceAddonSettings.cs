/*
 * Mutable settings: an optional block content type id and image conversion behavior.
 */
namespace AdaptiveImages.TinyMce
{
    public interface ITinyMceAddonSettings
    {
        int? BlockContentTypeId { get; set; }
        ImageConversionBehavior ImageConversionBehavior { get; set; }
    }
}
