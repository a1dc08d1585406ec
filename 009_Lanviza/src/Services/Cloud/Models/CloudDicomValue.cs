/*
 * One DICOM JSON attribute: its VR code and untyped values, since the kind of value depends on the
 * VR.
 */
namespace Lanviza.Services.Cloud.Models
{
    public class CloudDicomValue
    {
        public string Vr { get; set; }
        public object[] Value { get; set; }
    }
}
