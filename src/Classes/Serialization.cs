/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using an in-memory
 * stream as the buffer in both directions.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Updater.Classes
{
    public static class Serialization
    {
        public static string SerializeJson(object obj, System.Type[] knownTypes)
        {

            using (var ms = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(obj.GetType(), knownTypes);
                serializer.WriteObject(ms, obj);
                // Rewinds after writing so the reader starts at the first byte; without this,
                // ReadToEnd would read nothing.
                ms.Position = 0;
                using (var sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public static object DeserializeJson(string json, Type type, Type[] knownTypes = null)
        {
            // The text is turned into UTF-8 bytes for the serializer to read.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var ser = new DataContractJsonSerializer(type, knownTypes);
                return ser.ReadObject(ms);
            }
        }

    }

}
