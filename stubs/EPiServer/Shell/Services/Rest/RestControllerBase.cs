// Plain stand-in for the CMS API (not the real product): the base of REST store controllers.
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Shell.Services.Rest;

public abstract class RestControllerBase : Controller
{
    /// <summary>Answers with the data as JSON.</summary>
    protected RestResult Rest(object data) => new RestResult(data);
}
