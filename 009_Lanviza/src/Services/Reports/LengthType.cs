/*
 * Flag kinds of report length; Relative is another name for Auto, value 1.
 */
using System;

namespace Lanviza.Services.Reports
{
    [Flags]
    public enum LengthType
    {
        Auto = 1,
        Fixed = 2,
        Factor = 4,
        Relative = Auto
    }
}
