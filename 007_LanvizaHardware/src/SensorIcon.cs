/*
 * Holds an icon URI and derives a short display name from it.
 */
using System;
using System.IO;

namespace Lanviza.Hardware
{
    public class SensorIcon
    {
        public const string SENSOR_ICON_NAME_SUFFIX = "-normal.png";
        public SensorIcon(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; }

        public override string ToString()
        {
            if(!this.Uri.IsFile)
                return this.Uri.ToString();

            var localPath = Path.GetFileName(this.Uri.LocalPath);
            return localPath.Substring(0, localPath.Length - SENSOR_ICON_NAME_SUFFIX.Length);
        }
    }
}
