using EPiServer.Core;
using Newtonsoft.Json;

namespace AdaptiveImages.Models;

public static class ImageJsonExtensions
{
	/// <summary>
	/// Serializes a SingleImage or an AdaptiveImage through the JSON converter named on its class.
	/// </summary>
	public static string ToJson(this BlockData image, Formatting formatting = Formatting.None)
	{
		return JsonConvert.SerializeObject(image, formatting);
	}
}
