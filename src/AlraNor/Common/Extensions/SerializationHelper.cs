using System;
using System.IO;
using Newtonsoft.Json;
using ProtoBuf;

namespace AlraNor.Common.Extensions
{
    /// <summary>
    /// Reads protobuf messages and writes objects as JSON text.
    /// </summary>
    internal static class SerializationHelper
    {
        /// <summary>
        /// Reads a protobuf message; false when the bytes are not one.
        /// </summary>
        public static bool TryDeserialize<T>(this byte[] data, out T result)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    result = Serializer.Deserialize<T>(stream);
                }

                return result != null;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// The object as JSON text.
        /// </summary>
        public static string SerializeObject<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
