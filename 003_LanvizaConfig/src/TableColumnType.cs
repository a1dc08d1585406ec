/*
 * The value types a table column can hold, chosen per ImportColumnMapping.
 */
namespace Lanviza.Config
{
  public enum TableColumnType
  {
    String,
    DateTime,
    Number
  }
}
