/*
 * Converts data contract objects to and from JSON text, returning an empty string or the type's
 * default instead of throwing when conversion fails.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AddinInstallerOverrideClass.Utils
{
    internal class JsonDataHelper
    {
        public static string Serialize<T>(T obj)
        {
            try
            {
                // Uses the runtime type, so a derived object serializes with its own members; a
                // null obj throws here and yields an empty string.
                var serializer = new DataContractJsonSerializer(obj.GetType());
                var ms = new MemoryStream();
                serializer.WriteObject(ms, obj);
                var retVal = Encoding.UTF8.GetString(ms.ToArray());
                ms.Dispose();
                return retVal;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public static T Deserialize<T>(string json)
        {
            try
            {
                // Needs a parameterless constructor; the instance only supplies the type before
                // ReadObject replaces it.
                var obj = Activator.CreateInstance<T>();
                // The bytes are UTF-16; the JSON reader detects that encoding from them.
                var ms = new MemoryStream(Encoding.Unicode.GetBytes(json));
                var serializer = new DataContractJsonSerializer(obj.GetType());
                obj = (T)serializer.ReadObject(ms);
                ms.Close();
                ms.Dispose();
                return obj;

            }
            catch (Exception ex)
            {
                return default(T);
            }
        }
    }
}
