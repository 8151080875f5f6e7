/*
 * A process-wide registry of image providers, keyed by lower-cased name and exposed through a
 * singleton. Register stores a provider and appends its key to a list, so List returns providers
 * in registration order. Remove and Clear keep the dictionary and the list in step. Resolve
 * delegates to a replaceable Resolver function, which by default reads the same static dictionary.
 */
using AdaptiveImages.Core;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Generic;
using System.Linq;

namespace AdaptiveImages.Providers
{
    public sealed class ImageProviderFactory
    {
        private static readonly ImageProviderFactory _instance;
        /// <summary>
        /// Mirrors the dictionary's keys in insertion order, since Dictionary does not guarantee
        /// enumeration order.
        /// </summary>
        private static List<string> _keysInOrder;
        private static readonly Dictionary<string, IImageProvider> _providers;

        /// <summary>
        /// Names listed here are excluded by ShouldBeIncludedInMediaWidget. The set uses the
        /// default case-sensitive comparer, unlike the lower-cased provider keys.
        /// </summary>
        internal static HashSet<string> ImageProvidersHiddenFromMediaWidget;

        /// <summary>
        /// Setting this to null makes Resolve throw NotSupportedException.
        /// </summary>
        public Func<string, IImageProvider> Resolver { get; set; } = DefaultResolver;

        /// <summary>
        /// Runs once, before the first use of the type, so the collections exist before any
        /// Register call.
        /// </summary>
        static ImageProviderFactory()
        {
            _instance = new ImageProviderFactory();
            _keysInOrder = new List<string>();
            _providers = new Dictionary<string, IImageProvider>();
            ImageProvidersHiddenFromMediaWidget = new HashSet<string>();
        }

        /// <summary>
        /// Singleton instance of the factory
        /// </summary>
        public static ImageProviderFactory Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only instance. The collections are static in any case.
        /// </summary>
        ImageProviderFactory()
        {
        }

        /// <summary>
        /// Register a new provider
        /// </summary>
        public void Register(IImageProvider provider)
        {
            // A null provider throws NullReferenceException here, before any check.
            if (string.IsNullOrWhiteSpace(provider.Name))
            {
                throw new ArgumentException("Provider does not have a name specified", "provider");
            }

            // "Episerver" and "episerver" map to the same key, so the second registration throws.
            string key = provider.Name.ToLower();
            if (_providers.ContainsKey(key))
            {
                throw new AdaptiveImagesException("There is already an image provider registered with name '" + provider.Name + "'");
            }

            _providers.Add(key, provider);
            _keysInOrder.Add(key); // For ordered output
        }

        /// <summary>
        /// Remove registered provider
        /// </summary>
        public void Remove(string providerName)
        {
            if (string.IsNullOrWhiteSpace(providerName))
            {
                throw new ArgumentNullException("providerName", "No provider name specified");
            }

            string key = providerName.ToLower();
            if (!_providers.ContainsKey(key))
            {
                // An unknown name is ignored silently rather than throwing.
                return;
            }

            _providers.Remove(key);
            _keysInOrder.Remove(key);
        }

        /// <summary>
        /// Resolve an image provider using current resolver
        /// </summary>
        public IImageProvider Resolve(string providerName)
        {
            if (Resolver == null)
            {
                throw new NotSupportedException("Resolver not set");
            }

            // The name is passed on unchanged; case handling is left to the resolver.
            return Resolver.Invoke(providerName);
        }

        public static IImageProvider DefaultResolver(string providerName)
        {
            if (string.IsNullOrWhiteSpace(providerName))
            {
                throw new ArgumentNullException("providerName", "No provider name specified");
            }

            string key = providerName.ToLower();
            if (_providers.ContainsKey(key))
            {
                return _providers[key];
            }

            // For some reason, Azure seems to URL encode the provider key :-(
            string unescaped = Uri.UnescapeDataString(key);
            // Retries with the percent-decoded key. For example, "my%20provider" becomes "my
            // provider".
            if (_providers.ContainsKey(unescaped))
            {
                return _providers[unescaped];
            }

            // Returns null rather than throwing, unlike the indexer.
            return null;
        }

        /// <summary>
        /// Get a list of all registered providers
        /// </summary>
        public IEnumerable<IImageProvider> List()
        {
            // The query is lazy and reads the current state each time it is enumerated. Changing
            // the list during enumeration throws InvalidOperationException.
            return _keysInOrder.Select(key => _providers[key]);
        }

        public void Clear()
        {
            // Both collections must be cleared together, or List would look up keys that no longer
            // exist.
            _providers.Clear();
            _keysInOrder.Clear();
        }

        public bool Contains(string providerName)
        {
            // Like Resolve, this and the indexer match the name in any case, as the keys are
            // stored in lower case.
            return _providers.ContainsKey(providerName.ToLower());
        }

        public IImageProvider this[string providerName]
        {
            get
            {
                // Unlike Resolve, this throws KeyNotFoundException for an unknown name and does
                // not percent-decode it.
                return _providers[providerName.ToLower()];
            }
        }
    }
}
