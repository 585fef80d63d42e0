/*
 * Converts between objects and JSON text with DataContractJsonSerializer, which takes its contract
 * from the runtime type of the object passed in. GetObject reads the JSON through an in-memory
 * stream and reports failures through its out error instead of throwing. GetString writes an
 * object and decodes the bytes as UTF-8.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using Xamarin.Forms;

namespace BribeRa.Services
{
  public class JsonService
  {
    public object GetObject(object data, string jsonString, out string error)
    {
      // data only supplies the target type, and the result replaces it. A null data throws here,
      // before the try, instead of setting error.
      DataContractJsonSerializer ds = new DataContractJsonSerializer(data.GetType());
      error = "";
      try
      {
        using (Stream stream = GenerateStreamFromString(jsonString))
        {
          data = ds.ReadObject(stream);
        }
      }
      catch(Exception ex)
      {
        error = ex.Message;
        // On any read failure the caller gets null plus the exception message.
        return null;
      }
      return data;
    }
    public string GetString(object data)
    {      
      DataContractJsonSerializer ds = new DataContractJsonSerializer(data.GetType());
      string jsonData="";

      using (var memStream = new MemoryStream())
      {
        ds.WriteObject(memStream, data);
        jsonData = Encoding.UTF8.GetString(memStream.ToArray());
      }
      return jsonData;
    }


    Stream GenerateStreamFromString(string s)
    {
      MemoryStream stream = new MemoryStream();
      StreamWriter writer = new StreamWriter(stream);
      writer.Write(s);
      writer.Flush();
      // The position is rewound so the serializer reads from the first written byte, not from the
      // end.
      stream.Position = 0;
      return stream;
    }
  }
}
