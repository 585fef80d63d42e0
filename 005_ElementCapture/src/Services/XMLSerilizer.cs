/*
 * Converts objects to and from XML strings with XmlSerializer, using the runtime type of the given
 * object. Errors raised while writing or reading are printed to the console and returned as an
 * empty string or null.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ElementCapture.Services
{
    public static class XMLSerilizer
    {
        /// <summary>
        /// Take an object and serializes it to a xml string
        /// </summary>
        /// <param name="Data">Object to Serialize</param>
        /// <returns>xml string of object</returns>
        public static string GetXMLString(object Data)
        {
            if (Data == null)
                return "";

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Output is indented and has no XML declaration, so the string starts at the root
            // element.
            settings.OmitXmlDeclaration = true;

            XmlSerializer serializer = new XmlSerializer(Data.GetType());
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding xsi
            // and xsd namespace attributes to the root.
            namespaces.Add("", "");
            try
            {
                using (StringWriter textWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                    {
                        serializer.Serialize(xmlWriter, Data, namespaces);
                        return textWriter.ToString();
                    }

                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
            return "";
        }

        /// <summary>
        /// Take a xml string and deserializes it to the object
        /// </summary>
        /// <param name="Data">Object to Serialize</param>
        /// <returns>xml string of object</returns>
        public static object GetObject(object Data, string xmlData)
        {
            // Data only supplies the target type. Its value is replaced by the deserialized
            // object, so callers must use and cast the return value.
            XmlSerializer deserializer = new XmlSerializer(Data.GetType());

            if (string.IsNullOrEmpty(xmlData))
                return null;

            try
            {
                using (TextReader textReader = new StringReader(xmlData))
                {
                    Data = deserializer.Deserialize(textReader);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                System.Console.WriteLine(xmlData);
                // Null marks unreadable XML, the same result as empty input.
                Data = null;
            }

            return Data;
        }
    }
}
