// Plain stand-in for the CMS API (not the real product): an image file.
namespace EPiServer.Core;

public class ImageData : MediaData
{
}
