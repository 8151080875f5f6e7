/*
 * Renders the image usage search page inside the admin layout: a GET form for provider and image
 * ID and, once the model carries a result, a summary line and a table that links each content item
 * to the property using the image. The assembly attribute registers this class as the view for its
 * .cshtml path, which is how view lookup finds it. Model values go through Write, which
 * HTML-encodes them, while markup goes through WriteLiteral unchanged.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCore.AdaptiveImages_Views_Views_Admin_Usages), @"mvc.1.0.view", @"/AdaptiveImages.Views/Views/Admin/Usages.cshtml")]
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Globalization;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using AdaptiveImages.Admin;

    #line default
    #line hidden
    public class AdaptiveImages_Views_Views_Admin_Usages : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<UsagesAdminViewModel>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Setting Layout makes the admin layout wrap this page, and the layout inserts
            // everything written here where it calls RenderBody.
            Layout = "_AdminLayout.cshtml";

            WriteLiteral("\r\n<h1 class=\"mdc-typography--headline4\">");
            Write(Model.Name);
            // The form uses GET, so a search arrives in the query string as provider and imageId.
            // The inputs are refilled from the last result, and the null-conditional leaves them
            // empty before any search.
            WriteLiteral("</h1>\r\n\r\n<form method=\"get\">\r\n    <label>Image provider <input type=\"text\" name=\"provider\" value=\"");
            Write(Model.Usages?.Provider);
            WriteLiteral("\" /></label>\r\n    <label>Image ID <input type=\"text\" name=\"imageId\" value=\"");
            Write(Model.Usages?.ImageId);
            WriteLiteral("\" /></label>\r\n    <button type=\"submit\">Search</button>\r\n</form>\r\n");
            // No result is shown until both a provider and an image ID have been searched for.
            if (Model.Usages != null)
            {
                WriteLiteral("\r\n<p><strong>");
                // Content.Count is the number of table rows below, and TotalCount is printed
                // separately as the number of usages searched.
                Write(Model.Usages.Content.Count);
                WriteLiteral("</strong> image properties use the image; ");
                Write(Model.Usages.TotalCount);
                WriteLiteral(" content usages searched in ");
                // The invariant culture keeps the point as the decimal separator whatever the
                // server's culture, and at most three decimals are shown, so 1.23456 prints as
                // 1.235 and 2.5 as 2.5.
                Write(Model.Usages.Duration.ToString("0.###", CultureInfo.InvariantCulture));
                WriteLiteral(" seconds.</p>\r\n\r\n<div class=\"epi-uif-data-table__table mdc-data-table\">\r\n    <table class=\"epi-uif-data-table-content mdc-data-table__table\">\r\n        <thead class=\"epi-uif-data-table-header-row rmwc-data-table__head\">\r\n            <tr class=\"rmwc-data-table__row mdc-data-table__header-row\">\r\n                <th class=\"epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell\">Content</th>\r\n                <th class=\"epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell\">Property</th>\r\n            </tr>\r\n        </thead>\r\n        <tbody class=\"epi-uif-data-table-body mdc-data-table__content\">\r\n");
                // Each usage gets one table row. With an empty list, the header row still shows
                // under a count of 0.
                foreach (var usage in Model.Usages.Content)
                {
                    WriteLiteral("            <tr class=\"epi-uif-data-table-row rmwc-data-table__row mdc-data-table__row\">\r\n                <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\"><a href=\"");
                    Write(usage.ContentUrl);
                    WriteLiteral("\">");
                    Write(usage.ContentName);
                    WriteLiteral("</a></td>\r\n                <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\"><code>");
                    Write(usage.PropertyName);
                    WriteLiteral("</code></td>\r\n            </tr>\r\n");
                }
                WriteLiteral("        </tbody>\r\n    </table>\r\n</div>");
            }
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator fills these properties before ExecuteAsync runs, and Html is typed to
        /// this page's model.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<UsagesAdminViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
