/*
 * Converts objects to and from JSON or XML text and files, choosing the format by file extension
 * and falling back to XML when JSON reading fails. JSON uses the same resolver in both directions,
 * with embedded type names and reference preservation, so Clone's round trip keeps derived types
 * and shared references. After either kind of read, a result that implements
 * IDeserializationCallback gets its OnDeserialization call. Rect values go through a separate
 * string converter.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Lanviza.Common.JsonSerializer;

namespace Lanviza.Common.Utils
{
    public static class Serializer
    {
        private static readonly RectConverter _rectConverter = new RectConverter();

        public static T FromJsonString<T>(string text)
        {
            try
            {
                // TypeNameHandling.Auto reads the type names that ToJsonString writes for values
                // whose runtime type differs from the declared one.
                var res = JsonConvert.DeserializeObject<T>(text, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    ContractResolver = LanvizaJsonResolver.Instance,
                    NullValueHandling = NullValueHandling.Ignore,
                    PreserveReferencesHandling = PreserveReferencesHandling.All,
                    Converters =
                    {
                        new ArrayReferencePreservingConverter(),
                    }
                });
                if (res is IDeserializationCallback callback)
                {
                    callback.OnDeserialization(null);
                }

                return res;
            }
            catch (Exception)
            {
                // Any failure, including text that is not JSON at all, retries the same text as
                // XML, so an XML payload passed here still loads. If XML also fails, the XML error
                // is what escapes.
                return FromXmlString<T>(text);
            }
        }

        public static T FromXmlString<T>(string xml)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                stream.Seek(0, SeekOrigin.Begin);
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                var res = (T)serializer.Deserialize(stream);
                if (res is IDeserializationCallback callback)
                {
                    callback.OnDeserialization(null);
                }

                return res;
            }
        }

        public static T FromFile<T>(string fileName)
        {
            try
            {
                // The extension test here is case-sensitive, so a .JSON file is read as XML.
                return Path.GetExtension(fileName) == ".json" ? FromJsonString<T>(File.ReadAllText(fileName)) : FromXmlString<T>(File.ReadAllText(fileName));
            }
            catch (Exception)
            {
                // On any failure, the file name with .json replaced by .xml is read as XML; for a
                // name without .json, this rereads the same file.
                return FromXmlString<T>(File.ReadAllText(fileName.Replace(".json", ".xml")));
            }
        }

        public static async Task<T> FromFileAsync<T>(string filePath)
        {
            // Determine if file is JSON or XML based on extension
            bool isJson = Path.GetExtension(filePath).ToLower() == ".json";

            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, useAsync: true))
                using (var reader = new StreamReader(fileStream))
                {
                    string content = await reader.ReadToEndAsync();
                    return isJson
                        ? FromJsonString<T>(content)
                        : FromXmlString<T>(content);
                }
            }
            catch
            {
                // Only a JSON path retries, as the .xml file. That call is not JSON, so a second
                // failure rethrows instead of recursing again.
                if (isJson)
                    return await FromFileAsync<T>(Path.ChangeExtension(filePath, ".xml"));
                throw;
            }
        }

        public static string ToJsonString(this object o)
        {
            var json = JsonConvert.SerializeObject(o, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ContractResolver = LanvizaJsonResolver.Instance,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.Indented,
                PreserveReferencesHandling = PreserveReferencesHandling.All
            });
            return json;
        }

        public static string ToXmlString(object o)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(o.GetType());
                serializer.Serialize(stream, o);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static void ToFile(string fileName, object o)
        {
            // Locking on the interned path makes concurrent writes to the same path within this
            // process run one at a time, while different paths do not block each other.
            lock (string.Intern(fileName))
            {
                File.WriteAllText(fileName, Path.GetExtension(fileName) == ".json" ? o.ToJsonString() : ToXmlString(o));
                VEnvironment.SetFullControlForAllUsersOnFile(fileName);
            }
        }

        public static T Clone<T>(T o)
        {
            return FromJsonString<T>(o.ToJsonString());
        }


        public static string RectToString(Rect rect)
        {
            return _rectConverter.ConvertToInvariantString(rect);
        }

        public static Rect RectFromString(string value)
        {
            // Text the converter rejects, or a null conversion result, yields a zero-size Rect at
            // the origin rather than an exception.
            return _rectConverter.IsValid(value) ? (Rect)(_rectConverter.ConvertFrom(value) ?? new Rect()) : new Rect();
        }
    }
}
