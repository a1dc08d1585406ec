/*
 * Describes how the columns of an imported study table map onto study fields. Each
 * ImportColumnMapping ties a column name to a StudyField, a value type and a format. An
 * ImportFileMapping groups the columns of one table layout, and ImportStudiesConfig keeps every
 * known layout. TableColumnName keeps both the raw header and a whitespace-normalized form, so
 * headers that differ only in spacing share a lookup key.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public class ImportColumnMapping
  {
    [JsonConstructor]
    public ImportColumnMapping(TableColumnName columnName, StudyField field, TableColumnType type, string format, bool isUsed)
    {
      ColumnName = columnName;
      Field = field;
      Type = type;
      Format = format;
      IsUsed = isUsed;
    }

    /// <summary>
    /// Wraps a plain header string, so the normalized form is computed here as well.
    /// </summary>
    public ImportColumnMapping(string columnName, StudyField field, TableColumnType type, string format, bool isUsed)
      : this(new TableColumnName(columnName), field, type, format, isUsed)
    {
    }

    [JsonProperty]
    public TableColumnName ColumnName { get; }

    [JsonProperty]
    public StudyField Field { get; } = StudyField.Unknown;

    [JsonProperty]
    public TableColumnType Type { get; }

    [JsonProperty]
    public string Format { get; }

    [JsonProperty]
    public bool IsUsed { get; }
  }

  public class TableColumnName
  {
    /// <summary>
    /// A null separator array makes Split break on any whitespace, and repeated spaces yield no
    /// empty pieces. The name must not be null.
    /// </summary>
    public static IEnumerable<string> GetWords(string name) => name.Split(null as char[], System.StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Example: "  Patient   Name " becomes "Patient Name".
    /// </summary>
    public static string GetNormalizedName(string name) => string.Join(" ", GetWords(name));

    [JsonConstructor]
    public TableColumnName(string name)
    {
      Name = name;
      // NormalizedName is not written to JSON; it is rebuilt from Name whenever this constructor
      // runs, including during deserialization.
      NormalizedName = GetNormalizedName(name);
    }

    [JsonProperty]
    public string Name { get; }

    [JsonIgnore]
    public string NormalizedName { get; }
  }

  public class ImportFileMapping
  {
    [JsonConstructor]
    public ImportFileMapping(IEnumerable<ImportColumnMapping> columnMappings) => ColumnMappings = columnMappings.ToArray();

    [JsonProperty]
    public IEnumerable<ImportColumnMapping> ColumnMappings { get; }

    /// <summary>
    /// ToDictionary throws ArgumentException when two mappings share a name, and the keys compare
    /// case-sensitively.
    /// </summary>
    public Dictionary<string, ImportColumnMapping> GetMappingsByName() =>
      ColumnMappings.ToDictionary(m => m.ColumnName.Name, m => m);

    /// <summary>
    /// Headers that differ only in spacing collapse to one key here and make ToDictionary throw.
    /// </summary>
    public Dictionary<string, ImportColumnMapping> GetMappingsByNormalizedName() =>
      ColumnMappings.ToDictionary(m => m.ColumnName.NormalizedName, m => m);
  }

  /// <summary>Mapping between table file columns and DICOM tags.</summary>
  public class ImportStudiesConfig
  {
    [JsonConstructor]
    public ImportStudiesConfig(IEnumerable<ImportFileMapping> knownMappings) => KnownMappings = knownMappings.ToList();

    [JsonProperty]
    public IEnumerable<ImportFileMapping> KnownMappings { get; }
  }
}
