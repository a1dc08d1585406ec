/*
 * Pairs an imported study with its scheduled procedure as one read-only result.
 */
using Lanviza.Database.Model;

namespace Lanviza.Services
{
    public class ImportedStudy
    {
        public ImportedStudy(Study study, ScheduledProcedure procedure)
        {
            Study = study;
            Procedure = procedure;
        }

        public Study Study { get; }
        public ScheduledProcedure Procedure { get; }
    }
}
