// Plain stand-in for the CMS API (not the real product): a process-wide object cache.
using System.Collections.Concurrent;

namespace EPiServer;

public static class CacheManager
{
    private static readonly ConcurrentDictionary<string, object> Entries = new();

    /// <summary>The cached object, or null.</summary>
    public static object Get(string key) => Entries.TryGetValue(key, out var value) ? value : null;

    public static void Insert(string key, object value) => Entries[key] = value;
}
