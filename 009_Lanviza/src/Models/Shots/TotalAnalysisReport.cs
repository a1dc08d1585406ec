/*
 * Holds per-user totals for an optional date: counts of patients and of exposed, rejected,
 * deleted, sent and printed items. The counters mix long and Int64, which are the same type.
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
        public Int64 Rejected { get; set; }
        public long Deleted { get; set; }
        public Int64 Sent { get; set; }
        public Int64 Printed { get; set; }
    }
}
