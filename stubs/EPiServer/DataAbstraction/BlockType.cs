// Plain stand-in for the CMS API (not the real product): the content type of a block.
namespace EPiServer.DataAbstraction;

public class BlockType : ContentType
{
}
