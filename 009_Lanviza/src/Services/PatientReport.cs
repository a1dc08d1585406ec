/*
 * Carries a patient's name parts, identifier, sex, and optional birth and last-study dates for
 * reporting.
 */
using System;
using Lanviza.Core;

namespace Lanviza.Services
{
    public class PatientReport
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MidName { get; set; }

        /// <summary>
        /// Null parts become empty but their separators stay: FirstName "Ann", MidName null and
        /// LastName "Lee" give "Ann  Lee" with two spaces.
        /// </summary>
        public string FullName => string.Join(" ", FirstName, MidName, LastName);

        public string UID { get; set; }

        public Sex Sex { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public DateTime? LastStudyDate { get; set; }
    }
}
