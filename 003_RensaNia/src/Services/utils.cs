/*
 * String and file helpers for web responses: trimming a base URL, splitting key=value lists and
 * header values, and saving a downloaded stream to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace RensaNia.Services
{
    public static class utils
    {
        public static string RemoveBaseUrl(string data, string baseUrl)
        {
            string retValue = data;
            int pos = data.IndexOf(baseUrl);
            if (pos > -1)
            {
                retValue = data.Substring(pos + baseUrl.Length);
            }
            return retValue;
        }

        /// <summary>
        /// Splits on &amp; and then on =, without URL decoding, and returns null for empty input.
        /// Parts with no = are skipped, a value containing = keeps only its first piece, and a
        /// repeated key makes Add throw. Example: "a=1&amp;b&amp;c=x=y" gives a=1 and c=x.
        /// </summary>
        public static Dictionary<string, string> ParseQueryParameter(string queryParameterString)
        {
            if (String.IsNullOrEmpty(queryParameterString)) return null;
            var retValue = new Dictionary<string, string>();
            var queryParameters = queryParameterString.Split('&');
            foreach (var parameter in queryParameters)
            {
                var paramKeyValue = parameter.Split('=');
                if (paramKeyValue.Length > 1) retValue.Add(paramKeyValue[0], paramKeyValue[1]);
            }
            return retValue;
        }

        /// <summary>
        /// Returns the value of the last filename= part with one pair of surrounding quotes
        /// removed. For example, 'attachment; filename="r.pdf"' gives r.pdf, and no such part gives
        /// an empty string.
        /// </summary>
        public static string ParseFileNameFromContentDisposition(string data)
        {
            if (string.IsNullOrEmpty(data)) return ("");
            string retValue = "";
            var contentDispositions = data.Split(';');
            foreach (var cd in contentDispositions)
            {
                if (cd.Trim().StartsWith("filename="))
                {
                    retValue = cd.Trim().Substring("filename=".Length);
                    if (retValue.StartsWith("\""))
                    {
                        retValue = retValue.Substring(1);
                    }
                    if (retValue.EndsWith("\""))
                    {
                        retValue = retValue.Substring(0, retValue.Length - 1);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Replaces the file, creating its directory if needed, and writes the whole buffer
        /// regardless of the stream's position. It then stamps fileDate as the last write time.
        /// Returns true with an empty errorlog, or false with the file name and exception text.
        /// </summary>
        public static bool CopyStreamToFile(MemoryStream theStream, string fileName, DateTime fileDate, out string errorlog)
        {
            bool retValue = false;
            errorlog = "Noch nicht fertig";


            if (theStream == null)
            {
                errorlog = string.Format("Fehler: Leerer Stream, Datei: {0}", fileName);
                return false;
            }
            FileStream output = null;
            try
            {
                var fiDelete = new FileInfo(fileName);
                if (fiDelete.Exists) fiDelete.Delete();
                if (!fiDelete.Directory.Exists) fiDelete.Directory.Create();
                output = File.Create(fileName);
                theStream.WriteTo(output);
                output.Flush();
                output.Close();
                theStream.Close();
                File.SetLastWriteTime(fileName, fileDate);
                retValue = true;
                errorlog = "";
            }
            catch (Exception e)
            {
                output?.Close();
                errorlog = "Fehler: " + fileName + Environment.NewLine + e.Message;
                retValue = false;
            }
            return retValue;
        }

    }
}
