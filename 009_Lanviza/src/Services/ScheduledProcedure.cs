/*
 * Immutable record of a requested procedure and its scheduled step, each an identifier with a
 * description, all fixed by the constructor.
 */
namespace Lanviza.Services
{
    public class ScheduledProcedure
    {
        /// <summary>
        /// All four parameters are strings, so swapped arguments still compile; keep the order ID,
        /// description, step ID, step description.
        /// </summary>
        public ScheduledProcedure(string requestedProcedureID, string requestedProcedureDescription,
            string scheduledProcedureStepID, string scheduledProcedureStepDescription)
        {
            RequestedProcedureID = requestedProcedureID;
            RequestedProcedureDescription = requestedProcedureDescription;
            ScheduledProcedureStepID = scheduledProcedureStepID;
            ScheduledProcedureStepDescription = scheduledProcedureStepDescription;
        }

        public string RequestedProcedureID { get; }

        public string RequestedProcedureDescription { get; }

        public string ScheduledProcedureStepID { get; }

        public string ScheduledProcedureStepDescription { get; }
    }
}
