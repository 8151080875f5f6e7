/*
 * Exposes Optimizely media content as an image provider whose asset IDs are content GUID strings.
 * Each lookup parses the GUID, resolves it to a content reference through permanent links and
 * loads the media through the content repository. Services come from the constructor or, when none
 * is passed, lazily from the service locator. Dimensions come from IImageSize when the content
 * implements it, otherwise from a header-only ImageSharp read cached per blob ID. Upload and
 * search always throw; UpdateAsync renames and saves, then reloads through GetAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AdaptiveImages.Helpers;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Blobs;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;

namespace AdaptiveImages.Providers
{
	/// <summary>
	/// Image provider implementation for Optimizely's native image upload functionality
	/// </summary>
	public class OptimizelyImageProvider : IOptimizelyImageProvider
	{
		/// <summary>
		/// Used only when the matching constructor argument is null; the resolved service is then
		/// cached in the backing field below.
		/// </summary>
		private readonly Injected<IContentRepository> _injectedContentRepository;
		private readonly Injected<IBlobFactory> _injectedBlobFactory;
		private readonly Injected<IUrlResolver> _injectedUrlResolver;

		private IContentRepository _contentRepository;
		private IContentRepository ContentRepository => _contentRepository ?? (_contentRepository = _injectedContentRepository.Service);

		private IBlobFactory _blobFactory;
		private IBlobFactory BlobFactory => _blobFactory ?? (_blobFactory = _injectedBlobFactory.Service);

		private IUrlResolver _urlResolver;
		private IUrlResolver UrlResolver => _urlResolver ?? (_urlResolver = _injectedUrlResolver.Service);

		public OptimizelyImageProvider(IContentRepository contentRepository = null, IBlobFactory blobFactory = null, IUrlResolver urlResolver = null)
		{
			// No options are offered, so the list starts empty.
			Options = new List<IImageProviderOption>(0);
			_contentRepository = contentRepository;
			_blobFactory = blobFactory;
			_urlResolver = urlResolver;
		}

		/// <summary>
		/// Specifies which metadata properties are supported by the image provider
		/// </summary>
		public virtual ImageProviderMetaDataProperty MetadataProperties => ImageProviderMetaDataProperty.Default & ~ImageProviderMetaDataProperty.Description;

		/// <inheritdoc />
		public virtual string Name => "optimizely";

		/// <inheritdoc />
		public virtual string DisplayName => "Optimizely";

		/// <inheritdoc />
		public virtual IList<IImageProviderOption> Options { get; private set; }

		/// <inheritdoc />
		public virtual Task<IImageProviderAssetData> DownloadAsync(string id)
		{
			// Any string Guid.TryParse accepts is valid; anything else fails with
			// NotSupportedException before any content is loaded.
			if (!Guid.TryParse(id, out var guid))
			{
				throw new NotSupportedException("Invalid image ID format");
			}

			var contentReference = PermanentLinkUtility.FindContentReference(guid);

			var imageData = ContentRepository.Get<MediaData>(contentReference);

			// Reads the whole binary into memory for the payload.
			var bytes = BlobFactory.GetBlob(imageData.BinaryData.ID).ReadAllBytes();

			var payload = new ImageProviderAssetData
			{
				Bytes = bytes,
				MimeType = imageData.MimeType
			};

			return Task.FromResult<IImageProviderAssetData>(payload);
		}

		/// <inheritdoc />
		public virtual Task<string> GetUrlAsync(string id)
		{
			if (!Guid.TryParse(id, out var guid))
			{
				throw new NotSupportedException("Invalid image ID format");
			}

			var contentReference = PermanentLinkUtility.FindContentReference(guid);

			string url = UrlResolver.GetUrl(contentReference);
			return Task.FromResult(url);
		}

		/// <inheritdoc />
		public virtual Task<IImageProviderAsset> GetAsync(string id)
		{
			if (!Guid.TryParse(id, out var guid))
			{
				throw new NotSupportedException("Invalid image ID format");
			}

			var contentReference = PermanentLinkUtility.FindContentReference(guid);

			var imageData = ContentRepository.Get<MediaData>(contentReference);

			var asset = new ImageProviderAsset
			{
				Id = imageData.ContentGuid.ToString(),
				Name = imageData.Name,
				Filename = imageData.RouteSegment,
				Provider = Name,
				Thumbnail = UrlResolver.GetUrl(imageData.ContentLink) + "/Thumbnail"
			};

			if (imageData is IImageSize imageSize)
			{
				asset.Width = imageSize.Width;
				asset.Height = imageSize.Height;
				asset.Filesize = imageSize.Filesize;
			}
			else
			{
				// The key is tied to the blob ID, so replacing the binary yields a new key and
				// fresh dimensions.
				var cacheKey = $"imagedimensions_{imageData.BinaryData.ID}";
				if (CacheManager.Get(cacheKey) is ImageProviderAsset cachedAsset)
				{
					asset.Width = cachedAsset.Width;
					asset.Height = cachedAsset.Height;
					asset.Filesize = cachedAsset.Filesize;
				}
				else
				{
					// On a cache miss the full binary is read; Filesize is its byte count whether
					// or not the dimensions can be read.
					var bytes = BlobFactory.GetBlob(imageData.BinaryData.ID).ReadAllBytes();
					asset.Filesize = bytes.Length;

					// Load the image info, but not the pixel data (which makes this function lightning fast even for large images)
					var imageInfo = SixLabors.ImageSharp.Image.Identify(bytes);

					// When no image info is returned, width and height keep their defaults and
					// that result is still cached.
					if (imageInfo is not null)
					{
						var (rotateMode, _) = ImageProcessingUtil.GetRotateFlipMode(imageInfo);

						// Check if the dimensions were inverted by the EXIF data
						var invert = rotateMode == SixLabors.ImageSharp.Processing.RotateMode.Rotate90 || rotateMode == SixLabors.ImageSharp.Processing.RotateMode.Rotate270;

						asset.Width = invert
							? imageInfo.Height // we return the transposed value
							: imageInfo.Width; // use the normal size

						// Check if the dimensions were inverted by the EXIF data
						asset.Height = invert
							? imageInfo.Width // we return the transposed value
							: imageInfo.Height; // use the normal size
					}

					// The whole asset is cached, but later hits copy back only Width, Height and
					// Filesize.
					CacheManager.Insert(cacheKey, asset);
				}
			}

			return Task.FromResult<IImageProviderAsset>(asset);
		}

		/// <inheritdoc />
		public virtual Task<IImageProviderAsset> UploadAsync(IImageProviderAsset metadata,
												IImageProviderAssetData payload,
												IEnumerable<IImageProviderOption> option = null)
		{
			throw new NotSupportedException("Upload not supported for this image provider");
		}

		/// <inheritdoc />
		public virtual Task<IList<IImageProviderAsset>> SearchAsync(string criteria,
													IEnumerable<IImageProviderOption> option = null,
													int? searchResultPage = null)
		{
			throw new NotSupportedException("Search not supported for this image provider");
		}

		/// <inheritdoc />
		public virtual Task<IImageProviderAsset> UpdateAsync(IImageProviderAsset metadata,
												IEnumerable<IImageProviderOption> options = null)
		{
			if (string.IsNullOrWhiteSpace(metadata.Id))
			{
				throw new ArgumentException("Image ID must be specified", nameof(metadata));
			}

			// The content is loaded, and the ID checked as a GUID, before name and filename are
			// validated; it is cloned as writable because loaded content cannot be changed
			// directly.
			var mediaData = (MediaData)GetMediaData<ImageData>(metadata.Id).CreateWritableClone();
			if (string.IsNullOrWhiteSpace(metadata.Name))
			{
				throw new ArgumentNullException(nameof(metadata.Name), "No image name specified");
			}

			if (string.IsNullOrWhiteSpace(metadata.Filename))
			{
				throw new ArgumentNullException(nameof(metadata.Filename), "No image filename specified");
			}

			mediaData.Name = metadata.Name;
			mediaData.RouteSegment = metadata.Filename;
			// Only the name and route segment are changed before saving.
			ContentRepository.Save(mediaData);

			// Reloads the asset so the result reflects the saved values.
			return GetAsync(metadata.Id);
		}

		/// <summary>
		/// Shared GUID-to-content lookup; T is limited to ImageData, so UpdateAsync works only on
		/// image content.
		/// </summary>
		protected T GetMediaData<T>(string id) where T : ImageData
		{
			if (!Guid.TryParse(id, out var guid))
			{
				throw new NotSupportedException("Invalid image ID format");
			}

			var contentReference = PermanentLinkUtility.FindContentReference(guid);
			return ContentRepository.Get<T>(contentReference);
		}
	}
}
