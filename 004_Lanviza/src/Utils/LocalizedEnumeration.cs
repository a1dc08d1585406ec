/*
 * Builds display texts for enum values: each value's name is looked up in a ResourceManager, and
 * when GetString returns null the name is split into words by ToReadable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Lanviza.Common.Extensions;

namespace Lanviza.Utils
{
    public static class LocalizedEnumeration
    {
        public static IEnumerable<Localized<T>> Get<T>(ResourceManager manager)
        {
            return Enum.GetValues(typeof(T)).Cast<T>()
                .Select(v => Get(v, manager));
        }

        public static Localized<T> Get<T>(T value, ResourceManager manager)
        {
            return new(value, value.ToString().Map(s => manager.GetString(s) ?? s.ToReadable()));
        }

        public static string ToReadable(this string camelCase)
        {
            // Three passes: SaveFile becomes Save file, and OpenHTTPPort becomes Open HTTP port
            // after the second and third passes.
            string s1 = Regex.Replace(camelCase, "([a-z])([A-Z][^A-Z])", m => $"{m.Groups[1].Value} {m.Groups[2].Value.ToLowerInvariant()}");
            string s2 = Regex.Replace(s1, "([a-z])([A-Z][A-Z])", m => $"{m.Groups[1].Value} {m.Groups[2].Value}");
            return Regex.Replace(s2, "([A-Z])([A-Z][a-z])", m => $"{m.Groups[1].Value} {m.Groups[2].Value.ToLowerInvariant()}");
        }
    }
}
