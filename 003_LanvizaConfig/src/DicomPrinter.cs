/*
 * Selects the DICOM printer kind; the explicit values keep the stored integers fixed.
 */
namespace Lanviza.Config
{
  public enum DicomPrinter
  {
    Normal = 0,
    Fuji = 1
  }
}
