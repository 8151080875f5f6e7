// Plain stand-in for the CMS API (not the real product): the base of view components that render a block.
using EPiServer.Core;
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Web.Mvc;

/// <summary>A view component (invoked with the block as "currentContent"); never an MVC controller, whatever its name.</summary>
[ViewComponent]
[NonController]
public abstract class BlockComponent<T> : ViewComponent where T : IContentData
{
    public IViewComponentResult Invoke(T currentContent) => InvokeComponent(currentContent);

    protected abstract IViewComponentResult InvokeComponent(T currentContent);
}
