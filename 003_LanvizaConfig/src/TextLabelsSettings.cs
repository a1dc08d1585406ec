/*
 * Wraps a sequence of text labels; a default instance has null Labels.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public struct TextLabelsSettings
  {
    /// <summary>
    /// Stores the caller's sequence itself without copying it.
    /// </summary>
    public TextLabelsSettings(IEnumerable<string> labels) => Labels = labels;

    [JsonProperty]
    public IEnumerable<string> Labels { get; }
  }
}
