// Plain stand-in for the CMS API (not the real product): the base of asynchronous view components that render a block.
using EPiServer.Core;
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Web.Mvc;

/// <summary>A view component (invoked with the block as "currentContent"); never an MVC controller, whatever its name.</summary>
[ViewComponent]
[NonController]
public abstract class AsyncBlockComponent<T> : ViewComponent where T : IContentData
{
    public Task<IViewComponentResult> InvokeAsync(T currentContent) => InvokeComponentAsync(currentContent);

    protected abstract Task<IViewComponentResult> InvokeComponentAsync(T currentContent);
}
