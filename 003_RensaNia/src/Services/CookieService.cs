/*
 * Saves and restores the app's HTTP cookies as binary-formatted files, so a session survives
 * between requests and launches. Writers delete the old file, then serialize the given jar in
 * full. Readers deserialize through CookieBinder, which admits only cookie-related types, and fall
 * back to an empty jar on any failure, including a missing file. Errors are logged to the console
 * and never thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using System.Reflection;

namespace RensaNia.Services
{
  public static class CookieService
  {
    /// <summary>
    /// Lets the formatter make only the types that a saved cookie jar holds; any other type in the
    /// file fails the read, which then gives no cookies.
    /// </summary>
    class CookieBinder : SerializationBinder
    {
      /// <summary>
      /// Full type names that a serialized cookie jar may contain, including nested helper types.
      /// BindToType ignores the assembly name it is given and matches only on these names.
      /// </summary>
      static readonly string[] cookieTypes = { "System.Net.CookieContainer", "System.Net.PathList", "System.Net.PathList+PathListComparer", "System.Net.CookieCollection", "System.Net.Cookie", "System.Net.CookieVariant", "System.Uri",
        "System.Collections.Hashtable", "System.Collections.SortedList", "System.Collections.SortedList+SyncSortedList", "System.Collections.SortedList+ValueList", "System.Collections.Comparer", "System.Collections.ArrayList", "System.Globalization.CompareInfo" };
      static readonly Assembly[] assemblies = { typeof(CookieContainer).Assembly, typeof(Hashtable).Assembly, typeof(SortedList).Assembly, typeof(Uri).Assembly };

      public override Type BindToType(string assemblyName, string typeName)
      {
        Type type = null;
        // Each listed assembly is tried in turn, and the first one that defines the name wins. A
        // name outside the list, or one that no assembly defines, leaves type null.
        if (Array.IndexOf(cookieTypes, typeName) >= 0)
          foreach (Assembly assembly in assemblies) type = type ?? assembly.GetType(typeName);
        if (type == null) throw new SerializationException("Not a cookie type: " + typeName);
        return type;
      }
    }

    /// <summary>
    /// Delete failures are ignored so the create below still runs. A failing write is logged by
    /// exception type only and may leave an empty or partial file, which the reader then turns into
    /// an empty jar.
    /// </summary>
    public static void WriteCookiesToDisk(string file, CookieContainer cookieJar)
    {
      // Speicher-Datei löschen
      try
      {
        FileInfo fiDelete = new FileInfo(file);
        if (fiDelete.Exists) fiDelete.Delete();
      }
      catch (Exception e) { }
      // Speicher-Datei erzeugen und schreiben
      try
      {
        using (Stream stream = File.Create(file))
        {
          Console.Out.Write("Writing cookies to disk... ");
          BinaryFormatter formatter = new BinaryFormatter();
          formatter.Serialize(stream, cookieJar);
          Console.Out.WriteLine("Done.");
        }
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem writing cookies to disk: " + e.GetType().ToString());
      }
    }
    /// <summary>
    /// Same as WriteCookiesToDisk but for a CookieCollection. Its files must be read back with
    /// ReadCookieListFromDisk, because the other reader's cast would fail.
    /// </summary>
    public static void WriteCookieListToDisk(string file, CookieCollection cookieJar)
    {
      // Speicher-Datei löschen
      try
      {
        FileInfo fiDelete = new FileInfo(file);
        if (fiDelete.Exists) fiDelete.Delete();
      }
      catch (Exception e) { }
      // Speicher-Datei erzeugen und schreiben
      try
      {
        using (Stream stream = File.Create(file))
        {
          Console.Out.Write("Writing cookies to disk... ");
          BinaryFormatter formatter = new BinaryFormatter();
          formatter.Serialize(stream, cookieJar);
          Console.Out.WriteLine("Done.");
        }
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem writing cookies to disk: " + e.GetType().ToString());
      }
    }
    /// <summary>
    /// A missing file, a type the binder refuses, or a payload that is not a CookieContainer all
    /// end in the catch and return a new empty container. So the first run simply starts without
    /// cookies.
    /// </summary>
    public static CookieContainer ReadCookiesFromDisk(string file)
    {
      try
      {
        using (Stream stream = File.Open(file, FileMode.Open))
        {
          Console.Out.Write("Reading cookies from disk... ");
          BinaryFormatter formatter = new BinaryFormatter { Binder = new CookieBinder() };
          Console.Out.WriteLine("Done.");
          return (CookieContainer)formatter.Deserialize(stream);
        } 
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem reading cookies from disk: " + e.GetType().ToString());
        return new CookieContainer();
      }
    }
    public static CookieCollection ReadCookieListFromDisk(string file)
    {
      try
      {
        using (Stream stream = File.Open(file, FileMode.Open))
        {
          Console.Out.Write("Reading cookies from disk... ");
          BinaryFormatter formatter = new BinaryFormatter { Binder = new CookieBinder() };
          Console.Out.WriteLine("Done.");
          return (CookieCollection)formatter.Deserialize(stream);
        }
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem reading cookies from disk: " + e.GetType().ToString());
        return new CookieCollection();
      }
    }
  }
}
