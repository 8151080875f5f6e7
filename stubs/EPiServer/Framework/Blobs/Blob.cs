// Plain stand-in for the CMS API (not the real product): a stored binary file.
namespace EPiServer.Framework.Blobs;

public class Blob
{
    private readonly InMemoryBlobFactory _store;

    internal Blob(Uri id, InMemoryBlobFactory store)
    {
        ID = id;
        _store = store;
    }

    public Uri ID { get; }

    /// <summary>The stored bytes; throws FileNotFoundException when nothing has been written.</summary>
    public byte[] ReadAllBytes() => _store.Read(ID) ?? throw new FileNotFoundException($"No data stored for blob '{ID}'");

    /// <summary>Stores the bytes (replacing earlier ones).</summary>
    public void Write(byte[] bytes) => _store.Write(ID, bytes ?? throw new ArgumentNullException(nameof(bytes)));
}
