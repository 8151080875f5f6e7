// Media type of the example site's images.
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace Site.Models;

[ContentType(GUID = "5d3c5f0e-4d7a-4a51-9a55-2f8a4ab1c002", DisplayName = "Image file")]
public class ImageFile : ImageData
{
}
