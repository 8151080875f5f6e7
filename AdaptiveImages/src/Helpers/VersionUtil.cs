using System.Reflection;

namespace AdaptiveImages.Helpers;

internal static class VersionUtil
{
    /// <summary>
    /// The module's name, which also names the folder of its precompiled views.
    /// </summary>
    internal const string ModuleName = "AdaptiveImages";

    internal static string Version => typeof(VersionUtil).Assembly.GetName().Version?.ToString(3) ?? "1.0.0";

    /// <summary>
    /// Path of a client resource of the module that holds the given type.
    /// </summary>
    internal static string GetResourcePath(Type type, string path)
    {
        return $"/{type.Assembly.GetName().Name}/{Version}/{path.TrimStart('/')}";
    }
}
