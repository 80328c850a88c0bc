/*
 * Converts objects to and from JSON text with DataContractJsonSerializer. Both methods log any
 * exception instead of throwing it, so a failed Serialize yields an empty string and a failed
 * Deserialize yields default(T), which is null for reference types.
 */
using log4net;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;

namespace GalbeNex.Utils
{
    class JsonDataHelper
    {
        private readonly static ILog logger = LogManager.GetLogger(typeof(JsonDataHelper));

        public static string Serialize<T>(T obj)
        {
            try
            {
                // Uses the runtime type of obj rather than T, so a derived instance is written
                // with its own data contract. A null obj throws here, and the catch logs it and
                // returns "".
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                MemoryStream ms = new MemoryStream();
                serializer.WriteObject(ms, obj);
                string retVal = Encoding.UTF8.GetString(ms.ToArray());
                ms.Dispose();
                return retVal;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
            }
            return "";
        }

        public static T Deserialize<T>(string json)
        {
            try
            {
                // T needs a public parameterless constructor. The instance only supplies the type
                // for the serializer and is then replaced by the object that ReadObject returns.
                T obj = Activator.CreateInstance<T>();
                MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json));
                obj = (T)new DataContractJsonSerializer(obj.GetType()).ReadObject(ms);
                ms.Close();
                ms.Dispose();
                return obj;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
            }
            return default(T);
        }
    }
}
