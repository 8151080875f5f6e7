/*
 * Role-name constants for authorization attributes; the combined values are comma-separated lists
 * that the Authorize attribute treats as any-of role sets.
 */
namespace AdaptiveImages.Configuration
{
    internal static class AuthorizeGroups
    {
        internal const string AdaptiveImagesEditors = "AdaptiveImagesEditors";
        internal const string AdaptiveImagesAdmins = "AdaptiveImagesAdmins";
        internal const string Admins = "CmsAdmins, AdaptiveImagesAdmins";
        internal const string Editors = "CmsEditors, AdaptiveImagesEditors";
        internal const string EditorsAndAdmins = "CmsAdmins, AdaptiveImagesAdmins, CmsEditors, AdaptiveImagesEditors";
    }
}
