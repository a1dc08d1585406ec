/*
 * Turns a Shot into a DICOM file and writes it to a stream or a file path. GetDicomFile builds the
 * dataset on a thread-pool task through ToDataset, then passes it to DicomUtils.GetDicomFile with
 * the compression, byte order and pixel depth choices. ToDataset sets the instance-level
 * attributes directly and chains the patient, study, image, equipment and series sections. The
 * chosen character set's encoding is passed to the text items.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Dicom;
using Dicom.IO.Writer;

using DicomLibrary;

using Lanviza.Core;
using Lanviza.Core.DicomTypes;

using Lanviza.Services.Utils;

namespace Lanviza.Services
{
    public class DicomIO : IDicomIO
    {
        public async Task Write(Shot shot, Stream stream, bool compress = true, bool useLittleEndian = false, CharacterSet charset = CharacterSet.Utf8)
        {
            // The two Write overloads differ only in where the built file is saved.
            var dicomFile = await GetDicomFile(shot, compress, useLittleEndian, charset: charset).ConfigureAwait(false);
            await dicomFile.SaveAsync(stream);
        }

        public async Task Write(Shot shot, string filePath, bool compress = true, bool useLittleEndian = false, CharacterSet charset = CharacterSet.Utf8)
        {
            var dicomFile = await GetDicomFile(shot, compress, useLittleEndian, charset: charset).ConfigureAwait(false);
            await dicomFile.SaveAsync(filePath);
        }

        /// <summary>
        /// Write never passes pixelDepth, so files written through it use the default
        /// PixelDepth.Sixteen.
        /// </summary>
        public static Task<DicomFile> GetDicomFile(Shot shot, bool compress, bool useLittleEndian, PixelDepth pixelDepth = PixelDepth.Sixteen, CharacterSet charset = CharacterSet.Utf8)
        {
            return Task.Run(() =>
            {
                // An Undefined charset is replaced by Utf8, so the dataset always declares a
                // concrete character set.
                var dataset = ToDataset(shot, new SpecificCharacterSet(charset == CharacterSet.Undefined ? CharacterSet.Utf8 : charset));
                return DicomUtils.GetDicomFile(dataset, compress, useLittleEndian, pixelDepth);
            });
        }

        public static DicomDataset ToDataset(Shot shot, SpecificCharacterSet characterSet)
        {
            // One SpecificCharacterSet both supplies the encoding for text items and is written as
            // the SpecificCharacterSet attribute, so the declared and the used encoding match.
            // BurnedInAnnotation is YES or NO from the flag, and PresentationIntentType is fixed
            // to FOR PRESENTATION.
            return new DicomDataset(shot.SopInstanceUid.ToDicomItem(DicomTag.SOPInstanceUID),
                                    shot.ViewName.ToDicomItem(DicomTag.ViewName, characterSet.Encoding),
                                    shot.ViewPosition.ToDicomItem(DicomTag.ViewPosition),
                                    shot.BodyPartExamined.ToDicomItem(DicomTag.BodyPartExamined),
                                    shot.Created.ToDicomItem(DicomTag.InstanceCreationDate),
                                    shot.Created.ToDicomTime(DicomTag.InstanceCreationTime),
                                    shot.AcquisitionDate.ToDicomItem(DicomTag.AcquisitionDate),
                                    shot.AcquisitionDate.ToDicomTime(DicomTag.AcquisitionTime),
                                    shot.PatientPosition.ToDicomItem(DicomTag.PatientPosition),
                                    shot.PatientOrientation.ToDicomItem(DicomTag.PatientOrientation),
                                    shot.Laterality.ToDicomItem(DicomTag.Laterality),
                                    shot.ImageLaterality.ToDicomItem(DicomTag.ImageLaterality),
                                    new DicomCodeString(DicomTag.BurnedInAnnotation, shot.HasBurnedInAnnotation ? "YES" : "NO"),
                                    new CodeString("FOR PRESENTATION").ToDicomItem(DicomTag.PresentationIntentType),
                                    characterSet.ToDicomItem(DicomTag.SpecificCharacterSet)
                       ).WithPatient(shot.Patient, characterSet.Encoding)
                        .WithStudy(shot.Study, characterSet.Encoding)
                        .WithImage(shot.Image, characterSet.Encoding)
                        .WithEquipment(shot.Equipment, characterSet.Encoding)
                        .WithSeries(shot.Series, characterSet.Encoding);
        }
    }
}
