/*
 * Reads JSON into any array type and understands the $id, $values and $ref shapes that Json.NET
 * produces when it preserves references, resolving ids through the serializer's ReferenceResolver.
 * Writing is left to the serializer because CanWrite is false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanviza.Common.JsonSerializer
{
    public partial class ArrayReferencePreservingConverter : JsonConverter
    {
        private const string REF_PROPERTY = "$ref";

        private const string ID_PROPERTY = "$id";

        private const string VALUES_PROPERTY = "$values";

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsArray;
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads an array written as a plain list, as {"$id":…,"$values":[…]} (registering the id),
        /// or as {"$ref":…} to an array read before.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JToken token = JToken.Load(reader);
            if (token is JObject reference && reference[REF_PROPERTY] != null)
            {
                return serializer.ReferenceResolver.ResolveReference(serializer, (string)reference[REF_PROPERTY]);
            }

            JArray items = token as JArray ?? (JArray)token[VALUES_PROPERTY];
            Type elementType = objectType.GetElementType();
            Array array = Array.CreateInstance(elementType, items.Count);
            // The id is registered before the elements are read, so a $ref among the elements that
            // points back to this array resolves to the same instance. For example,
            // {"$id":"1","$values":[1,2]} read as int[] registers a two-element array under "1",
            // and a later {"$ref":"1"} returns that same array.
            if (token is JObject withId && withId[ID_PROPERTY] != null)
            {
                serializer.ReferenceResolver.AddReference(serializer, (string)withId[ID_PROPERTY], array);
            }

            for (int i = 0; i < items.Count; i++)
            {
                // Passing the serializer means elements get the same converters, resolver and
                // reference handling as the outer read.
                array.SetValue(items[i].ToObject(elementType, serializer), i);
            }

            return array;
        }
    }
}
