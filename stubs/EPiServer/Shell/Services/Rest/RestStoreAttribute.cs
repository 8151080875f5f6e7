// Plain stand-in for the CMS API (not the real product): names a REST store (routed at stores/{name}).
using Microsoft.AspNetCore.Mvc;

namespace EPiServer.Shell.Services.Rest;

[AttributeUsage(AttributeTargets.Class)]
public class RestStoreAttribute : RouteAttribute
{
    public RestStoreAttribute(string storeName) : base("stores/" + storeName)
    {
    }
}
