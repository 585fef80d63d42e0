using System;
using System.IO;
using Xamarin.Forms;


namespace BribeRa.Services
{
  public static class utils
  {
    // Copy a stream into a file and store a datetime
    public static bool CopyStreamToFile(MemoryStream theStream, string fileName, DateTime fileDate, out string errorlog)
    {
      bool retVal = false;
      errorlog = "Noch nicht fertig";

      if (theStream == null)
      {
        errorlog = String.Format("Fehler: Leerer Stream, Datei: {0}", fileName);
        return false;
      }
      try
      {

        FileInfo fi = new FileInfo(fileName);

        // Deletes any existing file and creates the directory so File.Create does not fail on a
        // missing folder.
        if (fi.Exists) fi.Delete();
        if (!fi.Directory.Exists) fi.Directory.Create();
        

        // The using block closes the file also when writing throws, e.g. on a full disk.
        using (Stream outStream = System.IO.File.Create(fileName))
        {
          theStream.WriteTo(outStream);
          outStream.Flush();
          outStream.Close();
        }
        theStream.Close();
        // Set after the stream is closed, since closing the stream writes the file and would
        // overwrite the time.
        File.SetLastWriteTime(fileName, fileDate);
        retVal = true;
        errorlog = "";
      }
      catch (Exception ex)
      {
        errorlog = "Fehler: " + fileName + System.Environment.NewLine + ex.Message;
        retVal = false;
      }
      return retVal;
    }
  }
}
