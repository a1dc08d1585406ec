/*
 * A mutable settings holder whose property names follow DICOM film-session and film-box print
 * attributes. It has no logic or validation, so each value keeps its type default until set: 0 for
 * numbers, false for the bool and null for strings.
 */
using System.Xml.Serialization;

namespace DicomLibrary
{
    public class PrintProperties
    {
        //basic
        public int NumberOfCopies
        {
            // No lower bound is enforced, so zero or a negative count can be stored.
            get;set;
        }
        public string PrintPriority
        {
            get;set;
        }
        public string MediumType
        {
            get;set;
        }
        public string FilmDestination
        {
            get;set;
        }
        public string FilmSessionLabel
        {
            get;set;
        }

        //hidden
        public string OwnerID
        {
            get;set;
        }
        public string ImageDisplayFormat
        {
            get;set;
        }
        public string FilmOrientation
        {
            get;set;
        }
        public string FilmSizeID
        {
            get;set;
        }
        public string MagnificationType
        {
            get;set;
        }
        public ushort MaxDensity
        {
            // Density values are unsigned 16-bit, 0 to 65535, while BorderDensity and
            // EmptyImageDensity are strings and have no range set by their type.
            get;set;
        }
        public string ConfigurationInformation
        {
            get;set;
        }
        public string AnnotationDisplayFormatID
        {
            get;set;
        }
        public string SmoothingType
        {
            get;set;
        }
        public string BorderDensity
        {
            get;set;
        }
        public string EmptyImageDensity
        {
            get;set;
        }
        public ushort MinDensity
        {
            get;set;
        }
        public string Trim
        {
            get;set;
        }
        public ushort Illumination
        {
            // Illumination and ReflectedAmbientLight also use ushort, so negative values cannot be
            // stored.
            get;set;
        }
        public ushort ReflectedAmbientLight
        {
            get;set;
        }
        public string RequestedResolutionID
        {
            get;set;
        }

        // Print Table Settings
        public bool SendStudyInformation
        {
            get; set;
        }

    }
}
