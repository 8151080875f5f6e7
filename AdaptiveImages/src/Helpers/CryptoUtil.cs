using System.Security.Cryptography;
using System.Text;

namespace AdaptiveImages.Helpers;

internal static class CryptoUtil
{
    /// <summary>
    /// The stamp of an image request: a hash of the provider, image ID and width (0 for none), so
    /// a URL whose values were changed no longer matches its stamp.
    /// </summary>
    internal static string GenerateImageRequestHash(string provider, string imageId, int width)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{provider}|{imageId}|{width}"));
        return Convert.ToHexString(hash, 0, 12).ToLowerInvariant();
    }
}
