/*
 * Value type holding brightness, contrast and sharpness, with IsEmpty marking the Empty value.
 */
namespace Lanviza.Hardware
{
    public struct ImageParameters
    {
        public ImageParameters(int brightness = 0,
            int contrast = 0,
            int sharpness = 0)
        {
            this.Brightness = brightness;
            this.Contrast = contrast;
            this.Sharpness = sharpness;
            this.IsEmpty = false;
        }

        /// <summary>
        /// Only this value and its copies have IsEmpty true; default(ImageParameters) is also all
        /// zeros but has IsEmpty false.
        /// </summary>
        public static readonly ImageParameters Empty = new ImageParameters { IsEmpty = true };

        public int Brightness { get; set; }

        public int Contrast { get; set; }

        public int Sharpness { get; set; }

        public bool IsEmpty { get; private set; }
    }
}
