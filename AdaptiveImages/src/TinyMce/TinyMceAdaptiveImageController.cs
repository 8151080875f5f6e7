using AdaptiveImages.Helpers;
using EPiServer.Framework.DataAnnotations;
using EPiServer.Web.Mvc;
using Microsoft.AspNetCore.Mvc;

namespace AdaptiveImages.TinyMce;

/// <summary>
/// A <see cref="BlockComponent{T}" /> controller for TinyMceAdaptiveImage. It renders <see cref="TinyMceAdaptiveImage" /> using the view found in TinyMceAdaptiveImage.cshtml.
/// </summary>
[TemplateDescriptor(Inherited = true)]
public class TinyMceAdaptiveImageController : BlockComponent<TinyMceAdaptiveImage>
{
    /// <inheritdoc />
    protected override IViewComponentResult InvokeComponent(TinyMceAdaptiveImage currentContent)
    {
        // The view path is built from the module name, so the view must be deployed under that
        // module's Views folder.
        var view = $"~/{VersionUtil.ModuleName}.Views/Views/TinyMceAdaptiveImage.cshtml";
        return View(view, currentContent);
    }
}
