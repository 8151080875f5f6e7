/*
 * Null-returning readers that walk a path of nested property names through a System.Text.Json
 * element. TryGetProperty does the walk. The array, string and integer readers take its result and
 * check the value kind, returning null or 0 when a name is missing or the kind differs.
 */
using System.Text.Json;

namespace AdaptiveImages.Shell.Json
{
	internal static class JsonElementExtensions
	{
		public static JsonElement? TryGetProperty(this JsonElement element, params string[] propertyNames)
		{
			if (propertyNames.Length == 0)
			{
				return null;
			}

			// Binds to JsonElement's own single-name method, not this extension, so the element
			// must be an object. Example: path a, b on {"a":{"b":1}} finds a here, b at i = 1, and
			// returns the number 1.
			if (element.TryGetProperty(propertyNames[0], out var elem))
			{
				var nestedElement = elem;
				if (propertyNames.Length == 1)
				{
					return nestedElement;

				}
				for (var i = 1; i < propertyNames.Length; i++)
				{
					if (nestedElement.TryGetProperty(propertyNames[i], out var nestedElem))
					{
						nestedElement = nestedElem;
					}
					else
					{
						return null;
					}

					if (i == propertyNames.Length - 1)
					{
						return nestedElement;
					}
				}
			}

			return null;
		}

		public static JsonElement.ArrayEnumerator? TryGetArray(this JsonElement element, params string[] propertyNames)
		{
			if (propertyNames.Length == 0)
			{
				return null;
			}

			var propertyElement = element.TryGetProperty(propertyNames);
			if (!propertyElement.HasValue)
			{
				return null;
			}

			if (propertyElement.Value.ValueKind == JsonValueKind.Array)
			{
				return propertyElement.Value.EnumerateArray();
			}

			return null;
		}

		public static string TryGetString(this JsonElement element, params string[] propertyNames)
		{
			if (propertyNames.Length == 0)
			{
				return null;
			}

			var propertyElement = element.TryGetProperty(propertyNames);
			if (!propertyElement.HasValue)
			{
				return null;
			}

			if (propertyElement.Value.ValueKind == JsonValueKind.String)
			{
				return propertyElement.Value.GetString();
			}

			return null;
		}

		/// <summary>
		/// Zero also comes back for an empty or missing path, a non-number, or a number outside
		/// Int32 range, so callers cannot tell those from a real 0.
		/// </summary>
		public static int TryGetInt32(this JsonElement element, params string[] propertyNames)
		{
			if (propertyNames.Length == 0)
			{
				return 0;
			}

			var propertyElement = element.TryGetProperty(propertyNames);
			if (!propertyElement.HasValue)
			{
				return 0;
			}

			if (propertyElement.Value.ValueKind == JsonValueKind.Number)
			{
				if (propertyElement.Value.TryGetInt32(out int result))
				{
					return result;
				}
			}

			return 0;
		}
	}
}
