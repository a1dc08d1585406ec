/*
 * HL7 on/off flag and local port; off by default, with port 2575.
 */
namespace Lanviza.Config
{
  public class Hl7Settings
  {
    public static Hl7Settings Default => new Hl7Settings();

    public bool IsHl7Enabled { get; set; }

    public int LocalPort { get; set; } = 2575;
  }
}
