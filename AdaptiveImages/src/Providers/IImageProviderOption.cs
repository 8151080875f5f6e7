/*
 * Read-only option contract whose Children are options of the same type, so options can nest into
 * a tree.
 */
using System.Collections.Generic;

namespace AdaptiveImages.Providers
{
    public interface IImageProviderOption
    {
        string Id { get; }
        string DisplayName { get; }
        ImageProviderOptionCapability Capabilities { get; }
        IList<IImageProviderOption> Children { get; }
        int? SearchResultPageSize { get; }
    }
}
