/*
 * Renders an admin page that shows the add-on's current settings as a two-column Setting/Value
 * table. ExecuteAsync reads the injected AddonSettings and ImageCache, turns each setting into a
 * display string, and stores the strings in a dictionary keyed by label. It then writes a heading,
 * the table header, one row per dictionary entry and the closing tags, in that order. The output
 * is wrapped in the admin layout.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCore.AdaptiveImages_Views_Views_Admin_Configuration), @"mvc.1.0.view", @"/AdaptiveImages.Views/Views/Admin/Configuration.cshtml")]
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using EPiServer.DataAbstraction;
    using EPiServer.Framework.Localization;
    using AdaptiveImages.Cache;
    using AdaptiveImages.Configuration;
    
    #line default
    #line hidden
    
    #line 2 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
    using System.Globalization;
    
    #line default
    #line hidden
    
    #line 7 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
    using EPiServer.Shell.Services.Rest;
    
    #line default
    #line hidden
    
    #line 8 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
    using EPiServer.Web;
    
    #line default
    #line hidden
    /// <summary>
    /// Records a SHA1 checksum of the view source at the given path, so the hosting runtime can
    /// match this class to that file.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"c061d07299200e0de400bca80ad1493e78c570aa", @"/AdaptiveImages.Views/Views/Admin/Configuration.cshtml")]
    public class AdaptiveImages_Views_Views_Admin_Configuration : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Runs synchronously despite being async, because nothing is awaited. The output order
        /// equals the order of the Write and WriteLiteral calls, so the markup opened before the
        /// loop must be closed after it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#line 13 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
  
    // Makes the page render inside _AdminLayout.cshtml instead of as a standalone document.
    Layout = "_AdminLayout.cshtml";
    // Labels must stay distinct, because the collection initializer calls Add, which throws on a
    // duplicate key. For Cache type, the text is "Disabled" when caching is off, otherwise the
    // runtime class name of the injected cache, or "N/A" if none was injected. Numbers use the
    // invariant N0 format, so a width of 1200 shows as "1,200 px" regardless of server culture. A
    // file size of 0 or less shows as "Unrestricted", and 2048 shows as "2,048 KB". A crop width
    // of 0 or less shows as "Original size".
    var data = new Dictionary<string, string>
    {
        { "Cache type", AddonSettings.DisableImageCache ? "Disabled" : (ImageCache?.GetType().Name ?? "N/A") },
        { "Disk cache path", AddonSettings.DiskCachePath },
        { "Optimizely image provider name", AddonSettings.CmsImageProviderName },
        { "Default medium breakpoint", $"{AddonSettings.MediumBreakpoint.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Default large breakpoint", $"{AddonSettings.LargeBreakpoint.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Maximum rendering width", $"{AddonSettings.MaxWidth.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Default small rendering width", $"{AddonSettings.SmallWidth.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Default medium rendering width", $"{AddonSettings.MediumWidth.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Default large rendering width", $"{AddonSettings.LargeWidth.ToString("N0", CultureInfo.InvariantCulture)} px" },
        { "Render according to constraints by default", AddonSettings.RenderAccordingToSizeConstraintByDefault ? "Yes" : "No" },
        { "Maximum allowed filesize", AddonSettings.MaxAllowedFilesize > 0 ? $"{AddonSettings.MaxAllowedFilesize.ToString("N0", CultureInfo.InvariantCulture)} KB" : "Unrestricted" },
        { "Crop dialog maximum width", AddonSettings.MaxCropDialogImageWidth > 0 ? $"{AddonSettings.MaxCropDialogImageWidth.ToString("N0", CultureInfo.InvariantCulture)} px" : "Original size" },
        { "Laxed validation of published images", AddonSettings.LaxValidationOfPublishedImages ? "Yes" : "No" },
    };

#line default
#line hidden
            WriteLiteral("\r\n<h1 class=\"mdc-typography--headline4\">");
            // Model is dynamic, so Name is resolved at runtime, and a model without that member
            // throws when the page renders. Write HTML-encodes the value.
            Write(Model.Name);
            WriteLiteral(@"</h1>

<div class=""epi-uif-data-table__table mdc-data-table"">
    <table class=""epi-uif-data-table-content mdc-data-table__table"">
        <thead class=""epi-uif-data-table-header-row rmwc-data-table__head"">
            <tr class=""rmwc-data-table__row mdc-data-table__header-row"">
                <th class=""epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell"">
                    Setting
                </th>
                <th class=""epi-uif-data-table-column-header-cell rmwc-data-table__cell mdc-data-table__header-cell"">
                    Value
                </th>
            </tr>
        </thead>
        <tbody class=""epi-uif-data-table-body mdc-data-table__content"">
");
#line 42 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
             // Emits one table row per setting entry.
             foreach (var item in data)
            {

#line default
#line hidden
            WriteLiteral("                <tr class=\"epi-uif-data-table-row rmwc-data-table__row mdc-data-table__row\">\r\n                    <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\">");
#line 45 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
                                                                                             // The label is HTML-encoded by Write, like the value
                                                                                             // cell.
                                                                                             Write(item.Key);

#line default
#line hidden
            WriteLiteral("</td>\r\n                    <td class=\"epi-uif-data-table-cell mdc-data-table__cell rmwc-data-table__cell\"><code>");
#line 46 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
                                                                                   // Wraps the value in a code element. Encoding means
                                                                                   // characters such as < or & in a path show literally
                                                                                   // rather than being read as markup.
                                                                                   Write(item.Value);

#line default
#line hidden
            WriteLiteral("</code></td>\r\n                </tr>\r\n");
#line 48 "/AdaptiveImages.Views/Views/Admin/Configuration.cshtml"
            }

#line default
#line hidden
            // Closes the tbody, table and div opened before the loop.
            WriteLiteral("        </tbody>\r\n    </table>\r\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled by dependency injection before ExecuteAsync runs. May be null, which the cache
        /// row handles with "N/A".
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IImageCache ImageCache { get; private set; }
        /// <summary>
        /// Source of every value in the settings table. It is dereferenced without a null check, so
        /// it must be registered.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAddonSettings AddonSettings { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
