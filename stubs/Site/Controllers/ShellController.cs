// The host's shell answers that the add-on feeds: menu items, editor metadata and widget roles.
using System.Reflection;
using AdaptiveImages.Shell;
using EPiServer;
using EPiServer.Cms.Shell.UI.ObjectEditing;
using EPiServer.Shell.Navigation;
using EPiServer.Shell.ViewComposition;
using Microsoft.AspNetCore.Mvc;
using Site.Models;

namespace Site.Controllers;

public class ShellController : Controller
{
    private static readonly Assembly[] PlugInAssemblies = { typeof(AddonMenuProvider).Assembly, typeof(ShellController).Assembly };

    /// <summary>
    /// The menu items of every menu provider that the signed-in user may see.
    /// </summary>
    [HttpGet("/shell/menu")]
    public IActionResult Menu()
    {
        var items = PlugInAssemblies.SelectMany(x => x.GetTypes())
            .Where(x => x.GetCustomAttribute<MenuProviderAttribute>() != null)
            .SelectMany(x => ((IMenuProvider)ActivatorUtilities.CreateInstance(HttpContext.RequestServices, x)).GetMenuItems())
            .Where(x => x.IsAvailable == null || x.IsAvailable(HttpContext))
            .Select(x => new { text = x.Text, path = x.Path, url = x.Url });
        return Json(items);
    }

    /// <summary>
    /// The editor metadata of a start page property after every editor descriptor registered for
    /// its type has run, in the language of the lang query parameter.
    /// </summary>
    [HttpGet("/shell/metadata/{property}")]
    public IActionResult Metadata(string property, [FromServices] IContentLoader contentLoader, [FromServices] ContentMetadataProvider metadataProvider)
    {
        var page = contentLoader.Get<StartPage>(SiteContent.StartPage);
        if (!page.Property.Contains(property))
            return NotFound();

        var metadata = metadataProvider.GetPropertyMetadata(page, property);
        return Json(new
        {
            clientEditingClass = metadata.ClientEditingClass,
            isRequired = metadata.IsRequired,
            isReadOnly = metadata.IsReadOnly,
            customEditorSettings = metadata.CustomEditorSettings,
            editorConfiguration = metadata.EditorConfiguration
        });
    }

    /// <summary>
    /// The roles allowed to see the add-on's media widget.
    /// </summary>
    [HttpGet("/shell/widget")]
    public IActionResult Widget([FromServices] IComponentManager componentManager)
    {
        var widget = (IPluggableComponentDefinition)componentManager.GetComponentDefinition(typeof(MediaWidgetComponent).FullName);
        return Json(new { allowedRoles = widget.AllowedRoles });
    }
}
