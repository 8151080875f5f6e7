// Plain stand-in for the CMS API (not the real product): creates and finds blobs.
namespace EPiServer.Framework.Blobs;

public interface IBlobFactory
{
    /// <summary>The blob with that ID (reading it throws when nothing was written).</summary>
    Blob GetBlob(Uri id);

    /// <summary>A new, empty blob whose ID ends with the extension (e.g. ".jpg").</summary>
    Blob CreateBlob(string extension);
}
