/*
 * Makes a separate copy of an object for callers that must not share it. Clone returns null, value
 * types and strings as given, and calls Clone on types that implement ICloneable. Any other object
 * goes through SerializeObject into a byte array, then back through DeserializeObject. Both
 * helpers pass null straight through, so a null at either step gives null.
 */
using System;
using System.IO;

namespace PriroTia.Chorus.Framework.LocalMode
{
    internal class DeepCopy
    {
        /// <summary>
        /// The private constructor keeps the class from being created; only its static members are
        /// used.
        /// </summary>
        private DeepCopy()
        { }

        /// <summary>
        /// Binary serialization to convert to byte data, then return byte array.
        /// </summary>
        /// <param name="pObj">Object to serialize</param>
        /// <returns>byte arrays</returns>
        private static byte[] SerializeObject(object pObj)
        {
            if (pObj == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(memoryStream, pObj);
                // Serialize leaves the stream positioned at its end, so it is rewound before the
                // bytes are read back.
                memoryStream.Position = 0;
                byte[] read = new byte[memoryStream.Length];
                memoryStream.Read(read, 0, read.Length);
                return read;
            }
        }

        /// <summary>
        /// Convert the byte array to a copy of the object data.
        /// </summary>
        /// <param name="pBytes">byte arrays</param>
        /// <returns>Objects</returns>
        private static object DeserializeObject(byte[] pBytes)
        {
            if (pBytes == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream(pBytes))
            {
                memoryStream.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                return formatter.Deserialize(memoryStream);
            }
        }

        public static object Clone(object data)
        {
            if (data == null) return null;
            Type type = data.GetType();

            // Strings cannot change, so sharing one is harmless; a boxed value type is returned as
            // the same box, not copied.
            if (type.IsValueType || type == typeof(string))
            {
                return data;
            }

            // ICloneable wins over serialization, so how deep the copy goes then depends on that
            // type's own Clone.
            ICloneable cloneable = data as ICloneable;
            if (cloneable == null)
            {
                // BinaryFormatter throws SerializationException here for any object in the graph
                // whose type is not marked serializable.
                return DeserializeObject(SerializeObject(data));
            }
            else
                return cloneable.Clone();

        }
    }

}
