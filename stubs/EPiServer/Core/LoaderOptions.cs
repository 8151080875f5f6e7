// Plain stand-in for the CMS API (not the real product): options for loading content.
using System.Collections;

namespace EPiServer.Core;

/// <summary>Collection-initialisable list of loader options.</summary>
public class LoaderOptions : IEnumerable<LoaderOption>
{
    private readonly List<LoaderOption> _options = new();

    public void Add(LoaderOption option) => _options.Add(option);

    public IEnumerator<LoaderOption> GetEnumerator() => _options.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class LoaderOption
{
}

/// <summary>Which language branch to load.</summary>
public class LanguageLoaderOption : LoaderOption
{
    private LanguageLoaderOption()
    {
    }

    internal bool UseMasterLanguage { get; private init; }

    /// <summary>Load the master language branch.</summary>
    public static LanguageLoaderOption MasterLanguage() => new LanguageLoaderOption { UseMasterLanguage = true };
}
