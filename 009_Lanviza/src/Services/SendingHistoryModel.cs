/*
 * One row of sending history: outcome, send and exposure times, target server and AE title, and
 * patient and shot names.
 */
using System;

namespace Lanviza.Services
{
    public class SendingHistoryModel
    {
        public bool? IsSent { get; set; }
        /// <summary>
        /// Unlike ExposureDate, SendingDate cannot be null and stays DateTime.MinValue until set.
        /// </summary>
        public DateTime SendingDate { get; set; }
        public DateTime? ExposureDate { get; set; }
        public string Server { get; set; }
        public string AeTitle { get; set; }
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string ShotName { get; set; }
    }
}
