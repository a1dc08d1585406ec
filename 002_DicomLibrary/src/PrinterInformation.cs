/*
 * Wraps a DICOM dataset and exposes printer attributes as properties that read from and write
 * straight to it, so the dataset holds all state. Getters return an empty string for absent string
 * tags, setters add or replace the element, and Dataset returns the same instance the properties
 * work on. SetEmptyTags adds each attribute this class exposes with an empty value.
 */
using System;
using Dicom;

namespace DicomLibrary
{
    public class PrinterInformation
    {
        /// <summary>
        /// Shared by all properties. When passed in, it is the caller's own instance, so changes
        /// made here are visible through the caller's reference.
        /// </summary>
        private readonly DicomDataset _dataset;
        /// <summary>
        /// Afterwards each tag exists with an empty value, and the string getters return empty just
        /// as if the tags were absent; only the tags' presence in the dataset differs.
        /// </summary>
        public void SetEmptyTags()
        {
            _dataset.AddOrUpdate(DicomTag.PrinterStatus, string.Empty);
            _dataset.AddOrUpdate(DicomTag.PrinterStatusInfo, string.Empty);
            _dataset.AddOrUpdate(DicomTag.PrinterName, string.Empty);
            _dataset.AddOrUpdate(DicomTag.Manufacturer, string.Empty);
            _dataset.AddOrUpdate(DicomTag.ManufacturerModelName, string.Empty);
            _dataset.AddOrUpdate(DicomTag.DeviceSerialNumber, string.Empty);
            _dataset.AddOrUpdate(DicomTag.SoftwareVersions, string.Empty);

            _dataset.AddOrUpdate(DicomTag.DateOfLastCalibration, string.Empty);
            _dataset.AddOrUpdate(DicomTag.TimeOfLastCalibration, string.Empty);
        }

        public PrinterInformation()
        {
            _dataset = new DicomDataset();
        }
        /// <summary>
        /// Stores the given reference without a null check, so a null dataset only surfaces on the
        /// first property access or SetEmptyTags.
        /// </summary>
        public PrinterInformation(DicomDataset dataset)
        {
            _dataset = dataset;
        }
        public DicomDataset Dataset => _dataset;

        public string PrinterStatus
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.PrinterStatus, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.PrinterStatus, value); }
        }

        public string PrinterStatusInfo
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.PrinterStatusInfo, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.PrinterStatusInfo, value); }
        }
        public string PrinterName
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.PrinterName, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.PrinterName, value); }
        }
        public string Manufacturer
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.Manufacturer, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.Manufacturer, value); }
        }
        public string ManufacturerModelName
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.ManufacturerModelName, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.ManufacturerModelName, value); }
        }
        public string DeviceSerialNumber
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.DeviceSerialNumber, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.DeviceSerialNumber, value); }
        }
        public string SoftwareVersions
        {
            get { return _dataset.GetSingleValueOrDefault<string>(DicomTag.SoftwareVersions, string.Empty); }
            set { _dataset.AddOrUpdate(DicomTag.SoftwareVersions, value); }
        }

        public DateTime DateTimeOfLastCalibration
        {
            // Date and time are kept in two separate tags and recombined on read.
            get { return _dataset.GetDateTime(DicomTag.DateOfLastCalibration, DicomTag.TimeOfLastCalibration); }
            set
            {
                // The same DateTime is written to both the date tag and the time tag, so a later
                // get can recombine them.
                _dataset.AddOrUpdate(DicomTag.DateOfLastCalibration, value);
                _dataset.AddOrUpdate(DicomTag.TimeOfLastCalibration, value);
            }
        }
    }
}
