/*
 * Identifies a DICOM attribute by its group and element numbers, as an immutable value with value
 * equality, so it can be compared, hashed and written to JSON. The static properties name the four
 * procedure-related tags that ProcedureCodesConfig uses.
 */
using System;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public readonly struct DicomTag : IEquatable<DicomTag>
  {
    public DicomTag(ushort group, ushort element)
    {
      Group = group;
      Element = element;
    }

    [JsonProperty]
    public ushort Group { get; }

    [JsonProperty]
    public ushort Element { get; }

    public override bool Equals(object obj)
    {
      if (obj is DicomTag tag)
        return Equals(tag);

      return false;
    }

    /// <summary>
    /// Two tags are equal exactly when both numbers match; the == and != operators route here.
    /// </summary>
    public bool Equals(DicomTag other) => Group == other.Group && Element == other.Element;

    public override int GetHashCode()
    {
      // Mixes Group and then Element into a fixed seed with a fixed multiplier, so equal tags
      // always hash alike and swapping the two numbers changes the hash.
      var hashCode = 1264392611;
      hashCode = hashCode * -1521134295 + Group.GetHashCode();
      hashCode = hashCode * -1521134295 + Element.GetHashCode();
      return hashCode;
    }

    /// <summary>
    /// Prints each number as four hexadecimal digits: group 0x40 with element 7 prints as (0040,
    /// 0007).
    /// </summary>
    public override string ToString() => $"({Group:X4}, {Element:X4})";

    public static bool operator ==(DicomTag left, DicomTag right) => left.Equals(right);

    public static bool operator !=(DicomTag left, DicomTag right) => !(left == right);

    /// <summary>
    /// Each access builds a new value, so comparisons rely on equality rather than identity.
    /// </summary>
    public static DicomTag ScheduledProcedureStepDescription => new DicomTag(0x40, 0x0007);

    public static DicomTag ScheduledProcedureStepID => new DicomTag(0x40, 0x0009);

    public static DicomTag RequestedProcedureID => new DicomTag(0x40, 0x1001);

    public static DicomTag RequestedProcedureDescription => new DicomTag(0x32, 0x1060);
  }
}
