/*
 * Contract resolver that drops read-only properties unless they carry [JsonProperty] or their type
 * is a collection: non-generic ICollection, ICollection<T> itself, or anything implementing
 * ICollection<T>. For example, a get-only string property is skipped, while a get-only List<int>
 * property is kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lanviza.Common.JsonSerializer
{
    public class LanvizaJsonResolver : DefaultContractResolver
    {
        /// <summary>
        /// One shared instance; DefaultContractResolver caches the contracts it builds, so reusing
        /// it avoids building them again.
        /// </summary>
        public static LanvizaJsonResolver Instance { get; } = new LanvizaJsonResolver();

        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            var list = base.CreateProperties(type, memberSerialization)
                .Where(p => p.Writable ||
                            p.AttributeProvider.GetAttributes(typeof(JsonPropertyAttribute), true).Any() ||
                            typeof(ICollection).IsAssignableFrom(p.PropertyType) ||
                            (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)) ||
                            p.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)))
                .ToList();

            return list;
        }
    }
}
