/*
 * Loads, converts, rotates, crops and saves WPF bitmaps, working mainly with 16-bit grayscale
 * pixels wrapped in FrozenBitmapSource. Loading decodes a stream, converts it to Gray16 if needed,
 * reads the EXIF orientation through GetImageRotation and turns the pixels with the generic Rotate
 * helpers by way of GrayImage. The file overloads take a read lock from the optional
 * INamedReaderWriterLocker when loading and a write lock when saving, keyed by file name. The DPI
 * helpers copy the pixels and rebuild the bitmap with new DPI values. RotatedViewport combines
 * ToIntRect, ToImageBounds and IsEntireImage to crop and rotate a viewport, and the remaining
 * helpers threshold, recolour, thumbnail, build cursors and convert between DPI and pixel spacing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lanviza.Common.Extensions;
using Lanviza.Common.Interfaces;

namespace Lanviza.Common.Utils
{
    public static class ImageUtils
    {
        /// <summary>
        /// Allocates a WriteableBitmap, writes the whole width by height area from pixels starting
        /// at offset in the array, then freezes the result; stride is the length of one source row
        /// in bytes.
        /// </summary>
        public static FrozenBitmapSource MakeBitmap(int width, int height, PixelFormat format,
            Array pixels, int stride, int offset = 0, double dpiX = 96, double dpiY = 96)
        {
            var bitmap = new WriteableBitmap(width, height, dpiX, dpiY, format, null);
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, offset);
            return bitmap.ToFrozen();
        }

        /// <summary>
        /// Builds the bitmap in one BitmapSource.Create call; unlike the overload above it takes no
        /// offset, so the pixel data must start at index zero.
        /// </summary>
        public static FrozenBitmapSource MakeBitmap(int width, int height, PixelFormat format,
            Array pixels, int stride, double dpiX, double dpiY)
        {
            var image = BitmapSource.Create(width, height, dpiX, dpiY, format, null, pixels, stride);
            return image.ToFrozen();
        }

        /// <summary>
        /// Wraps raw Gray16 data at two bytes per pixel, with rows packed at width * 2 bytes. The
        /// bytes after offset must cover width * height * 2, for example 524,288 bytes for 512 x
        /// 512, and fewer throws ArgumentException.
        /// </summary>
        public static FrozenBitmapSource Load16BppImage(int width, int height, byte[] buffer, int offset)
        {
            if (buffer.Length - offset < width * height * 2) throw new ArgumentException(
                $"Input buffer length is supposed to be {width * height * 2} bytes, but was {buffer.Length} bytes");
            return MakeBitmap(width, height, PixelFormats.Gray16, buffer, width * 2, offset);
        }

        /// <summary>
        /// Decodes the frame keeping its pixel format, converts it to Gray16 only when it is not
        /// already Gray16, then applies the EXIF orientation so the result is upright. The
        /// orientation is read from the decoded frame rather than the converted image, because the
        /// frame is what carries the metadata. A rotation other than 0, 90, 180 or 270 throws
        /// NotSupportedException, and the source DPI is kept.
        /// </summary>
        public static FrozenBitmapSource LoadImage(Stream stream)
        {
            var decoder = BitmapFrame.Create(stream, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.None);
            BitmapSource image = decoder;
            if (decoder.Format != PixelFormats.Gray16)
                image = new FormatConvertedBitmap(decoder, PixelFormats.Gray16, null, 0);
            var rotation = GetImageRotation(decoder);
            var gray = new GrayImage(image.ToFrozen());
            switch (rotation)
            {
                case 90:
                    gray = gray.Rotate90();
                    break;
                case 180:
                    gray = gray.Rotate180();
                    break;
                case 270:
                    gray = gray.Rotate270();
                    break;
                // No turn is needed, so the unrotated GrayImage is returned directly.
                case 0:
                    return gray.GetBitmap(image.DpiX, image.DpiY);
                default:
                    throw new NotSupportedException($"Unknown image rotation {rotation}");
            }

            return gray.GetBitmap(image.DpiX, image.DpiY);
        }

        /// <summary>
        /// Reads the whole file into memory and decodes it. With a locker, both steps run inside
        /// its read lock for fileName; a null locker reads without locking.
        /// </summary>
        public static FrozenBitmapSource LoadImage(string fileName, INamedReaderWriterLocker locker)
        {
            return locker == null ? LoadImageCore() : locker.RunWithReadLock(fileName, LoadImageCore);

            FrozenBitmapSource LoadImageCore()
            {
                using var stream = new MemoryStream(File.ReadAllBytes(fileName));
                return LoadImage(stream);
            }
        }

        public static FrozenBitmapSource ToFrozen(this BitmapSource image) => new FrozenBitmapSource(image);

        /// <summary>
        /// The file is opened for asynchronous reading with a 128 KiB buffer and shared read
        /// access, copied into a memory stream and decoded by LoadImage(Stream). With a locker, the
        /// load is passed to RunWithReadLock for filePath; with a null locker it runs directly.
        /// </summary>
        public static async Task<FrozenBitmapSource> LoadImageAsync(string filePath, INamedReaderWriterLocker locker)
        {
            async Task<FrozenBitmapSource> LoadImageCore()
            {
                const int bufferSize = 4096 * 32;
                using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read,
                    bufferSize, true);
                using var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                await fileStream.FlushAsync();
                // Rewinds so the decoder reads from the first copied byte instead of the end of
                // the stream.
                memoryStream.Seek(0, SeekOrigin.Begin);
                return LoadImage(memoryStream);
            }

            return await (locker == null
                ? LoadImageCore()
                : locker.RunWithReadLock(filePath, LoadImageCore));
        }

        /// <summary>
        /// Turns a row-major array a quarter turn clockwise. Each source column, read from bottom
        /// to top, becomes one output row, so width and height swap: the 3 x 2 image [a b c / d e
        /// f] becomes the 2 x 3 image [d a / e b / f c].
        /// </summary>
        public static (T[] pixels, int width, int height) Rotate90<T>(T[] pixels, int width, int height)
        {
            var result = new T[pixels.Length];
            var j = 0;
            for (var i = 0; i < width; i++)
            for (var h = height - 1; h > -1; h--)
            {
                result[j] = pixels[h * width + i];
                j++;
            }

            return (result, height, width);
        }

        /// <summary>
        /// Reads the source from the last pixel to the first, which reverses both the row order and
        /// the order within rows, and leaves the size unchanged: [a b c / d e f] becomes [f e d / c
        /// b a].
        /// </summary>
        public static (T[] pixels, int width, int height) Rotate180<T>(T[] pixels, int width, int height)
        {
            var result = new T[pixels.Length];
            var j = 0;
            for (var h = height - 1; h > -1; h--)
            for (var w = width - 1; w > -1; w--)
            {
                result[j] = pixels[h * width + w];
                j++;
            }

            return (result, width, height);
        }

        /// <summary>
        /// Quarter turn counter-clockwise. Source columns are taken from right to left and each is
        /// read top to bottom to form an output row, so [a b c / d e f] becomes the 2 x 3 image [c
        /// f / b e / a d].
        /// </summary>
        public static (T[] pixels, int width, int height) Rotate270<T>(T[] pixels, int width, int height)
        {
            var result = new T[pixels.Length];
            var j = 0;
            for (var w = width - 1; w > -1; w--)
            for (var h = 0; h < height; h++)
            {
                result[j] = pixels[h * width + w];
                j++;
            }

            return (result, height, width);
        }

        /// <summary>
        /// The GrayImage wrappers pass the pixels and size to the generic rotations, then build a
        /// new GrayImage from the returned tuple, which carries swapped width and height for
        /// quarter turns.
        /// </summary>
        public static GrayImage Rotate90(this GrayImage image)
        {
            return Rotate90(image.Pixels, image.Width, image.Height).Map(i => new GrayImage(i.pixels, i.width, i.height));
        }

        public static GrayImage Rotate180(this GrayImage image)
        {
            return Rotate180(image.Pixels, image.Width, image.Height).Map(i =>
                new GrayImage(i.pixels, i.width, i.height));
        }

        public static GrayImage Rotate270(this GrayImage image)
        {
            return Rotate270(image.Pixels, image.Width, image.Height).Map(i =>
                new GrayImage(i.pixels, i.width, i.height));
        }

        public static GrayImage ToGray(this FrozenBitmapSource bitmap) => new GrayImage(bitmap);

        /// <summary>
        /// Maps the EXIF orientation tag to a clockwise turn in degrees: 6 gives 90, 3 gives 180
        /// and 8 gives 270. Missing metadata, a missing or null tag, and any other value, including
        /// the mirrored orientations, give 0, so such images load unturned.
        /// </summary>
        public static int GetImageRotation(BitmapFrame bitmapSource)
        {
            if (!(bitmapSource.Metadata is BitmapMetadata bitmapMetadata) ||
                !bitmapMetadata.ContainsQuery("System.Photo.Orientation")) return 0;
            var exifQuery = bitmapMetadata.GetQuery("System.Photo.Orientation");
            if (exifQuery != null)
                switch ((ushort)exifQuery)
                {
                    case 6:
                        return 90;
                    case 3:
                        return 180;
                    case 8:
                        return 270;
                }

            return 0;
        }

        /// <summary>
        /// OnLoad caching reads all the data during EndInit, so the bitmap stays usable after the
        /// stream is disposed on return. No decode size is set, so the image keeps its full pixel
        /// size.
        /// </summary>
        public static FrozenBitmapSource LoadThumbnail(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            var im = new BitmapImage();
            im.BeginInit();
            im.CacheOption = BitmapCacheOption.OnLoad;
            im.StreamSource = stream;
            im.EndInit();
            return new FrozenBitmapSource(im);
        }

        /// <summary>
        /// Backs the file save methods. File.Create makes or truncates the target before the image
        /// is encoded into it. With a locker, this runs inside its write lock for fileName; with a
        /// null locker it runs unlocked.
        /// </summary>
        private static void SaveImage(FrozenBitmapSource image, string fileName, BitmapEncoder encoder,
            INamedReaderWriterLocker locker)
        {
            void SaveImageCore()
            {
                using var stream = File.Create(fileName);
                SaveImage(image, stream, encoder);
            }

            if (locker != null) locker.RunWithWriteLock(fileName, SaveImageCore);
            else SaveImageCore();
        }

        /// <summary>
        /// Adds the image as one frame and writes the encoded bytes to the stream, which stays
        /// open. Each public save method passes a newly created encoder, so frames never build up
        /// across calls.
        /// </summary>
        private static void SaveImage(FrozenBitmapSource image, Stream stream, BitmapEncoder encoder)
        {
            var bitmapFrame = BitmapFrame.Create(image.Source);
            encoder.Frames.Add(bitmapFrame);
            encoder.Save(stream);
        }

        public static void SaveBmp(FrozenBitmapSource image, string fileName, INamedReaderWriterLocker locker)
        {
            SaveImage(image, fileName, new BmpBitmapEncoder(), locker);
        }

        public static void SavePng(FrozenBitmapSource image, string fileName, INamedReaderWriterLocker locker)
        {
            SaveImage(image, fileName, new PngBitmapEncoder(), locker);
        }

        /// <summary>
        /// TIFF is written uncompressed, both here and in the stream overload.
        /// </summary>
        public static void SaveTiff(FrozenBitmapSource image, string fileName, INamedReaderWriterLocker locker)
        {
            SaveImage(image, fileName, new TiffBitmapEncoder {Compression = TiffCompressOption.None}, locker);
        }

        /// <summary>
        /// quality goes straight to JpegBitmapEncoder.QualityLevel, which accepts values from 1 to
        /// 100.
        /// </summary>
        public static void SaveJpg(FrozenBitmapSource image, string fileName, int quality, INamedReaderWriterLocker locker)
        {
            SaveImage(image, fileName, new JpegBitmapEncoder {QualityLevel = quality}, locker);
        }

        public static void SaveBmp(FrozenBitmapSource image, Stream stream)
        {
            SaveImage(image, stream, new BmpBitmapEncoder());
        }

        public static void SavePng(FrozenBitmapSource image, Stream stream)
        {
            SaveImage(image, stream, new PngBitmapEncoder());
        }

        public static void SaveTiff(FrozenBitmapSource image, Stream stream)
        {
            SaveImage(image, stream, new TiffBitmapEncoder {Compression = TiffCompressOption.None});
        }

        public static void SaveJpg(FrozenBitmapSource image, Stream stream, int quality)
        {
            SaveImage(image, stream, new JpegBitmapEncoder {QualityLevel = quality});
        }

        /// <summary>
        /// Returns the same instance when both axes already equal dpi. Otherwise the pixels are
        /// copied and the bitmap is rebuilt with dpi on both axes, keeping its format and pixel
        /// size.
        /// </summary>
        public static FrozenBitmapSource WithDPI(this FrozenBitmapSource image, double dpi)
        {
            var bitmap = (BitmapSource)image;
            if (bitmap.DpiX == bitmap.DpiY && bitmap.DpiX == dpi)
                return image;

            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;
            var stride = width * bitmap.Format.BitsPerPixel;
            var pixels = new byte[stride * height];
            bitmap.CopyPixels(pixels, stride, 0);
            var result = BitmapSource.Create(width, height, dpi, dpi, bitmap.Format, null, pixels, stride);
            return result.ToFrozen();
        }

        /// <summary>
        /// Accepts only Gray16; other formats throw. Each pixel above threshold becomes 65535 and
        /// every other pixel is left as it is: with a threshold of 30000, 30001 turns white and
        /// 30000 stays. A negative threshold whitens every pixel. Size, DPI and format are kept.
        /// </summary>
        public static FrozenBitmapSource ApplyHighlightThreshold(FrozenBitmapSource image, int threshold)
        {
            var bitmap = (BitmapSource)image;

            ThrowIfNot16GrayFormat(bitmap);
            var width = bitmap.PixelWidth;
            var stride = width * 2;
            var height = bitmap.PixelHeight;
            var pixels = new ushort[width * height];
            bitmap.CopyPixels(pixels, stride, 0);
            var maxThreshold = ushort.MaxValue;
            for (var i = 0; i < pixels.Length; i++) pixels[i] = pixels[i] > threshold ? maxThreshold : pixels[i];
            return BitmapSource.Create(width, height, bitmap.DpiX, bitmap.DpiY, bitmap.Format, null, pixels,
                stride).ToFrozen();
        }

        /// <summary>
        /// Truncates the viewport to whole pixels and crops the image to it. The detector computes
        /// a threshold from that crop, and the threshold is then applied to the whole image, not
        /// just the viewport.
        /// </summary>
        public static FrozenBitmapSource HighlightBody(ICollimationMaskDetector collimationMaskDetector,
            FrozenBitmapSource image, Rect viewport)
        {
            var viewportImage = new CroppedBitmap(image.Source,
                new Int32Rect((int)viewport.X, (int)viewport.Y, (int)viewport.Width, (int)viewport.Height));
            var bodyThreshold = collimationMaskDetector.CalculateBodyThreshold(viewportImage);
            return ApplyHighlightThreshold(image, bodyThreshold);
        }

        /// <summary>
        /// Trims the given pixel margins. The original is returned unchanged when any margin is
        /// negative, when the margins leave no width or height, or when all of them are zero. With
        /// width 100, left 10 and right 20, the result is 70 pixels wide starting at x 10.
        /// </summary>
        public static FrozenBitmapSource Crop(this FrozenBitmapSource image, int left, int right, int top, int bottom)
        {
            var width = image.Source.PixelWidth;
            var height = image.Source.PixelHeight;
            if (left < 0 || right < 0 || top < 0 || bottom < 0 || width <= left + right ||
                height <= top + bottom || left + right + top + bottom == 0) return image;

            var cropArea = new Int32Rect(left, top, width - left - right, height - top - bottom);
            return new CroppedBitmap(image.Source, cropArea).ToFrozen();
        }

        /// <summary>
        /// Accepts only Gray16. Keeps the pixels but sets the DPI so the image measures w by h
        /// device-independent units: the expression reduces to 96 * PixelWidth / w, so 1000 pixels
        /// with w 500 gives 192 DPI on that axis.
        /// </summary>
        public static FrozenBitmapSource ChangeDpi(FrozenBitmapSource image, double w, double h)
        {
            var bitmap = (BitmapSource)image;

            ThrowIfNot16GrayFormat(bitmap);
            var stride = bitmap.PixelWidth * 2;
            var pixels = new byte[stride * bitmap.PixelHeight];
            bitmap.CopyPixels(pixels, stride, 0);
            var bitmapResized = BitmapSource.Create(bitmap.PixelWidth, bitmap.PixelHeight,
                bitmap.DpiX / (w * bitmap.DpiX / 96.0 / bitmap.PixelWidth),
                bitmap.DpiY / (h * bitmap.DpiY / 96.0 / bitmap.PixelHeight),
                bitmap.Format,
                null,
                pixels,
                stride);
            return bitmapResized.ToFrozen();
        }

        public static void ThrowIfNot16GrayFormat(BitmapSource bitmap)
        {
            if (bitmap.Format != PixelFormats.Gray16)
                throw new ArgumentException("Only 16-bit grayscale image is supported");
        }

        /// <summary>
        /// Encodes the bitmap as PNG and wraps it in a single-image cursor container that the
        /// Cursor constructor reads. The header is 6 bytes plus one 16-byte directory entry, 22
        /// bytes in all, which is why the data offset written below is 22 and the PNG follows
        /// directly after it.
        /// </summary>
        public static Cursor CreateCursor(BitmapSource bitmap, double xc, double yc)
        {
            using var ms = new MemoryStream();
            var encoder = new PngBitmapEncoder {Frames = {BitmapFrame.Create(bitmap)}};
            encoder.Save(ms);
            var pngBuffer = ms.ToArray();
            var size = pngBuffer.GetLength(0);
            using (var ms2 = new MemoryStream())
            {
                ms2.Write(BitConverter.GetBytes((short) 0), 0, 2); // ICONDIR: zero-pad always zero
                ms2.Write(BitConverter.GetBytes((short) 2), 0, 2); // ICONDIR: format cursor = 2
                ms2.Write(BitConverter.GetBytes((short) 1), 0, 2); // ICONDIR: num images = 1 (no multi-image cursor support)
                ms2.WriteByte(32); // ICONDIR: width = 32
                ms2.WriteByte(32); // ICONDIR: height = 32
                ms2.WriteByte(0); // ICONDIR: palette colors = 0
                ms2.WriteByte(0); // ICONDIR: zero-pad always zero
                ms2.Write(BitConverter.GetBytes((short) (xc / 2)), 0, 2); // ICONDIR hotspot x-coordinate
                ms2.Write(BitConverter.GetBytes((short) (yc / 2)), 0, 2); // ICONDIR hotspot y-coordinate
                ms2.Write(BitConverter.GetBytes((size)), 0, 4); // ICONDIR: image data size (stored as int32)
                ms2.Write(BitConverter.GetBytes(22), 0, 4); // ICONDIR: byte offset (22)
                ms2.Write(pngBuffer, 0, size);
                ms2.Seek(0, SeekOrigin.Begin); // rewind to very beginning for the Cursor c'tor
                return new Cursor(ms2);
            }
        }

        /// <summary>
        /// Copies the pixels with a row stride of width * bits per pixel / 8 bytes, for example 200
        /// bytes for a 100-pixel Gray16 row, then rebuilds the bitmap with the given DPI on each
        /// axis. Unlike WithDPI, it always makes a new bitmap.
        /// </summary>
        public static FrozenBitmapSource SetDpi(this FrozenBitmapSource image, double dpiX, double dpiY)
        {
            var bitmapSource = (BitmapSource)image;

            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var stride = width * bitmapSource.Format.BitsPerPixel / 8;
            var pixels = new byte[stride * height];
            bitmapSource.CopyPixels(pixels, stride, 0);
            var result = BitmapSource.Create(width, height, dpiX, dpiY, bitmapSource.Format, null,
                pixels, stride);
            return result.ToFrozen();
        }

        /// <summary>
        /// Returns raw Gray16 samples, converting other formats first. The array is row-major with
        /// width * 2 bytes per row, and width and height are cast to ushort, which holds sides of
        /// up to 65535 pixels.
        /// </summary>
        public static (ushort width, ushort height, ushort[] pixels) CopyImageToBuffer(FrozenBitmapSource bitmap)
        {
            var bitmapSource = (BitmapSource)bitmap;
            if (bitmap.Format != PixelFormats.Gray16)
                bitmapSource = new FormatConvertedBitmap(bitmap, PixelFormats.Gray16, null, 0);

            var width = (ushort)bitmapSource.PixelWidth;
            var height = (ushort)bitmapSource.PixelHeight;
            var pixels = new ushort[width * height];
            bitmapSource.CopyPixels(pixels, width * 2, 0);
            return (width, height, pixels);
        }

        /// <summary>
        /// Returns null for a null image. The scale is the smaller of the width and height ratios,
        /// so the longer side fits size and the aspect ratio is kept. The scaled image is converted
        /// to 8-bit gray.
        /// </summary>
        public static FrozenBitmapSource GetThumbnail(this FrozenBitmapSource image, int size, int dpi = 96)
        {
            if (image == null) return null;
            var resize = Math.Min(size / (image.Width * image.DpiX / dpi), size / (image.Height * image.DpiY / dpi));
            var convertedBitmap = new FormatConvertedBitmap(
                new TransformedBitmap(image, new ScaleTransform(resize, resize)),
                PixelFormats.Gray8, null, 0);
            return convertedBitmap.ToFrozen();
        }

        /// <summary>
        /// Scales each coordinate and truncates toward zero, so with scale 2 a Left of 10.7 becomes
        /// 21.
        /// </summary>
        public static Int32Rect ToIntRect(this Rect rect, double scale = 1) =>
            new Int32Rect((int)(scale * rect.Left), (int)(scale * rect.Top), (int)(scale * rect.Width),
                (int)(scale * rect.Height));

        /// <summary>
        /// Rotates the image by rotationAngle degrees about its centre and cuts out the viewport,
        /// which is given in 96-DPI units. The viewport is scaled by dpi/96 into pixels and
        /// clamped, and a default viewport means the whole image. With no rotation, the method
        /// crops the image or returns the input as it is.
        /// </summary>
        public static FrozenBitmapSource RotatedViewport(FrozenBitmapSource image, double rotationAngle, Rect viewport)
        {
            var dpi = image.DpiX;
            var toStdDpi = dpi / 96;
            var imageHeight = image.PixelHeight;
            var imageWidth = image.PixelWidth;
            var viewportInImageBounds = viewport == default
                ? new Int32Rect(0, 0, imageWidth, imageHeight)
                : viewport.ToIntRect(toStdDpi).ToImageBounds(imageWidth, imageHeight);
            var isEntireImage = viewportInImageBounds.IsEntireImage(imageWidth, imageHeight);
            if (rotationAngle == 0)
                return isEntireImage
                    ? image
                    : new CroppedBitmap(image, viewportInImageBounds).ToFrozen();

            // The bounding box of the rotated image sets the output size. For a viewport, the
            // viewport is clamped again against that box, and its position becomes a negative
            // offset so the rendered area starts at the viewport's corner.
            var imageBounds = new Rect(new Size(imageWidth, imageHeight));
            var rt = new RotateTransform(rotationAngle);
            var bounds = rt.TransformBounds(imageBounds);
            imageWidth = (int)bounds.Width;
            imageHeight = (int)bounds.Height;
            double x = 0;
            double y = 0;

            if (!isEntireImage)
            {
                viewportInImageBounds = viewport.ToIntRect(toStdDpi).ToImageBounds(imageWidth, imageHeight);
                x = -viewportInImageBounds.X;
                y = -viewportInImageBounds.Y;
                imageWidth = viewportInImageBounds.Width;
                imageHeight = viewportInImageBounds.Height;
            }

            // The transform moves the image centre to the origin, rotates, then moves it to the
            // centre of the rotated bounds plus the viewport offset, so the rotated image lands in
            // positive coordinates.
            var matrix = rt.Value;
            matrix.TranslatePrepend(-imageBounds.Width / 2, -imageBounds.Height / 2);
            matrix.Translate(x + bounds.Width / 2, y + bounds.Height / 2);

            var viz = new DrawingVisual();
            using (var context = viz.RenderOpen())
            {
                context.PushTransform(new MatrixTransform(matrix));
                context.DrawImage(image, new Rect(0, 0, imageBounds.Width, imageBounds.Height));
            }

            // Renders at 96 DPI in Pbgra32, so each device-independent unit is one pixel. The
            // result is then turned back to gray and given the source DPI.
            var rtb = new RenderTargetBitmap(imageWidth,
                imageHeight,
                96,
                96,
                PixelFormats.Pbgra32);
            rtb.Render(viz);
            return rtb.ToFrozen().ToGray().GetBitmap(dpi);
        }

        /// <summary>
        /// Clamps a pixel rectangle to the image. An X or Y that is negative or past the edge
        /// becomes 0, and width and height are cut at the edge. A side shorter than 8 pixels falls
        /// back to the full image on that axis: with image width 100, X 95 and width 20, the width
        /// is cut to 5 and then reset to X 0 and width 100.
        /// </summary>
        public static Int32Rect ToImageBounds(this Int32Rect viewport, int imageWidth, int imageHeight)
        {
            var x = Math.Max(0, viewport.X > imageWidth ? 0 : viewport.X);
            var y = Math.Max(0, viewport.Y > imageHeight ? 0 : viewport.Y);
            var width = x + viewport.Width > imageWidth ? Math.Max(0, imageWidth - x) : viewport.Width;
            var height = y + viewport.Height > imageHeight ? Math.Max(0, imageHeight - y) : viewport.Height;
            const int minDim = 8;
            if (width < minDim)
            {
                width = imageWidth;
                x = 0;
            }

            if (height < minDim)
            {
                height = imageHeight;
                y = 0;
            }

            return new Int32Rect(x, y, width, height);
        }

        public static bool IsEntireImage(this Int32Rect viewport, int imageWidth, int imageHeight) =>
            viewport.X == 0 && viewport.Y == 0 && viewport.Width == imageWidth && viewport.Height == imageHeight;

        /// <summary>
        /// Spreads each 2-byte pixel over one Bgra32 pixel: the first byte goes to blue and the
        /// second to green, red is 0 and alpha is 255. The source must have 2 bytes per pixel,
        /// since its format is not checked. Pooled arrays can be longer than requested, so only
        /// tmpSize bytes are read, and both arrays go back to the pool in finally.
        /// </summary>
        public static FrozenBitmapSource AsBlueGreenChannels(this FrozenBitmapSource image)
        {
            var tmpSize = 2 * image.PixelWidth * image.PixelHeight;
            var tmp = System.Buffers.ArrayPool<byte>.Shared.Rent(tmpSize);
            var bgra = System.Buffers.ArrayPool<byte>.Shared.Rent(4 * image.PixelWidth * image.PixelHeight);
            try
            {
                image.Source.CopyPixels(tmp, 2 * image.PixelWidth, 0);
                const int step = 4096 * 256;
                // Chunks of 1,048,576 source bytes are converted in parallel. Range starts are
                // multiples of this even step, so a pixel's two bytes never split across chunks.
                // Each output index begins at start * 2 because 2 input bytes become 4 output
                // bytes.
                var rangePartitioner = System.Collections.Concurrent.Partitioner.Create(0, tmpSize, step);
                System.Threading.Tasks.Parallel.ForEach(rangePartitioner, range =>
                {
                    var (start, end) = range;
                    var j = start * 2;
                    for (var i = start; i < end; i += 2)
                    {
                        bgra[j] = tmp[i];
                        bgra[j + 1] = tmp[i + 1];
                        bgra[j + 2] = 0;
                        bgra[j + 3] = 255;
                        j += 4;
                    }
                });
                return new FrozenBitmapSource(BitmapSource.Create(image.PixelWidth, image.PixelHeight, image.DpiX,
                    image.DpiY, PixelFormats.Bgra32, null, bgra, 4 * image.PixelWidth));
            }
            finally
            {
                System.Buffers.ArrayPool<byte>.Shared.Return(tmp);
                System.Buffers.ArrayPool<byte>.Shared.Return(bgra);
            }
        }

        /// <summary>
        /// Writes an uncompressed TIFF to the desktop, named with the local time to the second, and
        /// returns the full path. A second call within the same second overwrites the earlier file.
        /// </summary>
        public static string SaveToDesktop(FrozenBitmapSource bitmap)
        {
            var fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                $"LOST SHOT {DateTime.Now:dd MM yyyy HH-mm-ss}.tiff");
            using var file = File.Create(fileName);
            SaveTiff(bitmap, file);
            return fileName;
        }

        /// <summary>
        /// Treats pixel spacing as millimetres per pixel and converts it with 25.4 mm per inch, so
        /// 0.1 gives 254 DPI. A zero spacing throws DivideByZeroException in the decimal division.
        /// </summary>
        public static double ToDpi(this decimal pixelSpacing)
        {
            return (double)(25.4M / pixelSpacing);
        }

        /// <summary>
        /// Inverse of ToDpi: 254 DPI gives a spacing of 0.1.
        /// </summary>
        public static decimal ToPixelSpacing(this double dpi)
        {
            return 25.4M / (decimal) dpi;
        }
    }
}
