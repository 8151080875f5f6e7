// Plain stand-in for the CMS API (not the real product): the component definitions of the editing interface.
namespace EPiServer.Shell.ViewComposition;

public interface IComponentManager
{
    /// <summary>The one instance of the [Component] class with that full name, or null.</summary>
    ComponentDefinitionBase GetComponentDefinition(string definitionName);
}
