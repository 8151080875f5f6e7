/*
 * Holds the TinyMCE add-on settings: an optional block content type id and an image conversion
 * behavior.
 */
using AdaptiveImages.TinyMce;

namespace AdaptiveImages.Configuration
{
	public class AddonTinyMceSettings : IAddonTinyMceSettings
	{
		public static string PluginName = "TinyMceAdaptiveImagePlugin";
		public int? BlockContentTypeId { get; set; }
		public ImageConversionBehavior ImageConversionBehavior { get; set; }
	}
}
