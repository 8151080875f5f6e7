/*
 * Wraps every admin page in one shared HTML document. A navigation bar links the Providers,
 * Configuration and Usages pages, and the content page's output goes between that bar and the
 * closing body tag. It takes no model of its own, hence dynamic.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCore.AdaptiveImages_Views_Views_Admin__AdminLayout), @"mvc.1.0.view", @"/AdaptiveImages.Views/Views/Admin/_AdminLayout.cshtml")]
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    #line hidden
    public class AdaptiveImages_Views_Views_Admin__AdminLayout : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The links are fixed root-relative paths rather than URLs built through routing or
            // Url, so they stay the same whatever route values the current request has.
            WriteLiteral("<!DOCTYPE html>\r\n<html>\r\n<head><title>Adaptive Images administration</title></head>\r\n<body>\r\n    <nav><a href=\"/AdaptiveImages/Admin/Providers\">Providers</a> | <a href=\"/AdaptiveImages/Admin/Configuration\">Configuration</a> | <a href=\"/AdaptiveImages/Admin/Usages\">Usages</a></nav>\r\n    ");
            // RenderBody returns what the content page wrote. The framework throws when a layout
            // never calls it, so this call must stay.
            Write(RenderBody());
            WriteLiteral("\r\n</body>\r\n</html>\r\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
