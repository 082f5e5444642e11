using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace IXVEVO.SupportFramework.Common.Utilities
{
    public class JsonHelper
    {
        /// <summary>
        /// Converts the JSON read from the stream to the corresponding object
        /// </summary>
        /// <typeparam name="T">Any type of object</typeparam>
        /// <example>
        ///     Person person = JsonHelper.JsonDeserialize&lt;Person&gt;(jsonstream);
        /// </example>
        /// <param name="stream">Stream holding the JSON</param>
        /// <returns>deserialized object</returns>
        public static T JsonDeserialize<T>(Stream stream)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            // Reading starts at the stream's current position, so a rewound or fresh stream is
            // expected.
            T t = (T)serializer.ReadObject(stream);
            return t;
        }

        /// <summary>
        /// Converts the object to JSON String 
        /// </summary>
        /// <typeparam name="T">Any type of object</typeparam>
        /// <example>
        ///     string jsonstring = JsonHelper.JsonSerializer&lt;Person&gt;(person);
        /// </example>
        /// <param name="t">Any type of object</param>
        /// <returns>converted JSON string</returns>
        public static string JsonSerializer<T>(T t)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            MemoryStream stream = new MemoryStream();
            ser.WriteObject(stream, t);
            // WriteObject emits UTF-8 by default, so decoding as UTF-8 yields the same text;
            // ToArray returns every byte written, regardless of the stream's position.
            string jsonString = Encoding.UTF8.GetString(stream.ToArray());
            stream.Close();
            return jsonString;
        }
		
		public static T JsonDeserialize<T>(string jsonString)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            // Encoding as UTF-8 matches what JsonSerializer produces, so its output round-trips
            // through this overload.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            T obj = (T)ser.ReadObject(stream);
            return obj;
        }
    }
}
