// Plain stand-in for the CMS API (not the real product): translated texts from XML resources.
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using EPiServer.Internal;
using EPiServer.ServiceLocation;

namespace EPiServer.Framework.Localization;

/// <summary>
/// Texts come from the embedded resources of the loaded assemblies whose name contains ".lang."
/// and ends with ".xml", shaped &lt;languages&gt;&lt;language id="en"&gt;&lt;a&gt;&lt;b&gt;text&lt;/b&gt;...
/// The key "/a/b" is the element path below &lt;language&gt; (names compared ignoring case). The
/// language is CultureInfo.CurrentUICulture, then its parents, then "en".
/// </summary>
public class LocalizationService
{
    private static readonly LocalizationService Default = new();
    private readonly object _lock = new();
    private readonly HashSet<Assembly> _read = new();
    private readonly List<XElement> _languages = new();

    /// <summary>The registered service, or a default one before the service locator is set.</summary>
    public static LocalizationService Current =>
        ServiceLocator.Current.TryGetExistingInstance(out LocalizationService service) ? service : Default;

    /// <summary>The text, or "[Missing text '/a/b' for 'en']".</summary>
    public string GetString(string resourceKey) =>
        Find(resourceKey) ?? $"[Missing text '{resourceKey}' for '{Languages().First()}']";

    /// <summary>The text, or the fallback.</summary>
    public string GetString(string resourceKey, string fallback) => Find(resourceKey) ?? fallback;

    /// <summary>The text, or (with Echo) the key, or the missing-text message.</summary>
    public string GetString(string resourceKey, FallbackBehaviors fallbackBehavior) =>
        Find(resourceKey) ?? (fallbackBehavior.HasFlag(FallbackBehaviors.Echo) ? resourceKey : GetString(resourceKey));

    private string Find(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return null;
        var path = key.Split('/', StringSplitOptions.RemoveEmptyEntries);
        foreach (var language in Languages())
        {
            foreach (var root in LanguageElements(language))
            {
                var element = root;
                foreach (var name in path)
                {
                    element = element.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
                    if (element == null)
                        break;
                }

                if (element != null && !element.HasElements)
                    return element.Value;
            }
        }

        return null;
    }

    private static IEnumerable<string> Languages()
    {
        for (var culture = CultureInfo.CurrentUICulture; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
            yield return culture.Name;
        yield return "en";
    }

    private IEnumerable<XElement> LanguageElements(string language)
    {
        lock (_lock)
        {
            foreach (var assembly in LoadedTypes.Assemblies().Where(a => !_read.Contains(a)))
            {
                _read.Add(assembly);
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.Contains(".lang.", StringComparison.OrdinalIgnoreCase) && n.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                {
                    using var stream = assembly.GetManifestResourceStream(name);
                    if (stream != null)
                        _languages.AddRange(XDocument.Load(stream).Root?.Elements().Where(e => e.Name.LocalName.Equals("language", StringComparison.OrdinalIgnoreCase)) ?? Enumerable.Empty<XElement>());
                }
            }

            return _languages.Where(e => string.Equals((string)e.Attribute("id"), language, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
