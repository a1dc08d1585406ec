/*
 * Writes the photometric interpretation as MONOCHROME1, MONOCHROME2 or RGB, defaulting to
 * MONOCHROME2. Any other value throws NotSupportedException while the instance is being
 * constructed.
 */
using System;

namespace Lanviza.Core
{
    public class PhotometricInterpretationCodeString : CodeString<PhotometricInterpretation>
    {
        public PhotometricInterpretationCodeString() : this(PhotometricInterpretation.MONOCHROME2)
        {
        }

        public PhotometricInterpretationCodeString(PhotometricInterpretation value) : base(value)
        {
        }

        public override string ToDicomString() => Value switch
        {
            PhotometricInterpretation.MONOCHROME1 => "MONOCHROME1",
            PhotometricInterpretation.MONOCHROME2 => "MONOCHROME2",
            PhotometricInterpretation.RGB => "RGB",
            _ => throw new NotSupportedException($"Unknown photometric interpretation {Value}")
        };
    }
}
