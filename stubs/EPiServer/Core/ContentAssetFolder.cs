// Plain stand-in for the CMS API (not the real product): the folder holding one content item's own assets.
using EPiServer.DataAnnotations;

namespace EPiServer.Core;

/// <summary>Stored with its owner as ParentLink (see ContentAssetHelper).</summary>
[ContentType(GUID = "5a0d5b4c-9a51-4b0e-8c55-2f6f0a3b1c02", AvailableInEditMode = false)]
public class ContentAssetFolder : ContentFolder
{
}
