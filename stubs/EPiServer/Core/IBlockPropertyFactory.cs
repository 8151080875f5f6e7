// Plain stand-in for the CMS API (not the real product): creates block instances for block properties.
namespace EPiServer.Core;

public interface IBlockPropertyFactory
{
    /// <summary>A new local block of the content type with that GUID.</summary>
    BlockData Create(Guid contentTypeGuid);
}
