// Plain stand-in for the CMS API (not the real product): the status of a content version.
namespace EPiServer.Core;

public enum VersionStatus
{
    /// <summary>Not saved yet (new content or a new language branch).</summary>
    NotCreated = 0,
    /// <summary>Saved without publishing.</summary>
    CheckedOut = 1,
    Published = 2,
}
