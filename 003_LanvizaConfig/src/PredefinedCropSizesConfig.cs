/*
 * Defines crop rectangles in centimetres or inches with optional offsets, and a list of preset
 * sizes with a default. Each size is an immutable struct, and the config copies its list at
 * construction. A size counts as empty when its width and height are both zero, whatever its units
 * or offsets.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public enum Units
  {
    /// <summary>
    /// CM is 0, so default(PredefinedCropSize) is measured in centimetres.
    /// </summary>
    CM,
    IN
  }

  public readonly struct PredefinedCropSize
  {
    /// <summary>
    /// Offsets start at zero, and units default to centimetres.
    /// </summary>
    public PredefinedCropSize(double width, double height, Units units = Units.CM)
      : this(width, height, units, 0.0, 0.0)
    {
    }

    [JsonConstructor]
    public PredefinedCropSize(double width, double height, Units units, double horizontalOffset, double verticalOffset)
    {
      Width = width;
      Height = height;
      Units = units;
      HorizontalOffset = horizontalOffset;
      VerticalOffset = verticalOffset;
    }

    [JsonProperty]
    public double Width { get; }

    [JsonProperty]
    public double Height { get; }

    [JsonProperty]
    public Units Units { get; }

    [JsonProperty]
    public double HorizontalOffset { get; }

    [JsonProperty]
    public double VerticalOffset { get; }

    /// <summary>
    /// Allows var (w, h) = size; units and offsets are not returned.
    /// </summary>
    public void Deconstruct(out double width, out double height)
    {
      width = Width;
      height = Height;
    }

    public static PredefinedCropSize Empty(Units units) => new PredefinedCropSize(0.0, 0.0, units);

    /// <summary>
    /// Only width and height are checked, so a 0 by 0 inch size with offsets still counts as empty.
    /// </summary>
    public static bool IsEmpty(PredefinedCropSize size) => size.Width == 0.0 && size.Height == 0.0;
  }

  public class PredefinedCropSizesConfig
  {
    /// <summary>
    /// DefaultSize stays at its default, 0 by 0 centimetres, which IsEmpty reports as empty.
    /// </summary>
    public PredefinedCropSizesConfig(params PredefinedCropSize[] sizes) => Sizes = sizes.ToList();

    [JsonConstructor]
    public PredefinedCropSizesConfig(PredefinedCropSize defaultSize, IEnumerable<PredefinedCropSize> sizes)
    {
      DefaultSize = defaultSize;
      Sizes = sizes.ToList();
    }

    [JsonProperty]
    public IEnumerable<PredefinedCropSize> Sizes { get; }

    [JsonProperty]
    public PredefinedCropSize DefaultSize { get; }
  }
}
