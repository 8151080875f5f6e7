/*
 * Renders one adaptive image for the TinyMCE rich-text integration. The model wraps the image, and
 * the whole output is what the adaptive image HTML helper returns for it, with no markup of this
 * view's own.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCore.AdaptiveImages_Views_Views_TinyMceAdaptiveImage), @"mvc.1.0.view", @"/AdaptiveImages.Views/Views/TinyMceAdaptiveImage.cshtml")]
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using AdaptiveImages.Rendering;
    using AdaptiveImages.TinyMce;

    #line default
    #line hidden
    public class AdaptiveImages_Views_Views_TinyMceAdaptiveImage : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<TinyMceAdaptiveImage>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Passing an expression rather than the value Model.AdaptiveImage lets the helper see
            // which property it renders, because the expression's metadata carries the model type
            // and property name as well as the image itself.
            Write(Html.RenderAdaptiveImage(x => x.AdaptiveImage));
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator fills these before rendering, and Html, typed to
        /// TinyMceAdaptiveImage, is the one this view calls.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<TinyMceAdaptiveImage> Html { get; private set; }
    }
}
#pragma warning restore 1591
