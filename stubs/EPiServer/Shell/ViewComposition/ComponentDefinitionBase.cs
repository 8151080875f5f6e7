// Plain stand-in for the CMS API (not the real product): the base of component definitions.
namespace EPiServer.Shell.ViewComposition;

public abstract class ComponentDefinitionBase : IPluggableComponentDefinition
{
    protected ComponentDefinitionBase(string widgetType)
    {
        WidgetType = widgetType;
    }

    /// <summary>The client-side widget that renders the component.</summary>
    public string WidgetType { get; }

    public int SortOrder { get; set; }

    public string[] Categories { get; set; } = Array.Empty<string>();

    /// <summary>The localization path of the component's title and description.</summary>
    public string LanguagePath { get; set; }

    /// <summary>The places of the editing interface the component is added to.</summary>
    public string[] PlugInAreas { get; set; } = Array.Empty<string>();

    /// <summary>Editors and administrators by default.</summary>
    public ICollection<string> AllowedRoles { get; } = new List<string> { "CmsEditors", "CmsAdmins" };
}
