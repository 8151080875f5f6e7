// Plain stand-in for the CMS API (not the real product): blobs kept in memory.
using System.Collections.Concurrent;

namespace EPiServer.Framework.Blobs;

public class InMemoryBlobFactory : IBlobFactory
{
    private readonly ConcurrentDictionary<Uri, byte[]> _data = new();

    public Blob GetBlob(Uri id) => new Blob(id ?? throw new ArgumentNullException(nameof(id)), this);

    public Blob CreateBlob(string extension) => new Blob(new Uri($"blob://default/{Guid.NewGuid():N}{extension}"), this);

    internal byte[] Read(Uri id) => _data.TryGetValue(id, out var bytes) ? bytes : null;

    internal void Write(Uri id, byte[] bytes) => _data[id] = bytes.ToArray();
}
