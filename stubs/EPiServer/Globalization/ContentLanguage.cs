// Plain stand-in for the CMS API (not the real product): the language content is read in.
using System.Globalization;

namespace EPiServer.Globalization;

public static class ContentLanguage
{
    private static readonly CultureInfo MasterLanguage = CultureInfo.GetCultureInfo("en");
    private static readonly AsyncLocal<CultureInfo> Preferred = new();

    /// <summary>Set by the host per request (it flows with the async call); "en" (the master language) when not set.</summary>
    public static CultureInfo PreferredCulture
    {
        get => Preferred.Value ?? MasterLanguage;
        set => Preferred.Value = value;
    }
}
