/*
 * Declares the settable TinyMCE settings contract that AddonTinyMceSettings implements.
 */
using AdaptiveImages.TinyMce;

namespace AdaptiveImages.Configuration
{
	public interface IAddonTinyMceSettings
	{
		int? BlockContentTypeId { get; set; }
		ImageConversionBehavior ImageConversionBehavior { get; set; }
	}
}
