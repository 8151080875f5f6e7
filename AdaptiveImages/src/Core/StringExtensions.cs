/*
 * Trims a string and appends "/" unless it already ends with one; blank or null input yields "/".
 */
namespace AdaptiveImages.Core
{
	public static class StringExtensions
	{
		public static string AppendTrailingSlash(this string s)
		{
			if (string.IsNullOrWhiteSpace(s))
				return "/";
			var trimmed = s.Trim();
			if (trimmed[trimmed.Length - 1] != '/')
				trimmed = trimmed + '/';
			return trimmed;
		}
	}
}
