/*
 * A shot tracked for cloud sending, with patient data, view part, file path, error text and
 * sending state. State starts as Idle, the enum's first member, until it is set.
 */
using System;

namespace Lanviza.Services.Cloud
{
    public class GalnonixShot
    {
        public string PatientId { get; set; }

        public string PatientName { get; set; }

        public DateTime? PatientBirthDate { get; set; }

        public string ViewPart { get; set; }

        public DateTime? StudyDate { get; set; }

        public DateTime? CloudUploadDate { get; set; }

        public string FilePath { get; set; }

        public string Error { get; set; }

        public SendingFileEventArgs.SendingState State { get; set; }
    }
}
