/*
 * Holds one shot count for a projection and position pair.
 */
namespace Lanviza.Models.Shots
{
    public class ProjectionAnalysisReport
    {
        public string Projection { get; set; }
        public string Position { get; set; }
        public int Count { get; set; }
    }
}
