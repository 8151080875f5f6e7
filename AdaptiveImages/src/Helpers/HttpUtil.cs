/*
 * Treats a status code as success when its numeric value is between 200 and 299 inclusive.
 */
using System.Net;

namespace AdaptiveImages.Helpers;

internal static class HttpUtil
{
    public static bool IsSuccessStatusCode(this HttpStatusCode statusCode)
    {
        var value = (int)statusCode;

        return value >= 200 && value <= 299;
    }
}
