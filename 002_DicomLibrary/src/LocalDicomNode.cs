/*
 * Holds a local DICOM node's display name, AE title and port, with a ToString for display.
 */
using System.Xml.Serialization;

namespace DicomLibrary
{
    public class LocalDicomNode
    {
        public override string ToString()
        {
            return "Local Dicom Node: " + Name + ", " + AeTitle;
        }

        public LocalDicomNode() { }

        public LocalDicomNode(string name, string aeTitle)
        {
            Name = name;
            AeTitle = aeTitle;
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer skips Port, so it is not written, and after deserialization it stays 0.
        /// </summary>
        [XmlIgnore]
        public int Port
        {
            get;
            set;
        }

        public string AeTitle
        {
            get;
            set;
        }
    }
}
