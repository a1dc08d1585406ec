/*
 * Value sets for patients, images and printing, shared as enums by the core library.
 */
namespace Lanviza.Core
{
    public enum Sex
    {
        Female,
        Male,
        Other,
        Unspecified
    }

    public enum SexNeutered
    {
        Unknown,
        Altered,
        Unaltered
    }

    public enum Laterality
    {
        Left,
        Right,
        Unknown
    }

    /// <summary>
    /// Image laterality adds Both and Unpaired to the left, right and unknown values of Laterality.
    /// </summary>
    public enum ImageLaterality
    {
        Left,
        Right,
        Unknown,
        Both,
        Unpaired
    }

    public enum PrintOrientation
    {
        Portrait,
        Landscape
    }

    public enum LossyCompression
    {
        None,
        Occured
    }

    public enum PatientExaminationCharacteristic
    {
        Primary,
        Secondary
    }

    public enum PixelDataCharacteristic
    {
        Original,
        Derived
    }

    public enum PixelIntensityRelationship
    {
        Linear,
        Log,
        Other
    }

    public enum PatientResponsiblePersonRole
    {
        Owner,
        Parent,
        Child,
        Spouse,
        Sibling,
        Relative,
        Guardian,
        Custodian,
        Agent,
        Investigator,
        Veterinarian
    }

    public enum PhotometricInterpretation
    {
        /// <summary>
        /// Per the DICOM standard, MONOCHROME1 shows the lowest value as white and MONOCHROME2
        /// shows it as black.
        /// </summary>
        MONOCHROME1,
        MONOCHROME2,
        RGB
    }

    /// <summary>
    /// FilmSize and the printing tables index by the numeric value, so the order is fixed.
    /// </summary>
    public enum PrinterFilmSize
    {
        /// <summary>
        /// Each size's numeric value is its position in this list, so _8x10in is 0 and _14x17in is
        /// 7.
        /// </summary>
        _8x10in,
        _8_5x11in,
        _10x12in,
        _10x14in,
        _11x14in,
        _11x17in,
        _14x14in,
        _14x17in,
        _24x24cm,
        _24x30cm,
        A4,
        A3
    }

    /// <summary>
    /// Never set by ImageEncoding, so the default must mean unsigned.
    /// </summary>
    public enum PixelRepresentation
    {
        /// <summary>
        /// These match the DICOM Pixel Representation codes, where 1 means two's complement signed.
        /// </summary>
        Unsigned = 0,
        Signed = 1
    }

    public enum PatientSize
    {
        Adult,
        Medium
    }

    public enum RescaleType
    {
        /// <summary>
        /// This is the only value; RescaleTypeLongString writes it as "US".
        /// </summary>
        Unspecified
    }
}
