/*
 * Extension methods on IImageProvider. One decides whether a provider is offered in the media
 * widget. The other finds an option by ID in the provider's option tree, searching depth-first.
 * Both log through a logger taken from the service locator.
 */
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdaptiveImages.Providers
{
    public static class ImageProviderExtensions
    {
        /// <summary>
        /// Injected resolves the logger from the service locator when .Service is read, not when
        /// the class loads.
        /// </summary>
        private static readonly Injected<ILogger<IImageProvider>> _logger = default!;

        internal static bool ShouldBeIncludedInMediaWidget(this IImageProvider imageProvider)
        {
            // The hidden set uses the default case-sensitive string comparer, so the name must
            // match exactly as registered in the set.
            if (ImageProviderFactory.ImageProvidersHiddenFromMediaWidget.Contains(imageProvider.Name))
            {
                _logger.Service.LogInformation($"Image provider '{imageProvider.Name}' is hidden from the media widget");
                return false;
            }

            _logger.Service.LogDebug($"Checking if image provider '{imageProvider.Name}' should be included in media widget...");

            // Only top-level options are checked for the Search or List flag; child options are
            // ignored. An empty Options list yields false.
            var result = imageProvider.Options.Any(o =>
                o.Capabilities.HasFlag(ImageProviderOptionCapability.Search) ||
                o.Capabilities.HasFlag(ImageProviderOptionCapability.List));

            if (result == false)
            {
                _logger.Service.LogInformation($"Image provider '{imageProvider.Name}' has no support for listing or searching images and will be hidden from media widget");
            }
            
            return result;
        }


        /// <summary>
        /// Finds matching option within hierarchy using depth-first search in pre-order
        /// </summary>
        public static IImageProviderOption GetOption(this IImageProvider provider, string optionId)
        {
            if (string.IsNullOrWhiteSpace(optionId))
            {
                throw new ArgumentNullException("optionId", "Option ID must be specified");
            }

            // Each top-level option's subtree is searched in turn, and the first non-null result
            // wins. Returns null when nothing matches.
            return provider.Options.Select(x => FindOptionRecursively(x, optionId)).FirstOrDefault(x => x != null);
        }

        private static IImageProviderOption FindOptionRecursively(IImageProviderOption option, string optionId)
        {
            if (option == null)
            {
                // A null option anywhere in the tree throws rather than being skipped.
                throw new ArgumentNullException("option", "Option may not be null");
            }

            // Check existing node
            if (option.Id?.Equals(optionId) == true)
            {
                // This match is ordinal and case-sensitive.
                return option;
            }

            // Check child nodes
            if (option.Children?.Any() != true)
            {
                // A leaf that does not match, or a node with null Children, ends this branch with
                // null.
                return null;
            }

            // Select is lazy, so children are searched in order and the search stops at the first
            // match. A non-null result from the recursion already matched exactly, so the
            // case-insensitive filter only drops nulls.
            return option.Children
                    .Select(x => FindOptionRecursively(x, optionId))
                    .Where(x => x?.Id?.Equals(optionId, StringComparison.OrdinalIgnoreCase) == true)
                    .FirstOrDefault();
        }
    }
}
