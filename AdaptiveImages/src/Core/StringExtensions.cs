namespace AdaptiveImages.Core
{
	public static class StringExtensions
	{
		/// <summary>
		/// Null, empty or whitespace gives "/"; otherwise the trimmed value ends with exactly one
		/// added slash if it lacked one, e.g. " a/b " becomes "a/b/".
		/// </summary>
		public static string AppendTrailingSlash(this string s)
		{
			if (string.IsNullOrWhiteSpace(s))
				return "/";
			var slash = s.Trim();
			if (slash[slash.Length - 1] != '/')
				slash = slash + '/';
			return slash;
		}
	}
}
