// Plain stand-in for the CMS API (not the real product): how content is saved.
namespace EPiServer.DataAccess;

public enum SaveAction
{
    /// <summary>Save without publishing (versionable content gets status CheckedOut).</summary>
    Save = 0,
    /// <summary>Save and publish (versionable content gets status Published).</summary>
    Publish = 1,
}
