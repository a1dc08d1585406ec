/*
 * Holds one study's identity, patient name and ID, exposure time and optional upload time, plus a
 * shared AE title constant.
 */
using System;

namespace Lanviza.Models.Studies
{
    public class CloudStudy
    {
        public const string CLOUD_AE_TITLE = "GALNONIXCloud";

        public int Id { get; set; }
        
        public string PatientName { get; set; }
        
        public string PatientId { get; set; }

        public DateTime ExposureDate { get; set; }

        /// <summary>
        /// Nullable, unlike ExposureDate, so it can stay unset.
        /// </summary>
        public DateTime? UploadDate { get; set; }
    }
}
