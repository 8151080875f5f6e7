/*
 * Exposes Optimizely CMS media as an image provider whose ids are content GUID strings. Each
 * lookup parses the id as a Guid, maps it to a content reference through the permanent link
 * utility and loads the media from the content repository. The repository and blob factory come
 * from the constructor or, when null, from the service locator on first use. GetAsync builds asset
 * metadata, taking sizes from IImageSize when the media implements it and otherwise decoding the
 * blob once and caching the result. UpdateAsync saves a renamed clone and returns GetAsync's view
 * of it, while search and upload throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using AdaptiveImages.Core;
using AdaptiveImages.Providers.Episerver;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Blobs;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;

namespace AdaptiveImages.Providers.Optimizely
{
    public class OptimizelyImageProvider : IOptimizelyImageProvider
    {
        private IBlobFactory _blobFactory;
        private IContentRepository _contentRepository;

        /// <summary>
        /// Both dependencies are optional; a null argument defers resolution to the lazy properties
        /// below, so the provider can be built without a container.
        /// </summary>
        public OptimizelyImageProvider(IContentRepository contentRepository = null, IBlobFactory blobFactory = null)
        {
            // Starts with an empty option list, and the private setter means only this class can
            // replace it.
            Options = new List<IImageProviderOption>(0);
            _contentRepository = contentRepository;
            _blobFactory = blobFactory;
        }

        /// <summary>
        /// Falls back to the service locator only on the first access when nothing was injected,
        /// then reuses the stored instance.
        /// </summary>
        private IContentRepository ContentRepository
        {
            get
            {
                if (_contentRepository == null)
                    _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                return _contentRepository;
            }
        }

        private IBlobFactory BlobFactory
        {
            get
            {
                if (_blobFactory == null)
                    _blobFactory = ServiceLocator.Current.GetInstance<IBlobFactory>();
                return _blobFactory;
            }
        }


        /// <summary>
        /// This name is also written into each asset's Provider field by GetAsync.
        /// </summary>
        public virtual string Name => "episerver";
        public virtual string DisplayName => "Optimizely";
        public virtual IList<IImageProviderOption> Options { get; private set; }
        public virtual ImageProviderMetaDataProperty MetadataProperties => ImageProviderMetaDataProperty.Default;

        /// <summary>
        /// Returns the raw blob bytes and MIME type in an already completed task; an id that is not
        /// a Guid throws NotSupportedException before the repository is touched.
        /// </summary>
        public virtual Task<IImageProviderAssetData> DownloadAsync(string id)
        {
            if (!Guid.TryParse(id, out var guid))
                throw new NotSupportedException("Invalid image ID format");

            var contentReference = PermanentLinkUtility.FindContentReference(guid);
            var imageData = ContentRepository.Get<MediaData>(contentReference);
            // The whole binary is read into memory before it is returned.
            var fileBytes = BlobFactory.GetBlob(imageData.BinaryData.ID).ReadAllBytes();

            return Task.FromResult(new ImageProviderAssetData
            {
                Bytes = fileBytes,
                MimeType = imageData.MimeType
            } as IImageProviderAssetData);
        }

        public virtual Task<IImageProviderAsset> GetAsync(string id)
        {
            if (!Guid.TryParse(id, out var guid))
                throw new NotSupportedException("Invalid image ID format");

            var contentReference = PermanentLinkUtility.FindContentReference(guid);
            var imageData = ContentRepository.Get<MediaData>(contentReference);

            // The thumbnail is the media's resolved URL plus "/Thumbnail", so
            // "/globalassets/cat.jpg" becomes "/globalassets/cat.jpg/Thumbnail".
            var asset = new ImageProviderAsset
            {
                Id = imageData.ContentGuid.ToString(),
                Name = imageData.Name,
                Filename = imageData.RouteSegment,
                Provider = Name,
                Thumbnail = UrlResolver.Current.GetUrl(imageData.ContentLink) + "/Thumbnail",
            };

            // Media implementing IImageSize supply width, height and file size directly, so no
            // blob is read.
            var imageSizeData = imageData as IImageSize;
            if (imageSizeData != null)
            {
                asset.Width = imageSizeData.Width;
                asset.Height = imageSizeData.Height;
                asset.Filesize = imageSizeData.Filesize;
            }
            else
            {
                // The key uses the blob ID rather than the content, so all media sharing one
                // binary share one cache entry.
                var cacheKey = $"imagedimensions_{imageData.BinaryData.ID}";

                // A cached asset supplies only its size fields; Id, Name and the other fields are
                // rebuilt from the current media on every call.
                if (CacheManager.Get(cacheKey) is ImageProviderAsset cacheAsset)
                {
                    asset.Width = cacheAsset.Width;
                    asset.Height = cacheAsset.Height;
                    asset.Filesize = cacheAsset.Filesize;
                }
                else
                {
                    // On a cache miss the file size is the byte count, and the dimensions come
                    // from decoding the bytes with System.Drawing.
                    var bytes = BlobFactory.GetBlob(imageData.BinaryData.ID).ReadAllBytes();

                    asset.Filesize = bytes.Length;

                    using (var ms = new MemoryStream(bytes))
                    {
                        using (var img = Image.FromStream(ms))
                        {
                            asset.Width = img.Width;
                            asset.Height = img.Height;
                        }

                        // The whole asset object is cached, but later hits read back only its
                        // width, height and file size.
                        CacheManager.Insert(cacheKey, asset);
                    }
                }
            }

            return Task.FromResult<IImageProviderAsset>(asset);
        }

        public virtual Task<IList<IImageProviderAsset>> SearchAsync(string criteria, IEnumerable<IImageProviderOption> option = null, int? searchResultPage = null)
        {
            throw new NotSupportedException("Search not supported for this image provider");
        }

        public virtual Task<IImageProviderAsset> UploadAsync(IImageProviderAsset metadata, IImageProviderAssetData payload, IEnumerable<IImageProviderOption> option = null)
        {
            throw new NotSupportedException("Upload not supported for this image provider");
        }

        public virtual Task<IImageProviderAsset> UpdateAsync(IImageProviderAsset metadata, IEnumerable<IImageProviderOption> options = null)
        {
            // The clone is made before validation, so a blank Name or Filename throws before
            // anything is saved.
            var media = (MediaData) GetMediaData<ImageData>(metadata.Id).CreateWritableClone();
            if (string.IsNullOrWhiteSpace(metadata.Name))
                throw new ArgumentNullException(nameof(IImageProviderAsset.Name), "No image name specified");
            if (string.IsNullOrWhiteSpace(metadata.Filename))
                throw new ArgumentNullException(nameof(IImageProviderAsset.Filename), "No image filename specified");

            media.Name = metadata.Name;
            media.RouteSegment = metadata.Filename;
            // After saving, the asset is rebuilt through GetAsync for the same id, so the caller
            // sees the stored name and route segment.
            ContentRepository.Save(media);
            return GetAsync(metadata.Id);
        }

        /// <summary>
        /// Shared lookup for subclasses: parses the id as a Guid, maps it through the permanent
        /// link and loads it as T, throwing NotSupportedException on a malformed id.
        /// </summary>
        protected T GetMediaData<T>(string id) where T : ImageData
        {
            if (!Guid.TryParse(id, out var guid))
                throw new NotSupportedException("Invalid image ID format");

            var contentReference = PermanentLinkUtility.FindContentReference(guid);
            var imageData = ContentRepository.Get<T>(contentReference);
            return imageData;
        }
    }
}
