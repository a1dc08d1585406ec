/*
 * Minimal study record; StudyDate is not nullable and defaults to DateTime.MinValue.
 */
using System;

namespace Lanviza.Services
{
    public class StudyInfo
    {
        public string PatientName { get; set; }

        public string PatientUid { get; set; }

        public DateTime StudyDate { get; set; }
    }
}
