/*
 * Converts data-contract objects to and from JSON strings with DataContractJsonSerializer.
 */
using System;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;

using Xamarin.Forms;

namespace RensaNia.Services
{
    public class JsonService
    {


        /// <summary>
        /// The passed object only supplies the target type and is replaced by a new instance, not
        /// filled in; a null object throws before the try. On bad JSON it returns null and puts the
        /// exception message in error.
        /// </summary>
        public object GetObject(object data, string jsonString, out string error)
        {
            var serializer = new DataContractJsonSerializer(data.GetType());
            error = "";
            try
            {
                using (Stream stream = GenerateStreamFromString(jsonString))
                {
                    data = serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
            return data;
        }

        public string GetString(object data)
        {
            var serializer = new DataContractJsonSerializer(data.GetType());
            var jsonStr = "";

            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, data);
                jsonStr = Encoding.UTF8.GetString(ms.ToArray());

            }
            return jsonStr;
        }

        private Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            // Rewinds so the serializer reads from the start. The writer is left undisposed
            // because disposing it would close the stream.
            stream.Position = 0;
            return stream;
        }
    }
}
