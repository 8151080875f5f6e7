[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCore.AdaptiveImages_Views_Views_Admin_Providers), @"mvc.1.0.view", @"/AdaptiveImages.Views/Views/Admin/Providers.cshtml")]
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
#nullable disable
#nullable disable
    /// <summary>
    /// The checksum and path tie this class to the providers page it renders.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"74bbc65f7da1c9e736428b058efb682046087f17", @"/AdaptiveImages.Views/Views/Admin/Providers.cshtml")]
    public class AdaptiveImages_Views_Views_Admin_Providers : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the heading, the provider count and one row per provider. Nothing is awaited,
        /// which is why warning 1998 is turned off around this method.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The name has an extension, so it is resolved relative to this page and the layout
            // must sit in the same folder.
            Layout = "_AdminLayout.cshtml";

            WriteLiteral(@"
<h1 class=""mdc-typography--headline4"">");
            // The model is dynamic, so Name and ImageProviders are bound at runtime. The
            // controller passes an AdminViewModel named "Image Providers".
            Write(Model.Name);
            WriteLiteral("</h1>\r\n\r\n<p>There are <strong>");
#nullable restore
#line 6 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
                   // With no providers this reads "There are 0" and the table body stays empty.
                   Write(Model.ImageProviders.Count);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong> registered image providers.</p>\r\n\r\n<div class=\"epi-uif-data-table__table mdc-data-table\">\r\n    <table class=\"epi-uif-data-table-content mdc-data-table__table\">\r\n        <thead class=\"epi-uif-data-table-header-row rmwc-data-table__head\">\r\n            <tr class=\"rmwc-data-table__row mdc-data-table__header-row\">\r\n                <th class=\"epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell\">\r\n                    Display name\r\n                </th>\r\n                <th class=\"epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell\">\r\n                    ID\r\n                </th>\r\n            </tr>\r\n        </thead>\r\n        <tbody class=\"epi-uif-data-table-body mdc-data-table__content\">\r\n");
#nullable restore
#line 26 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
             // Rows follow the list order, which AdminViewModel fills from the provider factory.
             foreach (var imageProvider in Model.ImageProviders)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <tr class=\"epi-uif-data-table-row rmwc-data-table__row mdc-data-table__row\">\r\n                    <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\">");
#nullable restore
#line 28 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
                                                                                            // Write HTML-encodes the display name and the ID
                                                                                            // below, so markup in either shows as text.
                                                                                            Write(imageProvider.DisplayName);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\r\n                    <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\"><code>");
#nullable restore
#line 29 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
                                                                                    Write(imageProvider.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</code></td>\r\n                </tr>\r\n");
#nullable restore
#line 31 "/AdaptiveImages.Views/Views/Admin/Providers.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("        </tbody>\r\n    </table>\r\n</div>");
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<object> Html { get; private set; }
    }
}
#pragma warning restore 1591
