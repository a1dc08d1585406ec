/*
 * Study as tracked in the cloud, with an optional upload date.
 */
using System;

namespace Lanviza.Services.Cloud
{
    public  class CloudStudy
    {
        /// <summary>
        /// As a const, its value is compiled into every assembly that reads it.
        /// </summary>
        public const string CLOUD_AE_TITLE = "GALNONIXCloud";

        public int Id { get; set; }
        public string PatientName { get; set; }
        public string PatientId { get; set; }
        public DateTime ExposureDate { get; set; }
        public DateTime? UploadDate { get; set; }
    }
}
