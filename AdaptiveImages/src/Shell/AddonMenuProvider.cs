/*
 * Contributes two help links to the CMS shell's global help menu, or nothing when the add-on is
 * disabled. Each label is looked up through localization and falls back to echoing its key if no
 * translation exists. Each link opens in a new tab, and a per-request role check decides whether
 * it is shown.
 */
using System;
using System.Collections.Generic;
using AdaptiveImages.Configuration;
using AdaptiveImages.Helpers;
using EPiServer.Framework.Localization;
using EPiServer.Shell.Navigation;
using Microsoft.AspNetCore.Http;

namespace AdaptiveImages.Shell;

/// <summary>
/// Adds additional menu items on top of the editor interface
/// </summary>
[MenuProvider]
public class AddonMenuProvider : IMenuProvider
{
    /// <inheritdoc />
    public IEnumerable<MenuItem> GetMenuItems()
    {
        // Returning an empty array keeps both help entries out of the menu.
        if (!AddonSettings.Enabled)
        {
            return Array.Empty<MenuItem>();
        }

        // This stays false here, so the lambda that captures it leaves the developer link's
        // visibility to the CmsAdmins role check alone.
        var isDebugBuild = false;
        var result = new[]
        {
            new UrlMenuItem(
                LocalizationService.Current.GetString(
                    "/adaptiveimages/navigation/menupaths/adaptiveimages-editors", FallbackBehaviors.Echo),
                "/global/help/adaptiveimages-editors", $"https://docs.product-help.example/docs/embedded/{VersionUtil.Version}/editors/")
            {
                // Checked for every request, so only members of CmsEditors see this link.
                IsAvailable = request => request.User.IsInRole("CmsEditors"),
                SortIndex = 2010,
                Target = "_blank"
            },
            new UrlMenuItem(
                LocalizationService.Current.GetString(
                    "/adaptiveimages/navigation/menupaths/adaptiveimages-developers", FallbackBehaviors.Echo),
                "/global/help/adaptiveimages-developers", "https://sdk.product-help.example/")
            {
                IsAvailable = request => isDebugBuild || request.User.IsInRole("CmsAdmins"),
                SortIndex = 2011,
                Target = "_blank"
            }
        };
        return result;
    }

    private static string ResolveMenuUrl(string item)
    {
        return VersionUtil.GetResourcePath(typeof(AddonMenuProvider), item);
    }
}
