// Plain stand-in for the CMS API (not the real product): the current user.
using System.Security.Claims;
using System.Security.Principal;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;

namespace EPiServer.Security;

public static class PrincipalInfo
{
    /// <summary>The user of the current request, else the thread's principal, else an anonymous user.</summary>
    public static IPrincipal CurrentPrincipal =>
        (ServiceLocator.Current.TryGetExistingInstance(out IHttpContextAccessor accessor) ? accessor.HttpContext?.User : null)
        ?? Thread.CurrentPrincipal
        ?? new ClaimsPrincipal(new ClaimsIdentity());
}
