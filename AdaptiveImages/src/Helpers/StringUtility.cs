namespace AdaptiveImages.Helpers;

public static class StringUtility
{
    /// <summary>
    /// Lowers the first character, so "FocalPointX" becomes "focalPointX"; null or empty text is
    /// returned as is.
    /// </summary>
    public static string ToCamelCase(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        return char.ToLowerInvariant(value[0]) + value.Substring(1);
    }
}
