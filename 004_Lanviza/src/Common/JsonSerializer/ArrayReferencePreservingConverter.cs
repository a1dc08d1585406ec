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
    }
}
