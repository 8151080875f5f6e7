// Plain stand-in for the CMS API (not the real product): content with a version status.
namespace EPiServer.Core;

public interface IVersionable
{
    VersionStatus Status { get; set; }
}
