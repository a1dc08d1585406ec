/*
 * Turns domain objects for patient, study, series, equipment and image into DICOM datasets, and
 * reworks pixel data before a dataset is wrapped as a file. In GetDicomFile, UpdateImageBox first
 * reduces the image to one grey sample per pixel at the requested depth. StorePixelsToDataset then
 * rewrites the pixel attributes, window and frame, and the dataset may afterwards be transcoded.
 * The With... methods each call AddOrUpdate on the dataset they receive and return it, so they
 * chain, and a later write to the same tag replaces an earlier one. GetPixels, SetPixels and the
 * LUT helpers move 16-bit samples in and out through the deflated explicit VR little-endian
 * syntax, whose pixel data is not encapsulated.
 */
namespace Lanviza.Services.Utils
{
    using Dicom;
    using Dicom.Imaging;
    using Dicom.Imaging.Codec;
    using Dicom.IO;
    using Dicom.IO.Buffer;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    using Lanviza.Common.Utils;
    using Lanviza.Core;
    using Lanviza.Core.DicomEntities;

    using PhotometricInterpretation = Lanviza.Core.PhotometricInterpretation;
    using PixelDepth = DicomLibrary.PixelDepth;

    /// <summary>
    /// Holds no fields, so every method works only on the datasets and values passed to it.
    /// </summary>
    public static class DicomUtils
    {
        #region Image

        /// <summary>
        /// Returns a dataset whose frame holds one unsigned grey sample per pixel. Grayscale data
        /// already stored at the requested depth comes back untouched. Grayscale data stored in 16
        /// bits is requantised by picking bytes or by shifting. Everything else, colour or
        /// grayscale at another depth, is rendered through the window and averaged down to 8-bit
        /// grey.
        /// </summary>
        private static DicomDataset UpdateImageBox(DicomDataset dataset, PixelDepth pixelDepth)
        {
            if (dataset is null) throw new ArgumentNullException(nameof(dataset));

            // Window width and centre are read with GetSingleValue, so both tags must be present.
            // They are also set on the DicomImage, so the render in the colour branch below uses
            // this window.
            var windowWidth = dataset.GetSingleValue<double>(DicomTag.WindowWidth);
            var windowCenter = dataset.GetSingleValue<double>(DicomTag.WindowCenter);
            // Columns and Rows default to 0 when absent, so a missing or zero dimension ends in
            // ArgumentOutOfRangeException before any pixel work.
            var width = dataset.GetSingleValueOrDefault<ushort>(DicomTag.Columns, 0);
            var height = dataset.GetSingleValueOrDefault<ushort>(DicomTag.Rows, 0);

            if (width == 0) throw new ArgumentOutOfRangeException(nameof(width));
            if (height == 0) throw new ArgumentOutOfRangeException(nameof(height));

            // Only frame 0 is read. The dataset that comes back carries just the one rewritten
            // frame, and the buffers below are sized from the DicomImage's width and height.
            var image = new DicomImage(dataset, 0) { WindowCenter = windowCenter, WindowWidth = windowWidth };
            width = (ushort)image.Width;
            height = (ushort)image.Height;

            if (image.IsGrayscale)
            {
                var original = DicomPixelData.Create(dataset);
                // The cast of pixelDepth to int is used as a bit count, both in this comparison
                // and in the shift further down.
                if (original.BitsStored == (int)pixelDepth) return dataset;

                // Only 16-bit stored grayscale is requantised directly; grayscale at any other
                // stored depth falls through to the render path.
                if (original.BitsStored == 16)
                {
                    byte[] result;
                    var bytes = original.GetFrame(0).Data;

                    // For 8 bits, each output byte is the byte at odd offset i*2+1, the high byte
                    // of a little-endian sample. For example, sample 0xABCD stored as CD AB yields
                    // AB. The frame must hold at least 2*width*height bytes.
                    if (pixelDepth == PixelDepth.Bit8)
                    {
                        result = new byte[width * height];
                        Parallel.For(0, result.Length, (i) =>
                        {
                            result[i] = bytes[i * 2 + 1];
                        });

                        return StorePixelsToDataset(dataset, width, height, result);
                    }
                    // Other depths keep the two-byte layout. Each sample is assembled
                    // little-endian, shifted right by 16 minus the depth, and written back low
                    // byte first. With a 12-bit depth, 0xABCD becomes 0x0ABC and is stored as BC
                    // 0A.
                    result = new byte[bytes.Length];
                    Parallel.For(0, bytes.Length / 2, (i) =>
                    {
                        var sample = (bytes[i * 2] | bytes[i * 2 + 1] << 8) >> (16 - (int)pixelDepth);
                        result[i * 2] = (byte)sample;
                        result[i * 2 + 1] = (byte)(sample >> 8);
                    });
                    // The depth is passed on so that the stored attributes say 16 bits allocated
                    // and the window is rescaled to match.
                    return StorePixelsToDataset(dataset, width, height, result, (byte)pixelDepth);
                }
            }

            // Render path: RenderImage yields 32-bit ARGB values after windowing. A null image or
            // pixel buffer raises ArgumentNullException.
            var renderedImage = image.RenderImage();
            if (renderedImage?.Pixels is null) throw new ArgumentNullException(nameof(renderedImage));
            var argbPixels = renderedImage.Pixels.Data;
            var greyPixels = new byte[width * height];

            // Each row writes only its own slice, width*y up to width*y+width, so the parallel
            // rows never touch the same index.
            Parallel.For(0, height, (y) =>
            {
                var index = width * y;
                var indexEnd = index + width;

                while (index < indexEnd)
                {
                    // Grey is the plain mean of the blue, green and red bytes, and alpha is
                    // dropped. For example, 0xFF306090 gives (0x90 + 0x60 + 0x30) / 3 = (144 + 96
                    // + 48) / 3 = 96.
                    greyPixels[index] = (byte)(((argbPixels[index] & 0xff) + ((argbPixels[index] & 0xff00) >> 8) + ((argbPixels[index] & 0xff0000) >> 16)) / 3);
                    index++;
                }
            });

            return StorePixelsToDataset(dataset, width, height, greyPixels);
        }

        /// <summary>
        /// Writes greyPixels as the frame, with unsigned, single-sample MONOCHROME2 attributes for
        /// bitDepth. A given dataset is changed in place and returned. For null, a new dataset is
        /// built with Columns, Rows and two generated UIDs.
        /// </summary>
        private static DicomDataset StorePixelsToDataset(DicomDataset dataset, ushort width, ushort height, byte[] greyPixels, byte bitDepth = 8)
        {
            // The Add chain binds only to the new DicomDataset, so an existing dataset keeps its
            // own Columns and Rows.
            var item = dataset ?? new DicomDataset()
                .Add(DicomTag.Columns, width)
                .Add(DicomTag.Rows, height);

            if (dataset == null)
            {
                item.AddOrUpdate(DicomTag.SOPClassUID, DicomHelper.GetUid());
                item.AddOrUpdate(DicomTag.SOPInstanceUID, DicomHelper.GetUid());
            }
            else
            {
                // The window has to be rescaled before BitsStored is overwritten below, because
                // UpdateWindowLevel reads BitsStored from this same object to learn the source
                // depth.
                UpdateWindowLevel(dataset, bitDepth, item);
            }

            // Any depth other than 8 is packed into 16-bit words. HighBit is the depth minus one,
            // so 12 bits stored gives HighBit 11, and PixelRepresentation 0 marks the samples as
            // unsigned.
            var bitsAllocated = bitDepth == 8 ? (ushort)8 : (ushort)16;
            item.AddOrUpdate(DicomTag.BitsAllocated, bitsAllocated);
            item.AddOrUpdate(DicomTag.BitsStored, (ushort)bitDepth);
            item.AddOrUpdate(DicomTag.HighBit, (ushort)(bitDepth - 1));
            item.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);
            item.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)1);
            item.AddOrUpdate(DicomTag.PhotometricInterpretation, Dicom.Imaging.PhotometricInterpretation.Monochrome2.Value);

            // Pixel data is created fresh only after the attributes are set, so it is built from
            // the updated BitsAllocated, and greyPixels becomes its frame.
            var content = DicomPixelData.Create(item, true);
            var buffer = new MemoryByteBuffer(greyPixels);
            content.AddFrame(buffer);

            return item;
        }

        /// <summary>
        /// Multiplies width and centre by 2^(bitDepth - bitsStored), so the window keeps the same
        /// place relative to the full sample range. For example, with 16 bits stored and an 8-bit
        /// target, k = 2^-8 = 1/256, so a width of 4096 becomes 16 and a centre of 2048 becomes 8.
        /// Equal depths give k = 1.
        /// </summary>
        private static void UpdateWindowLevel(DicomDataset dataset, byte bitDepth, DicomDataset resultDataset)
        {
            var windowWidth = dataset.GetSingleValue<double>(DicomTag.WindowWidth);
            var windowCenter = dataset.GetSingleValue<double>(DicomTag.WindowCenter);
            // Its only caller passes the same object as both datasets. BitsStored is still the
            // source depth here, because the call comes before it is rewritten.
            var bitsStored = resultDataset.GetSingleValue<ushort>(DicomTag.BitsStored);
            var k = Math.Pow(2, bitDepth - bitsStored);

            resultDataset.AddOrUpdate(DicomTag.WindowWidth, windowWidth * k);
            resultDataset.AddOrUpdate(DicomTag.WindowCenter, windowCenter * k);
        }

        #endregion

        /// <summary>
        /// Returns <see cref="DicomFile"/> from a <see cref="DicomDataset"/> by transformating LibDicom for Lanviza Dicom Library.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM из [LibDicom] в [Lanviza].</i>
        /// </summary>
        /// 
        /// <param name="compress">[= true] Сжимает DICOM.</param>
        /// <param name="useLittleEndian">[= false] Использует Little-Endian.</param>
        /// <param name="pixelDepth">[= Bit8] Глубина цвета.</param>
        public static DicomFile GetDicomFile(this DicomDataset dataset,
            bool compress, bool useLittleEndian, PixelDepth pixelDepth)
        {
            if (dataset is null) throw new ArgumentNullException(nameof(dataset));

            // Pixels are normalised first, so any transcoding below works on the rewritten frame.
            dataset = UpdateImageBox(dataset, pixelDepth);
            try
            {
                // When both flags are set, little-endian wins; compress alone selects JPEG Process
                // 14 SV1, a lossless JPEG syntax. If the codec throws DicomCodecException, it is
                // swallowed and the file carries the converted dataset in its existing syntax.
                if (compress || useLittleEndian)
                {
                    var to = useLittleEndian ? DicomTransferSyntax.ImplicitVRLittleEndian : DicomTransferSyntax.JPEGProcess14SV1;
                    var transcoder = new DicomTranscoder(dataset.InternalTransferSyntax, to);
                    dataset = transcoder.Transcode(dataset);
                }
            }
            catch (DicomCodecException)
            {
            }

            return new DicomFile(dataset);
        }

        /// <returns>DicomDataset only if not null.</returns>
        public static DicomDataset Optionally<T>(this DicomDataset dataset, T? content, DicomTag tag) where T : struct
        {
            // Adds the value only when the nullable has one. Either way the same dataset is
            // returned, so calls keep chaining.
            if (content != null) dataset.AddOrUpdate(tag, content.Value);
            return dataset;
        }

        /// <returns>DicomDataset only if not null or white space.</returns>
        public static DicomDataset Optionally(this DicomDataset dataset, string content, DicomTag tag)
        {
            // Null, empty or whitespace text leaves any value already stored under the tag
            // untouched.
            if (!string.IsNullOrWhiteSpace(content)) dataset.AddOrUpdate(tag, content);
            return dataset;
        }

        /// <returns>DicomDataset only if not null or white space.</returns>
        public static DicomDataset Optionally(this DicomDataset dataset, DicomCompatible content, DicomTag tag)
        {
            // Defers to the string overload, so content whose DICOM string is blank is skipped.
            return Optionally(dataset, content.ToDicomString(), tag);
        }

        /// <summary>
        /// Converts <see cref="Core.UniqueIdentifier"/> to <see cref="DicomUniqueIdentifier"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomUniqueIdentifier ToDicomItem(this UniqueIdentifier uid, DicomTag tag)
        {
            // The UID text goes through DicomHelper.FormatUid before it becomes the element.
            return new DicomUniqueIdentifier(tag, DicomHelper.FormatUid(uid.ToDicomString()));
        }

        /// <summary>
        /// Converts <see cref="DicomUID"/> to <see cref="DicomUniqueIdentifier"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomUniqueIdentifier ToDicomItem(this DicomUID uid, DicomTag tag)
        {
            return new DicomUniqueIdentifier(tag, uid);
        }

        /// <summary>
        /// Converts <see cref="Core.CodeString"/> to <see cref="DicomCodeString"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomCodeString ToDicomItem<T>(this CodeString<T> content, DicomTag tag)
        {
            return new DicomCodeString(tag, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="ShortString"/> to <see cref="DicomShortString"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomShortString ToDicomItem<T>(this ShortString<T> content, DicomTag tag, System.Text.Encoding encoding)
        {
            return new DicomShortString(tag, encoding, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="Core.LongString"/> to <see cref="DicomLongString"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomLongString ToDicomItem<T>(this LongString<T> content, DicomTag tag, System.Text.Encoding encoding)
        {
            return new DicomLongString(tag, encoding, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="LongText"/> to <see cref="DicomLongText"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomLongText ToDicomItem(this LongText content, DicomTag tag, System.Text.Encoding encoding)
        {
            return new DicomLongText(tag, encoding, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="UnlimitedText"/> to <see cref="DicomUnlimitedText"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomUnlimitedText ToDicomItem(this UnlimitedText content, DicomTag tag, System.Text.Encoding encoding)
        {
            return new DicomUnlimitedText(tag, encoding, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="PersonName"/> to <see cref="DicomPersonName"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomPersonName ToDicomItem(this PersonName content, DicomTag tag, System.Text.Encoding encoding)
        {
            return new DicomPersonName(tag, encoding, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="DateTime"/> to <see cref="DicomDate"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDate ToDicomItem(this System.DateTime date, DicomTag tag)
        {
            return new DicomDate(tag, date);
        }

        /// <summary>
        /// Converts <see cref="Int32"/> to <see cref="DicomIntegerString"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomIntegerString ToDicomItem(this int content, DicomTag tag)
        {
            return new DicomIntegerString(tag, content);
        }

        /// <summary>
        /// Converts UInt16 to <see cref="DicomUnsignedShort"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomUnsignedShort ToDicomItem(this ushort content, DicomTag tag)
        {
            return new DicomUnsignedShort(tag, content);
        }

        /// <summary>
        /// Converts <see cref="UInt16[]"/> to <see cref="DicomOtherWord"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomOtherWord ToDicomItem(this ushort[] content, DicomTag tag)
        {
            return new DicomOtherWord(tag, content);
        }

        /// <summary>
        /// Converts <see cref="PhotometricInterpretation"/> to <see cref="PhotometricInterpretationCodeString"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomCodeString ToDicomItem(this PhotometricInterpretation interpretation)
        {
            // Wraps the enum in PhotometricInterpretationCodeString and reuses the CodeString
            // conversion with the fixed PhotometricInterpretation tag.
            return new PhotometricInterpretationCodeString(interpretation).ToDicomItem(DicomTag.PhotometricInterpretation);
        }

        /// <summary>
        /// Converts <see cref="Int16"/> to <see cref="DicomSignedShort"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomSignedShort ToDicomItem(this short content, DicomTag tag)
        {
            return new DicomSignedShort(tag, content);
        }

        /// <summary>
        /// Converts <see cref="Decimal"/> to <see cref="DicomDecimalString"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDecimalString ToDicomItem(this decimal content, DicomTag tag)
        {
            return new DicomDecimalString(tag, content);
        }

        /// <summary>
        /// Converts <see cref="ImageType"/> to <see cref="DicomCodeString"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomCodeString ToDicomItem(this ImageType type)
        {
            // ImageType carries two values without AdditionalInfo and three with it, in the order
            // pixel data, examination, additional info.
            if (type.AdditionalInfo is null)
                return new DicomCodeString(DicomTag.ImageType,
                    type.PixelData.ToDicomString(),
                    type.PatientExamination.ToDicomString());

            return new DicomCodeString(DicomTag.ImageType,
                type.PixelData.ToDicomString(),
                type.PatientExamination.ToDicomString(),
                type.AdditionalInfo.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="ApplicationEntity"/> to <see cref="DicomApplicationEntity"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomApplicationEntity ToDicomItem(this ApplicationEntity content, DicomTag tag)
        {
            return new DicomApplicationEntity(tag, content.ToDicomString());
        }

        /// <summary>
        /// Converts <see cref="CodeSequence"/> to <see cref="DicomSequence"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomSequence ToDicomItem(this CodeSequence sequence, DicomTag tag, System.Text.Encoding encoding)
        {
            // Builds a sequence with exactly one item. Each member goes through ?., so a member
            // that is not set puts null in the item array instead of a converted element.
            var result = new DicomSequence(tag);
            var dicomSequence = result.Items;

            var dataset = new DicomDataset(new DicomItem[]
            {
                sequence.CodeMeaning?.ToDicomItem(DicomTag.CodeMeaning, encoding),
                sequence.CodeValue?.ToDicomItem(DicomTag.CodeValue, encoding),
                sequence.CodingSchemeDesignator?.ToDicomItem(DicomTag.CodingSchemeDesignator, encoding),
                sequence.CodingSchemeVersion?.ToDicomItem(DicomTag.CodingSchemeVersion, encoding),
            });

            dicomSequence.Add(dataset);
            return result;
        }

        /// <summary>
        /// Converts <see cref="ReferencedSopInstanceSequence"/> to <see cref="DicomSequence"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomSequence ToDicomItem(this ReferencedSopInstanceSequence sequence, DicomTag tag)
        {
            var result = new DicomSequence(tag);

            // Same one-item shape as the code sequence; no encoding is taken because both members
            // are UIDs.
            var dataset = new DicomDataset(new DicomItem[]
            {
                sequence.ReferencedSOPClassUID?.ToDicomItem(DicomTag.ReferencedSOPClassUID),
                sequence.ReferencedSOPInstanceUID?.ToDicomItem(DicomTag.ReferencedSOPInstanceUID),
            });

            result.Items.Add(dataset);
            return result;
        }

        /// <summary>
        /// Converts <see cref="PerformedSeriesSequence"/> to <see cref="DicomSequence"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomSequence ToDicomItem(this PerformedSeriesSequence sequence, DicomTag tag, System.Text.Encoding encoding)
        {
            var result = new DicomSequence(tag);
            var dicomSequence = result.Items;

            // Text members use the given encoding, while the AE title, UID and nested sequence
            // members are converted without it.
            var dataset = new DicomDataset(new DicomItem[]
            {
                sequence.OperatorsName?.ToDicomItem(DicomTag.OperatorsName, encoding),
                sequence.PerformingPhysicianName?.ToDicomItem(DicomTag.PerformingPhysicianName, encoding),
                sequence.ProtocolName?.ToDicomItem(DicomTag.ProtocolName, encoding),
                sequence.RetrieveAETitle?.ToDicomItem(DicomTag.RetrieveAETitle),
                sequence.SeriesDescription?.ToDicomItem(DicomTag.SeriesDescription, encoding),
                sequence.SeriesInstanceUID?.ToDicomItem(DicomTag.SeriesInstanceUID),
                sequence.ReferencedImageSequence?.ToDicomItem(DicomTag.ReferencedImageSequence),
                sequence.ReferencedNonImageCompositeSopInstanceSequence?.ToDicomItem(DicomTag.ReferencedNonImageCompositeSOPInstanceSequence),
                sequence.ScheduledProtocolCodeSequence?.ToDicomItem(DicomTag.ScheduledProtocolCodeSequence),
            });

            dicomSequence.Add(dataset);
            return result;
        }

        /// <summary>
        /// Converts <see cref="ScheduledStepAttributesSequence"/> to <see cref="DicomSequence"/> with <paramref name="encoding"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomSequence ToDicomItem(this ScheduledStepAttributesSequence sequence, DicomTag tag, System.Text.Encoding encoding)
        {
            var result = new DicomSequence(tag);
            var dicomSequence = result.Items;

            // StudyInstanceUID is the one member converted without ?., so it is always turned into
            // an element. The code sequence is written under the ScheduledProtocolCodeSequence
            // tag.
            var dataset = new DicomDataset(new DicomItem[]
            {
                sequence.AccessionNumber?.ToDicomItem(DicomTag.AccessionNumber, encoding),
                sequence.RequestedProcedureDescription?.ToDicomItem(DicomTag.RequestedProcedureDescription, encoding),
                sequence.RequestedProcedureID?.ToDicomItem(DicomTag.RequestedProcedureID, encoding),
                sequence.ScheduledProcedureStepDescription?.ToDicomItem(DicomTag.ScheduledProcedureStepDescription, encoding),
                sequence.ScheduledProcedureStepID?.ToDicomItem(DicomTag.ScheduledProcedureStepID, encoding),
                sequence.StudyInstanceUID.ToDicomItem(DicomTag.StudyInstanceUID),
                sequence.CodeSequence?.ToDicomItem(DicomTag.ScheduledProtocolCodeSequence, encoding),
                sequence.ReferencedStudySequence?.ToDicomItem(DicomTag.ReferencedStudySequence),
            });

            dicomSequence.Add(dataset);
            return result;
        }

        /// <summary>
        /// Converts <see cref="System.DateTime"/> to <see cref="DicomTime"/>.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomTime ToDicomTime(this System.DateTime date, DicomTag tag)
        {
            return new DicomTime(tag, date);
        }

        /// <summary>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDataset WithEquipment(this DicomDataset dataset, Equipment equipment, System.Text.Encoding encoding)
        {
            // Writes six equipment strings and two two-valued decimal strings in one AddOrUpdate.
            // Each spacing pair is written Item1 then Item2, each formatted through
            // DicomHelper.FormatDecimalString.
            dataset.AddOrUpdate(
                equipment.Manufacturer.ToDicomItem<string>(DicomTag.Manufacturer, encoding),
                equipment.ManufacturerModelName.ToDicomItem<string>(DicomTag.ManufacturerModelName, encoding),
                equipment.DeviceSerialNumber.ToDicomItem<string>(DicomTag.DeviceSerialNumber, encoding),
                equipment.SoftwareVersions.ToDicomItem<string>(DicomTag.SoftwareVersions, encoding),
                equipment.StationName.ToDicomItem<string>(DicomTag.StationName, encoding),
                equipment.InstitutionName.ToDicomItem<string>(DicomTag.InstitutionName, encoding),

                new DicomDecimalString(DicomTag.ImagerPixelSpacing,
                    DicomHelper.FormatDecimalString(equipment.ImagePixelSpacing.Item1),
                    DicomHelper.FormatDecimalString(equipment.ImagePixelSpacing.Item2)),

                new DicomDecimalString(DicomTag.PixelSpacing,
                    DicomHelper.FormatDecimalString(equipment.PixelSpacing.Item1),
                    DicomHelper.FormatDecimalString(equipment.PixelSpacing.Item2))
            );
            return dataset;
        }

        /// <summary>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDataset WithImage(this DicomDataset dataset, Image image, System.Text.Encoding encoding)
        {
            // Writes geometry, pixel encoding, window, rescale and description tags straight from
            // the Image in one call. Unlike the GetDicomFile path, nothing here checks the values
            // against each other. PixelRepresentation goes through int to ushort before
            // conversion.
            dataset.AddOrUpdate(
                image.Height.ToDicomItem(DicomTag.Rows),
                image.Width.ToDicomItem(DicomTag.Columns),
                image.Pixels.ToDicomItem(DicomTag.PixelData),
                image.Encoding.BitsAllocated.ToDicomItem(DicomTag.BitsAllocated),
                image.Encoding.BitsStored.ToDicomItem(DicomTag.BitsStored),
                image.Encoding.HighBit.ToDicomItem(DicomTag.HighBit),
                image.Encoding.PhotometricInterpretation.ToDicomItem(),
                ((ushort)(int)image.Encoding.PixelRepresentation).ToDicomItem(DicomTag.PixelRepresentation),
                image.Encoding.SamplesPerPixel.ToDicomItem(DicomTag.SamplesPerPixel),
                image.WindowCenter.ToDicomItem(DicomTag.WindowCenter),
                image.WindowWidth.ToDicomItem(DicomTag.WindowWidth),
                image.PixelIntensityRelatioship.ToDicomItem(DicomTag.PixelIntensityRelationship),
                image.RescaleSlope.ToDicomItem(DicomTag.RescaleSlope),
                image.RescaleIntercept.ToDicomItem(DicomTag.RescaleIntercept),
                image.RescaleType.ToDicomItem(DicomTag.RescaleType, encoding),
                image.PixelIntensityRelationshipSign.ToDicomItem(DicomTag.PixelIntensityRelationshipSign),
                image.Compression.ToDicomItem(DicomTag.LossyImageCompression),
                image.Type.ToDicomItem(),
                image.InstanceNumber.ToDicomItem(DicomTag.InstanceNumber),
                image.Comments.ToDicomItem(DicomTag.ImageComments, encoding),
                image.FilterDescription.ToDicomItem(DicomTag.ImageFilterDescription, encoding)
            );
            return dataset;
        }

        /// <summary>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDataset WithPatient(this DicomDataset dataset, Patient patient, System.Text.Encoding encoding)
        {
            // BirthDate feeds both PatientBirthDate and PatientBirthTime through the nullable
            // Optionally, so the two tags appear together or not at all; Neutered follows the same
            // rule.
            dataset.AddOrUpdate(
                patient.ID.ToDicomItem<string>(DicomTag.PatientID, encoding),
                patient.Name.ToDicomItem(DicomTag.PatientName, encoding),
                patient.Sex.ToDicomItem(DicomTag.PatientSex),
                patient.Breed.ToDicomItem<string>(DicomTag.PatientBreedDescription, encoding),
                patient.Species.ToDicomItem<string>(DicomTag.PatientSpeciesDescription, encoding))

                .Optionally(patient.BirthDate, DicomTag.PatientBirthDate)
                .Optionally(patient.BirthDate, DicomTag.PatientBirthTime)
                .Optionally(patient.Neutered, DicomTag.PatientSexNeutered);

            // Responsible person and role are written together, and the role is fixed at OWNER
            // whenever a name is set.
            if (patient.ResponsiblePersonName != null)
            {
                dataset.AddOrUpdate(
                    patient.ResponsiblePersonName.ToDicomItem(DicomTag.ResponsiblePerson, encoding),
                    new PatientResponsiblePersonRoleCodeString(PatientResponsiblePersonRole.OWNER).ToDicomItem(DicomTag.ResponsiblePersonRole)
                );
            }

            return dataset;
        }

        /// <summary>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDataset WithSeries(this DicomDataset dataset, Series series, System.Text.Encoding encoding)
        {
            // Created is nullable, so SeriesDate and SeriesTime are both converted from the same
            // value, or both come through as null entries.
            dataset.AddOrUpdate(
                series.Number.ToDicomItem(DicomTag.SeriesNumber),
                series.Created?.ToDicomItem(DicomTag.SeriesDate),
                series.Created?.ToDicomTime(DicomTag.SeriesTime),
                series.InstanceUid.ToDicomItem(DicomTag.SeriesInstanceUID),
                series.SOPClassUID.ToDicomItem(DicomTag.SOPClassUID),
                series.Description.ToDicomItem<string>(DicomTag.SeriesDescription, encoding),
                series.Modality.ToDicomItem<string>(DicomTag.Modality));

            return dataset;
        }

        /// <summary>
        /// <i>Паттерн метод: Преобразователь DICOM [Voyace] в [LibDicom].</i>
        /// </summary>
        public static DicomDataset WithStudy(this DicomDataset dataset, Study study, System.Text.Encoding encoding)
        {
            dataset.AddOrUpdate(
                study.AccessionNumber.ToDicomItem<string>(DicomTag.AccessionNumber, encoding),
                study.ReferringPhysicianName.ToDicomItem(DicomTag.ReferringPhysicianName, encoding),
                study.PerformingPhysicianName.ToDicomItem(DicomTag.PerformingPhysicianName, encoding),
                study.Description.ToDicomItem<string>(DicomTag.StudyDescription, encoding),
                study.Created.ToDicomItem(DicomTag.StudyDate),
                study.Created.ToDicomTime(DicomTag.StudyTime),
                study.ID.ToDicomItem<int>(DicomTag.StudyID, encoding),
                study.UID.ToDicomItem(DicomTag.StudyInstanceUID)
            );

            // ReasonForVisit is written only when its Value has text; otherwise any value already
            // under that tag stays.
            if (!string.IsNullOrWhiteSpace(study.ReasonForVisit.Value))
                dataset.AddOrUpdate(study.ReasonForVisit.ToDicomItem(DicomTag.ReasonForVisit, encoding));

            return dataset;
        }

        /// <summary>
        /// <i>Не использовать, поскольку модифицирует изображение 100%.</i>
        /// </summary>
        public static DicomDataset ApplyRotation(DicomDataset dataset, int[] matrixArray)
        {
            // Moves each pixel with the integer 2x2 matrix held in entries 0 to 3: x' = x*m0 +
            // y*m2 and y' = x*m1 + y*m3. An axis that comes out negative is flipped into range by
            // adding its size minus one. Arrays whose length is not 6 return the dataset
            // unchanged.
            if (matrixArray.Length != 6) return dataset;

            var pixels = GetPixels(dataset);
            var image = new DicomImage(dataset);

            // For example, [0,1,-1,0,…] is a quarter turn. newWidth = -H becomes H with inversion,
            // newHeight = W, and pixel (x,y) lands at (H-1-y, x).
            var newWidth = image.Width * matrixArray[0] + image.Height * matrixArray[2];
            var widthInversion = false;
            if (newWidth < 0)
            {
                widthInversion = true;
                newWidth = -newWidth;
            }

            var newHeight = image.Width * matrixArray[1] + image.Height * matrixArray[3];
            var heightInversion = false;
            if (newHeight < 0)
            {
                heightInversion = true;
                newHeight = -newHeight;
            }

            // The source is walked row-major: x advances with i and wraps to 0 at image.Width,
            // which moves y to the next row.
            var newPixels = new ushort[pixels.Length];
            int x = 0, y = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                var indexX = x * matrixArray[0] + y * matrixArray[2];
                if (widthInversion)
                    indexX = newWidth - 1 + indexX;

                var indexY = x * matrixArray[1] + y * matrixArray[3];
                if (heightInversion)
                    indexY = newHeight - 1 + indexY;

                newPixels[indexX + indexY * newWidth] = pixels[i];

                x++;
                if (x == image.Width)
                {
                    x = 0;
                    y++;
                }
            }

            return SetPixels(dataset, newWidth, newHeight, newPixels);
        }

        /// <summary>
        /// Replaces the frame with pixels at the given size. It keeps the source transfer syntax
        /// and pixel attributes, moves to deflated explicit VR little-endian so the new frame is
        /// added unencapsulated, then transcodes back. The result of the transcode is returned, so
        /// callers must use the return value.
        /// </summary>
        public static DicomDataset SetPixels(DicomDataset dataset, int width, int height, ushort[] pixels)
        {
            var to = dataset.InternalTransferSyntax;
            // Read before the first transcode, so the attributes copied below are those of the
            // source dataset.
            var original = DicomPixelData.Create(dataset);

            dataset = new DicomTranscoder(to, DicomTransferSyntax.DeflatedExplicitVRLittleEndian).Transcode(dataset);
            var result = DicomPixelData.Create(dataset, true);

            result.BitsStored = original.BitsStored;
            result.SamplesPerPixel = original.SamplesPerPixel;
            result.HighBit = original.HighBit;
            result.PhotometricInterpretation = original.PhotometricInterpretation;
            result.PixelRepresentation = original.PixelRepresentation;
            result.PlanarConfiguration = original.PlanarConfiguration;
            // Width and height are cast to ushort, so they must lie in 0 to 65535.
            result.Height = (ushort)height;
            result.Width = (ushort)width;

            result.AddFrame(ByteConverter.ToByteBuffer(pixels));
            dataset = new DicomTranscoder(DicomTransferSyntax.DeflatedExplicitVRLittleEndian, to).Transcode(dataset);

            return dataset;
        }

        /// <summary>
        /// [.Span] Span указывает на непрерывную область произвольной памяти, которая очень похожа на массив.
        /// <br></br>
        /// <i>Паттерн метод: Преобразователь DICOM [LibDicom] в [Voyace].</i>
        /// </summary>
        public static Span<ushort> GetPixels(DicomDataset dataset)
        {
            // Transcodes to deflated explicit VR little-endian so frame 0 can be read as plain
            // bytes, then reinterprets the bytes as 16-bit values, two bytes each.
            // MemoryMarshal.Cast drops a trailing odd byte, so 2n+1 bytes yield n samples.
            var transcoder = new DicomTranscoder(dataset.InternalTransferSyntax, DicomTransferSyntax.DeflatedExplicitVRLittleEndian);
            dataset = transcoder.Transcode(dataset);

            var pixelData = DicomPixelData.Create(dataset);
            var frameData = pixelData.GetFrame(0);
            var decodedData = frameData.Data;

            return System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(decodedData.AsSpan());
        }

        public static DicomDataset ApplySplineLut(DicomDataset dataset,
            decimal level, decimal window, double xfPercent, double yfPercent, double xsPercent, double ysPercent, double leftShoulder, double rightShoulder, bool invert)
        {
            // The table has 65536 entries, so every ushort sample is a valid index.
            // LutUtils.SplineLut fills it from the level, window, percent points, shoulders and
            // invert flag. The decimal level and window are converted to double for it.
            var lut = new ushort[ushort.MaxValue + 1];
            LutUtils.SplineLut(lut, (double)level, (double)window, xfPercent, yfPercent, xsPercent, ysPercent, leftShoulder, rightShoulder, invert);

            Span<ushort> pixels = GetPixels(dataset);
            var image = new GrayImage(pixels.ToArray(), 100, 100);
            image.ApplyLUT(lut);

            var thisImage = new DicomImage(dataset);
            // Mapped samples are written back at the DicomImage's width and height through
            // SetPixels, which restores the source transfer syntax.
            dataset = SetPixels(dataset, thisImage.Width, thisImage.Height, image.Pixels);

            return dataset;
        }

        public static void SetLinearLut(DicomDataset dataset, decimal level, decimal window, bool invert)
        {
            // Level and window act as lower and upper fractions of the 16-bit range: centre is
            // their midpoint and width their difference, each scaled by 65535. For level 0.2 and
            // window 0.8, centre = round(0.5*65535) = round(32767.5) = 32768, since decimal
            // Math.Round rounds half to even, and width = round(0.6*65535) = 39321.
            var newWindowCenter = Math.Round((level + window) / 2 * ushort.MaxValue);
            var newWindowWidth = Math.Round((window - level) * ushort.MaxValue);

            dataset.AddOrUpdate(newWindowCenter.ToDicomItem(DicomTag.WindowCenter));
            dataset.AddOrUpdate(newWindowWidth.ToDicomItem(DicomTag.WindowWidth));

            // Invert selects MONOCHROME1, where the lowest sample is shown as white; otherwise
            // MONOCHROME2, where it is shown as black.
            dataset.AddOrUpdate(new PhotometricInterpretationCodeString(invert
                ? PhotometricInterpretation.Monochrome1
                : PhotometricInterpretation.Monochrome2).ToDicomItem(DicomTag.PhotometricInterpretation));
        }
    }
}
