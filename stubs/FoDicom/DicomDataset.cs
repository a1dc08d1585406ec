// Stand-in for fo-dicom's DicomDataset: the getters and setters in-build code calls, with
// fo-dicom's value conversions (strings, IS/DS numbers, DA/TM dates, binary numbers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dicom
{
    public class DicomDataset
    {
        // Each value is either a DicomElement or a DicomSequence.
        private readonly Dictionary<DicomTag, object> _items = new Dictionary<DicomTag, object>();

        internal DicomDataset()
        {
        }

        internal void Set(DicomTag tag, object item) => _items[tag] = item;

        public bool Contains(DicomTag tag) => _items.ContainsKey(tag);

        public void Remove(DicomTag tag) => _items.Remove(tag);

        /// <summary>
        /// Adds a new element; throws when the tag is already present.
        /// </summary>
        public void Add<T>(DicomTag tag, params T[] values)
        {
            if (Contains(tag))
                throw new ArgumentException($"The data set already holds {tag}.", nameof(tag));
            _items.Add(tag, new DicomElement(DicomTag.ImplicitVR(tag), values.Cast<object>().ToArray()));
        }

        public bool TryGetSequence(DicomTag tag, out DicomSequence sequence)
        {
            sequence = _items.TryGetValue(tag, out var item) ? item as DicomSequence : null;
            return sequence != null;
        }

        /// <summary>
        /// All values converted to T; false when the tag is absent, is a sequence or a value does
        /// not convert.
        /// </summary>
        public bool TryGetValues<T>(DicomTag tag, out T[] values)
        {
            values = null;
            if (!(_items.TryGetValue(tag, out var item) && item is DicomElement element))
                return false;
            try
            {
                values = element.Values.Select(v => (T)element.Convert(v, typeof(T))).ToArray();
                return true;
            }
            catch (Exception error) when (IsConversionError(error))
            {
                return false;
            }
        }

        /// <summary>
        /// Value number index converted to T, or the default when the tag is absent, the value is
        /// missing or empty, or it does not convert.
        /// </summary>
        public T GetValueOrDefault<T>(DicomTag tag, int index, T defaultValue)
        {
            if (!(_items.TryGetValue(tag, out var item) && item is DicomElement element)
                || index < 0 || index >= element.Values.Length)
                return defaultValue;
            try
            {
                return (T)element.Convert(element.Values[index], typeof(T));
            }
            catch (Exception error) when (IsConversionError(error))
            {
                return defaultValue;
            }
        }

        public T GetSingleValueOrDefault<T>(DicomTag tag, T defaultValue) => GetValueOrDefault(tag, 0, defaultValue);

        /// <summary>
        /// The date of one tag plus the time of day of another. Never throws: a missing date gives
        /// DateTime.MinValue's date and a missing time gives midnight.
        /// </summary>
        public DateTime GetDateTime(DicomTag dateTag, DicomTag timeTag)
        {
            var date = GetSingleValueOrDefault<DateTime?>(dateTag, null)?.Date ?? DateTime.MinValue.Date;
            var time = GetSingleValueOrDefault<DateTime?>(timeTag, null)?.TimeOfDay ?? TimeSpan.Zero;
            return date + time;
        }

        private static bool IsConversionError(Exception error) =>
            error is FormatException || error is InvalidCastException || error is OverflowException || error is ArgumentException;
    }

    /// <summary>
    /// One element's VR and decoded values: strings for text VRs, numbers for binary VRs, and one
    /// byte[] for OB/OW/UN data.
    /// </summary>
    internal sealed class DicomElement
    {
        public DicomElement(string vr, object[] values)
        {
            VR = vr;
            Values = values;
        }

        public string VR { get; }

        public object[] Values { get; }

        public object Convert(object value, Type type)
        {
            if (value is string empty && empty.Length == 0)
                throw new FormatException("The value is empty.");
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (value is string text)
            {
                if (type == typeof(DateTime))
                    return ParseDateTime(text);
                value = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private DateTime ParseDateTime(string text)
        {
            switch (VR)
            {
                case "DA":
                    // yyyyMMdd, or the older yyyy.MM.dd.
                    return DateTime.ParseExact(text.Replace(".", string.Empty), "yyyyMMdd", CultureInfo.InvariantCulture);
                case "TM":
                    // HH[mm[ss[.ffffff]]], or the older HH:mm:ss; the date part is DateTime.MinValue's.
                    var parts = text.Replace(":", string.Empty).Split('.');
                    var hms = parts[0];
                    if (hms.Length < 2 || hms.Length % 2 != 0 || hms.Length > 6 || !hms.All(char.IsDigit))
                        throw new FormatException($"\"{text}\" is not a DICOM time.");
                    int Part(int i) => hms.Length > i * 2 ? int.Parse(hms.Substring(i * 2, 2), CultureInfo.InvariantCulture) : 0;
                    if (Part(0) > 23 || Part(1) > 59 || Part(2) > 60)
                        throw new FormatException($"\"{text}\" is not a DICOM time.");
                    var fraction = parts.Length > 1 && parts[1].Length > 0
                        ? double.Parse("0." + parts[1], CultureInfo.InvariantCulture) : 0;
                    return DateTime.MinValue + new TimeSpan(0, Part(0), Part(1), Part(2)) + TimeSpan.FromTicks((long)(fraction * TimeSpan.TicksPerSecond));
                default:
                    throw new InvalidCastException($"A {VR} value does not convert to DateTime.");
            }
        }
    }
}
