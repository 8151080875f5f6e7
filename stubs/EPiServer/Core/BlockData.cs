// Plain stand-in for the CMS API (not the real product): a block (a reusable group of properties).
namespace EPiServer.Core;

/// <summary>
/// A block used as a property value is a local block (not IContent). A shared block made by the
/// content repository's GetDefault is a proxy of the block type that also implements IContent.
/// </summary>
public abstract class BlockData : ContentData
{
}
