/*
 * Holds per-user totals for an optional date: counts of patients and of exposed, rejected,
 * deleted, sent and printed items.
 */
using System;

namespace Lanviza.Models.Shots
{
    public class TotalAnalysisReport
    {
        public string User { get; set; }
        public DateTime? Date { get; set; }
        public long Patients { get; set; }
        public long Exposured { get; set; }
        public long Rejected { get; set; }
        public long Deleted { get; set; }
        public long Sent { get; set; }
        public long Printed { get; set; }
    }
}
