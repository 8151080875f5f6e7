/*
 * Principal extensions for EPiServer. One checks membership in the CmsAdmins or CmsEditors role,
 * using the current principal when given null. The other returns a lowercased email, taken from
 * the email claim or else from an identity name that parses as a mail address.
 */
using EPiServer.Security;
using System.Net.Mail;
using System.Security.Claims;
using System.Security.Principal;

namespace AdaptiveImages.Helpers;

internal static class SecurityUtil
{
    public static bool IsCmsUser(this IPrincipal? principal)
    {
        principal ??= PrincipalInfo.CurrentPrincipal;

        return principal is not null && (principal.IsInRole("CmsAdmins") || principal.IsInRole("CmsEditors"));
    }

    public static string? GetEmail(this IPrincipal? principal)
    {
        if (principal is null)
            return null;

        if (principal.Identity is ClaimsIdentity claimsIdentity)
        {
            var email = claimsIdentity.FindFirst(ClaimTypes.Email)?.Value;
            if (!string.IsNullOrWhiteSpace(email))
                return email.ToLower();

            // A null name becomes an empty string, which fails parsing, so the method returns
            // null.
            if (MailAddress.TryCreate(claimsIdentity.Name ?? "", out var mailAddress))
                return mailAddress.Address.ToLower();
        }

        return null;
    }
}
