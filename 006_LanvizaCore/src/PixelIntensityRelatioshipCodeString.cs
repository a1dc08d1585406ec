/*
 * Converts the pixel intensity relationship between the enum and LIN, LOG or OTHER.
 */
using System;

namespace Lanviza.Core
{
    public class PixelIntensityRelatioshipCodeString : CodeString<PixelIntensityRelationship>
    {
        public PixelIntensityRelatioshipCodeString(PixelIntensityRelationship value) : base(value)
        {
        }

        /// <summary>
        /// Unmapped enum values throw NotImplementedException at construction.
        /// </summary>
        public override string ToDicomString() => Value switch
        {
            PixelIntensityRelationship.Linear => "LIN",
            PixelIntensityRelationship.Log => "LOG",
            PixelIntensityRelationship.Other => "OTHER",
            _ => throw new NotImplementedException(Value.ToString())
        };

        public static PixelIntensityRelatioshipCodeString Parse(string dicomRepresentation)
        {
            // Matching is exact and case-sensitive, so "lin" fails.
            switch (dicomRepresentation)
            {
                case "LIN":
                    return new PixelIntensityRelatioshipCodeString(PixelIntensityRelationship.Linear);
                case "LOG":
                    return new PixelIntensityRelatioshipCodeString(PixelIntensityRelationship.Log);
                case "OTHER":
                    return new PixelIntensityRelatioshipCodeString(PixelIntensityRelationship.Other);
                default:
                    // Empty or whitespace text defaults to Linear. Null is excluded here and falls
                    // through to DicomCompatibilityException, as does any unknown text such as
                    // "EXP".
                    if (dicomRepresentation != null && string.IsNullOrWhiteSpace(dicomRepresentation))
                        return new PixelIntensityRelatioshipCodeString(PixelIntensityRelationship.Linear);
                    throw new DicomCompatibilityException(dicomRepresentation);
            }
        }
    }
}
