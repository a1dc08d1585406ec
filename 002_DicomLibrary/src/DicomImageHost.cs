/*
 * Wraps one DICOM dataset, loaded from a file or given in memory, and exposes its image, pixel
 * data and frequently read header values as properties. Most properties read the dataset again on
 * every access. Only the rendered image and the pixel data are built once, on first use, and
 * cached in fields. ToBitmapSource uses IsRawGrayscale to choose between copying 16-bit frame
 * bytes directly and a render-and-convert route, and it sets the bitmap DPI from the pixel
 * spacing.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Dicom;
using Dicom.Imaging;
using Lanviza.Common.Utils;
using Lanviza.Core;

namespace DicomLibrary
{
    /// <summary>
    /// Encapsulates a single DICOM image (DicomDataset), with commonly-accessed properties as accessors, parsed on demand.
    /// </summary>
    public class DicomImageHost
    {
        /// <summary>
        /// Caches behind Image and PixelData; both stay null until first read and are then reused
        /// for the life of the object.
        /// </summary>
        private DicomImage _dicomImage;
        private DicomPixelData _dicomPixelData;

        /// <summary>
        /// Creates object using the in-memory dataset.
        /// </summary>
        /// <param name="dataset"></param>
        public DicomImageHost(DicomDataset dataset)
        {
            // Ensure the dataset conforms to the DICOM (not ALBEDEX) conventions.
            Utils.EnsureDicomConventions(dataset);
            // Stored only after EnsureDicomConventions has run on it, so every accessor reads the
            // dataset as that call left it.
            Dataset = dataset;
        }

        /// <summary>
        /// Overload that opens DICOM dataset from file system.
        /// </summary>
        /// <param name="imageFile"></param>
        public DicomImageHost(string imageFile) : this(DicomFile.Open(imageFile).Dataset)
        {
        }

        public DicomImage Image => _dicomImage ?? (_dicomImage = new DicomImage(Dataset));
        public DicomDataset Dataset { get; }
        public DicomPixelData PixelData => _dicomPixelData ?? (_dicomPixelData = DicomPixelData.Create(Dataset));
        public string Comments => Dataset.GetSingleValueOrDefault(DicomTag.ImageComments, string.Empty);
        public CodeString BodyPart => Dataset.GetSingleValueOrDefault(DicomTag.BodyPartExamined, string.Empty);
        /// <summary>
        /// Combines the instance creation date and time tags into one value; unlike ExposureDate,
        /// it does not check first whether the date tag is present.
        /// </summary>
        public DateTime Created => Dataset.GetDateTime(DicomTag.InstanceCreationDate, DicomTag.InstanceCreationTime);
        public DateTime? ExposureDate => Dataset.Contains(DicomTag.AcquisitionDate)
                                         ? Dataset.GetDateTime(DicomTag.AcquisitionDate, DicomTag.AcquisitionTime) as DateTime?
                                         : null;
        public string View => Dataset.GetSingleValueOrDefault(DicomTag.ViewName, string.Empty);

        #region Study

        public string StudyInstanceUid => Dataset.GetSingleValueOrDefault(DicomTag.StudyInstanceUID, string.Empty);
        /// <summary>
        /// Defaults to null, while the neighbouring string properties default to an empty string.
        /// </summary>
        public string StudyAccessionNumber => Dataset.GetSingleValueOrDefault<string>(DicomTag.AccessionNumber, null);

        #endregion

        #region Series

        public string SeriesInstanceUid => Dataset.GetSingleValueOrDefault(DicomTag.SeriesInstanceUID, string.Empty);
        public string SeriesModality => Dataset.GetSingleValueOrDefault(DicomTag.Modality, "DX");
        public string SeriesDescription => Dataset.GetSingleValueOrDefault(DicomTag.SeriesDescription, string.Empty);
        public DateTime? SeriesDate => Dataset.GetSingleValueOrDefault<DateTime?>(DicomTag.SeriesDate, null);
        public DateTime? SeriesTime => Dataset.GetSingleValueOrDefault<DateTime?>(DicomTag.SeriesTime, null);
        /// <summary>
        /// Takes the date part of SeriesDate and adds the time of day of SeriesTime, or midnight if
        /// there is no time; e.g. a series date with no series time gives that date at 00:00. The
        /// result is null whenever SeriesDate is null, even if a time exists.
        /// </summary>
        public DateTime? SeriesCreated =>
            !SeriesDate.HasValue ? (DateTime?) null : SeriesDate.Value.Date.Add(!SeriesTime.HasValue ? TimeSpan.Zero : SeriesTime.Value.TimeOfDay);

        public int SeriesNumber => Dataset.GetSingleValueOrDefault(DicomTag.SeriesNumber, 1);

        #endregion

        public string SopInstanceUid => Dataset.GetSingleValueOrDefault(DicomTag.SOPInstanceUID, string.Empty);
        public string ReferringPhysician => Dataset.GetSingleValueOrDefault(DicomTag.ReferringPhysicianName, string.Empty);
        /// <summary>
        /// Uses value 0 of ImagerPixelSpacing, else value 0 of PixelSpacing, else null; the imager
        /// spacing wins when both tags are present.
        /// </summary>
        public decimal? RowSpacing =>
            Dataset.GetValueOrDefault<decimal?>(DicomTag.ImagerPixelSpacing, 0, null) ??
            Dataset.GetValueOrDefault<decimal?>(DicomTag.PixelSpacing, 0, null);

        /// <summary>
        /// Same fallback as RowSpacing, but using value 1 of each spacing tag.
        /// </summary>
        public decimal? ColumnSpacing =>
            Dataset.GetValueOrDefault<decimal?>(DicomTag.ImagerPixelSpacing, 1, null) ??
            Dataset.GetValueOrDefault<decimal?>(DicomTag.PixelSpacing, 1, null);

        public string PatientUid => Dataset.GetSingleValueOrDefault(DicomTag.PatientID, string.Empty);

        public FrozenBitmapSource ToBitmapSource()
        {
            // Indicates a non-compliant image triggering "uncompressed fallback mode". This is a roundabout and slow way to convert
            // pixel data in that it involves rendering to an intermediate 8-bit grayscale source before converting to 16-bit with
            // reduced quality.
            if (!IsRawGrayscale())
            {
                // Fallback route: the image is rendered to a writeable bitmap, converted to
                // Gray16, frozen, and given DPI from the spacings, with 96 used for any spacing
                // that is null.
                return new FormatConvertedBitmap(
                    Image.RenderImage().AsWriteableBitmap(),
                    PixelFormats.Gray16,
                    null,
                    0).ToFrozen().SetDpi(ColumnSpacing?.ToDpi() ?? 96, RowSpacing?.ToDpi() ?? 96);
            }
            // Direct route: frame 0 bytes become a Gray16 bitmap whose stride is Width * 2, two
            // bytes per pixel; e.g. a 1024-wide image has rows of 2048 bytes.
            return ImageUtils.MakeBitmap(Image.Width, Image.Height, PixelFormats.Gray16, PixelData.GetFrame(0).Data, Image.Width * 2, ColumnSpacing?.ToDpi() ?? 96,
                RowSpacing?.ToDpi() ?? 96);
        }

        public bool IsRawGrayscale()
        {
            // True only for non-lossy grayscale data with 16 bits allocated and stored, whose
            // first frame holds exactly two bytes per pixel; e.g. 512 x 512 needs 524288 bytes,
            // and any other size sends ToBitmapSource down the fallback route.
            return !PixelData.IsLossy && Image.IsGrayscale && PixelData.BitsAllocated == 16 && PixelData.BitsStored == 16 &&
                   PixelData.GetFrame(0).Size == Image.Width * Image.Height * 2;
        }
    }
}
