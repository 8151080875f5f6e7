// Plain stand-in for the CMS API (not the real product): adds items to the editing interface's menu.
namespace EPiServer.Shell.Navigation;

public interface IMenuProvider
{
    IEnumerable<MenuItem> GetMenuItems();
}
