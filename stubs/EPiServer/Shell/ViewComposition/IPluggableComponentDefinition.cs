// Plain stand-in for the CMS API (not the real product): a component that can be shown to some roles.
namespace EPiServer.Shell.ViewComposition;

public interface IPluggableComponentDefinition
{
    /// <summary>The roles that see the component.</summary>
    ICollection<string> AllowedRoles { get; }
}
