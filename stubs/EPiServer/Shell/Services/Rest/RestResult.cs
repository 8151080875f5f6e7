// Plain stand-in for the CMS API (not the real product): a JSON answer of a REST store.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Shell.Services.Rest;

/// <summary>Writes Data as JSON (camelCase names).</summary>
public class RestResult : ActionResult
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    public RestResult(object data)
    {
        Data = data;
    }

    public object Data { get; }

    public override async Task ExecuteResultAsync(ActionContext context)
    {
        var response = context.HttpContext.Response;
        response.ContentType = "application/json; charset=utf-8";
        await JsonSerializer.SerializeAsync(response.Body, Data, Data?.GetType() ?? typeof(object), Options, context.HttpContext.RequestAborted);
    }
}
