/*
 * Tool ordering settings: each ToolConfig records a tool's position and use count, and ToolsConfig
 * adds the automatic reordering switches.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  [JsonObject(IsReference = false)]
  public class ToolConfig
  {
    public string Tool { get; set; }

    public int Order { get; set; }

    public int UseCount { get; set; }
  }

  [JsonObject(IsReference = false)]
  public class ToolsConfig
  {
    /// <summary>
    /// Seven days by default.
    /// </summary>
    public TimeSpan AutomaticReorderingDelay { get; set; } = TimeSpan.FromDays(7);

    public bool UseAutomaticReordering { get; set; }

    /// <summary>
    /// Starts at DateTime.MinValue until it is assigned.
    /// </summary>
    public DateTime TimeOfLastAutomaticReordering { get; set; }

    /// <summary>
    /// IsReference false stops Newtonsoft from writing $id and $ref, so each tool is written in
    /// full.
    /// </summary>
    [JsonProperty(IsReference = false)]
    public IList<ToolConfig> Tools { get; set; } = new List<ToolConfig>();
  }
}
