/*
 * Maps a Fuji printer film size to its image resolution and divides that area evenly into a grid
 * of rows and columns.
 */
using System.Collections.Generic;
using Lanviza.Core;

namespace Lanviza.Services
{
    public static class PrintingUtils
    {
        /// <summary>
        /// The list is indexed by the enum's integer value, so entry order must follow
        /// PrinterFilmSize values.
        /// </summary>
        public static (int, int) GetSupportedImageResolutionForFujiPrinter(PrinterFilmSize size) => _fujiResolutions[(int)size];
        
        public static (int, int) GetImageSizeForFuji(PrinterFilmSize size, int rows, int columns, PrintOrientation orientation) 
        {
            var (width, height) = GetSupportedImageResolutionForFujiPrinter(size);
            if (orientation == PrintOrientation.Landscape) 
                (width, height) = (height, width);

            // Integer division drops remainders: for (1452, 1816) in landscape with 2 rows and 3
            // columns, the swap gives 1816 by 1452 and the result is (605, 726).
            return (width / columns, height / rows);
        }
        
        
        

        private static readonly IReadOnlyList<(int, int)> _fujiResolutions = new[] 
        {
            (1452, 1816),
            (1544, 1996),
            (1816, 2180),
            (1816, 2544),
            (1996, 2544),
            (1996, 3088),
            (2544, 2544),
            (2544, 3088),

            (1716, 1716),
            (1716, 2144),
            (1500, 2132),
            (2132, 2996),
        };
    }
}
