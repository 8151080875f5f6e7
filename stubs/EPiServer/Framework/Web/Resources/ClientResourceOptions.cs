// Plain stand-in for the CMS API (not the real product): options for the editing interface's scripts.
namespace EPiServer.Framework.Web.Resources;

public class ClientResourceOptions
{
    /// <summary>Whether unminified (debug) scripts are served.</summary>
    public bool Debug { get; set; }
}
