/*
 * Decodes an image from a stream or byte array, applies its EXIF orientation to the pixels, and
 * passes it to the shared overload, which crops first and resizes second. The returned image and
 * format can then go to SaveImageToStreamAsync. That method strips EXIF, XMP and ICC profiles and
 * picks an encoder by format. It turns the nullable quality into a JPEG quality or a PNG
 * compression level. GetRotateFlipMode separately maps an EXIF orientation tag to a rotate and
 * flip pair.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.Processing;

namespace AdaptiveImages.Helpers;

internal static class ImageProcessingUtil
{
    internal static (RotateMode rotateMode, FlipMode flipMode) GetRotateFlipMode(IImageInfo imageInfo)
    {
        // The orientation is compared as text. Missing metadata, a missing profile or tag,
        // orientation 1, or any unlisted value falls to the default of no rotation and no flip.
        switch (imageInfo.Metadata?.ExifProfile?.GetValue(ExifTag.Orientation)?.Value.ToString())
        {
            case "2":
                return (RotateMode.None, FlipMode.Horizontal);
            case "3":
                return (RotateMode.Rotate180, FlipMode.None);
            case "4":
                return (RotateMode.Rotate180, FlipMode.Horizontal);
            case "5":
                return (RotateMode.Rotate90, FlipMode.Horizontal);
            case "6":
                return (RotateMode.Rotate90, FlipMode.None);
            case "7":
                return (RotateMode.Rotate90, FlipMode.Vertical);
            case "8":
                return (RotateMode.Rotate270, FlipMode.None);
            default:
                return (RotateMode.None, FlipMode.None);
        }
    }

    internal static async Task SaveImageToStreamAsync(Image image, IImageFormat imageFormat, Stream targetStream, int? quality, CancellationToken cancellationToken = default)
    {
        switch (imageFormat)
        {
            case JpegFormat:
                {
                    DeleteMetadata(image);
                    // Quality falls back to 90 when none is given.
                    await image.SaveAsJpegAsync(targetStream, new JpegEncoder() {Quality = quality ?? 90 }, cancellationToken);
                    break;
                }
            case PngFormat:
                {
                    // Maps quality onto a deflate level that mostly rises with quality. For
                    // example, 45 gives Level4 and 85 gives Level8. Values from 90 to 99 and above
                    // 100 give Level9, exactly 100 gives Level0, and negatives give Level6. Null
                    // counts as 90, so it yields Level9.
                    var pngCompressionLevel = (quality ?? 90) switch
                    {
                        < 0 => PngCompressionLevel.Level6,
                        < 20 => PngCompressionLevel.Level1,
                        < 30 => PngCompressionLevel.Level2,
                        < 40 => PngCompressionLevel.Level3,
                        >= 40 and < 50 => PngCompressionLevel.Level4,
                        >= 50 and < 60 => PngCompressionLevel.Level5,
                        >= 60 and < 70 => PngCompressionLevel.Level6,
                        >= 70 and < 80 => PngCompressionLevel.Level7,
                        >= 80 and < 90 => PngCompressionLevel.Level8,
                        100 => PngCompressionLevel.Level0,
                        _ => PngCompressionLevel.Level9
                    };

                    var pngMetadata = image.Metadata.GetPngMetadata();

                    // Gamma, interlacing, bit depth and colour type are copied from the source PNG
                    // metadata so the output keeps the source pixel layout, while IgnoreMetadata
                    // keeps other metadata out of the file.
                    var pngEncoder = new PngEncoder
                    {
                        IgnoreMetadata = true,
                        CompressionLevel = pngCompressionLevel,
                        Gamma = pngMetadata.Gamma,
                        TransparentColorMode = PngTransparentColorMode.Clear,
                        InterlaceMethod = pngMetadata.InterlaceMethod,
                        BitDepth = pngMetadata.BitDepth,
                        ColorType = pngMetadata.ColorType,
                    };

                    DeleteMetadata(image);
                    await image.SaveAsPngAsync(targetStream, pngEncoder, cancellationToken);
                    break;
                }
            default:
                {
                    DeleteMetadata(image);
                    await image.SaveAsync(targetStream, imageFormat, cancellationToken);
                    break;
                }
        }
    }

    internal static async Task<(Image image, IImageFormat imageFormat)> TransformImage(
        Stream imageStream,
        int? width = null,
        int? height = null,
        int? cropleft = null,
        int? croptop = null,
        int? cropright = null,
        int? cropbottom = null,
        int? quality = null,
        CancellationToken cancellationToken = default)
    {
        // Rewinds so a stream that has already been read is decoded from its start, which requires
        // a seekable stream.
        imageStream.Position = 0;
        var (image, imageFormat) = await Image.LoadWithFormatAsync(imageStream, cancellationToken);
        // AutoOrient applies the EXIF orientation to the pixels, so later crop and resize values
        // refer to the image as displayed.
        image.Mutate(x => x.AutoOrient());

        return await TransformImage(image, imageFormat, width, height, cropleft, croptop, cropright, cropbottom, quality, cancellationToken);
    }

    internal static async Task<(Image image, IImageFormat imageFormat)> TransformImage(
        byte[] imageBytes,
        int? width = null,
        int? height = null,
        int? cropleft = null,
        int? croptop = null,
        int? cropright = null,
        int? cropbottom = null,
        int? quality = null,
        CancellationToken cancellationToken = default)
    {
        var image = Image.Load(imageBytes, out var imageFormat);
        image.Mutate(x => x.AutoOrient());

        return await TransformImage(image, imageFormat, width, height, cropleft, croptop, cropright, cropbottom, quality, cancellationToken);
    }

    internal static async Task<(Image image, IImageFormat imageFormat)> TransformImage(
        Image image,
        IImageFormat imageFormat,
        int? width = null,
        int? height = null,
        int? cropleft = null,
        int? croptop = null,
        int? cropright = null,
        int? cropbottom = null,
        int? quality = null,
        CancellationToken cancellationToken = default)
    {
        // Cropping runs only if at least one edge is given. Cropleft and croptop are offsets from
        // the top-left corner. Cropright and cropbottom are absolute edge coordinates, where null
        // or a value of zero or less means the image's own edge. For example, on a 1000-pixel-wide
        // image with cropleft 100 and cropright 800, right is 200 and the width is 1000 - 100 -
        // 200 = 700, so columns 100 to 800 are kept.
        if (croptop != null || cropleft != null || cropbottom != null || cropright != null)
        {
            var right = Math.Max(0, cropright is > 0 ? image.Width - (int)cropright : 0);
            var bottom = Math.Max(0, cropbottom is > 0 ? image.Height - (int)cropbottom : 0);

            var finalCropWidth = image.Width - (cropleft ?? 0) - right;
            var finalCropHeight = image.Height - (croptop ?? 0) - bottom;

            image.Mutate(x => x.Crop(new Rectangle(cropleft ?? 0, croptop ?? 0, finalCropWidth, finalCropHeight)));
        }

        if (width is not null || height is not null)
        {
            var finalWidth = width ?? image.Width;
            // When only a width is given, the height keeps the aspect ratio using integer
            // division: a 700×350 image at width 200 gets a height of 200 * 350 / 700 = 100. When
            // only a height is given, the current width is used as the target width.
            var finalHeight = height ?? finalWidth * image.Height / image.Width;

            image.Mutate(x => x.Resize(new ResizeOptions { Mode = ResizeMode.Min, Size = new Size(finalWidth, finalHeight) }));
        }

        return (image, imageFormat);
    }

    /// <summary>
    /// Clears the profiles on the image object itself, so the caller's image loses them as well.
    /// </summary>
    internal static void DeleteMetadata(Image finalImage)
    {
        finalImage.Metadata.ExifProfile = null;
        finalImage.Metadata.XmpProfile = null;
        finalImage.Metadata.IccProfile = null;
    }
}
