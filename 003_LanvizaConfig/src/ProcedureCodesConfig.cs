/*
 * Describes the procedure-code catalogue: which DICOM tag carries the code, which tags are read,
 * the known codes with their body-part views, and whether new codes are added automatically. Each
 * ProcedureCode pairs a code and description with BodyPartViewsConfig entries. The constructors
 * copy collections into lists, and deserialization replaces those lists whole.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public class ProcedureCode
  {
    /// <summary>
    /// Leaves Code and Description null and starts with an empty view list.
    /// </summary>
    public ProcedureCode()
    {
      Views = new List<BodyPartViewsConfig>();
    }

    public ProcedureCode(string code, string description, IEnumerable<BodyPartViewsConfig> views)
    {
      Code = code;
      Description = description;
      Views = views.ToList();
    }

    public ProcedureCode(string code, string description, params BodyPartViewsConfig[] views)
      : this(code, description, (IEnumerable<BodyPartViewsConfig>) views)
    {
    }

    public string Code { get; set; }

    public string Description { get; set; }

    [JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
    public IEnumerable<BodyPartViewsConfig> Views { get; set; }

    /// <summary>
    /// Formats each view with BodyPartViewsConfig.ToString and joins them with commas.
    /// </summary>
    public override string ToString() => $"{Code} {Description} {string.Join(", ", Views)}";
  }

  public class ProcedureCodesConfig
  {
    /// <summary>
    /// One instance shared by every reader: the code is taken from RequestedProcedureID, all four
    /// procedure tags are listed, there are no codes, and automatic adding is off.
    /// </summary>
    public static readonly ProcedureCodesConfig Default = new ProcedureCodesConfig(DicomTag.RequestedProcedureID,
      new[] { DicomTag.ScheduledProcedureStepDescription, DicomTag.ScheduledProcedureStepID, DicomTag.RequestedProcedureID, DicomTag.RequestedProcedureDescription },
      Enumerable.Empty<ProcedureCode>(), false);

    public ProcedureCodesConfig()
    {
      // Matches Default's code tag, while the tag and code lists start empty.
      CodeTag = DicomTag.RequestedProcedureID;
      Tags = new List<DicomTag>();
      Codes = new List<ProcedureCode>();
    }

    public ProcedureCodesConfig(DicomTag tag, IEnumerable<DicomTag> tags, IEnumerable<ProcedureCode> codes, bool isAutoAddingCodes)
    {
      CodeTag = tag;
      // tags and codes must not be null; ToList copies them.
      Tags = tags.ToList();
      Codes = codes.ToList();
      IsAutoAddingCodes = isAutoAddingCodes;
    }

    [JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
    public IEnumerable<DicomTag> Tags { get; set; }

    public DicomTag CodeTag { get; set; }

    [JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
    public IEnumerable<ProcedureCode> Codes { get; set; }

    public bool IsAutoAddingCodes { get; set; }
  }
}
