// Plain stand-in for the CMS API (not the real product): a media file (content with a binary).
using EPiServer.Framework.Blobs;
using Microsoft.AspNetCore.StaticFiles;

namespace EPiServer.Core;

public class MediaData : ContentData, IContent
{
    private static readonly FileExtensionContentTypeProvider MimeTypes = new FileExtensionContentTypeProvider();
    private string _mimeType;

    public string Name { get => ContentName; set => ContentName = value; }

    public ContentReference ContentLink { get => ContentLinkValue; set => ContentLinkValue = value ?? ContentReference.EmptyReference; }

    public Guid ContentGuid { get => ContentGuidValue; set => ContentGuidValue = value; }

    public int ContentTypeID { get => ContentTypeIdValue; set => ContentTypeIdValue = value; }

    public ContentReference ParentLink { get => ParentLinkValue; set => ParentLinkValue = value ?? ContentReference.EmptyReference; }

    /// <summary>The stored file.</summary>
    public Blob BinaryData { get; set; }

    /// <summary>The file name used in the media URL.</summary>
    public string RouteSegment { get; set; }

    /// <summary>Set explicitly, or else found from the file extension of the route segment, the name or the blob.</summary>
    public string MimeType
    {
        get
        {
            if (_mimeType != null)
                return _mimeType;
            foreach (var fileName in new[] { RouteSegment, Name, BinaryData?.ID?.AbsolutePath })
            {
                if (!string.IsNullOrEmpty(fileName) && MimeTypes.TryGetContentType(fileName, out var mimeType))
                    return mimeType;
            }

            return "application/octet-stream";
        }
        set => _mimeType = value;
    }
}
