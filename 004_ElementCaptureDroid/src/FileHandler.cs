/*
 * Android file service registered for three IFileHandler interfaces. It gives shared code paths in
 * app-local storage and in the app's external Downloads folder, and it writes text files that can
 * be passed on as file URIs. The path methods catch every exception and return an empty or partial
 * path instead of throwing. The current activity from CrossCurrentActivity supplies the context
 * for external storage.
 */
using System;
using System.IO;
using Java.IO;
using Android.Content;
using Android.OS;
using Android.Net;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using ElementCapture.Tools;

[assembly: Xamarin.Forms.Dependency(typeof(ElementCapture.Droid.FileHandler))]

namespace ElementCapture.Droid {
    public class FileHandler : IFileHandler, RensaNia.Services.IFileHandler, BribeRa.Services.IFileHandler {
        /// <summary>
        /// Resolved on every access, so it reflects whichever activity is current at the time of
        /// the call.
        /// </summary>
        private Context CurrentContext {
            get {
                return CrossCurrentActivity.Current.Activity;
            }
        }

        /// <summary>
        /// Returns the filename's path in the app's local data folder, creating the folder if needed;
        /// if the folder lookup throws, an empty string, and if creating the folder throws, the folder alone.
        /// </summary>
        public string GetLocalFilePath(string filename) {
            string path = "";
            try {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                DirectoryInfo dir = new DirectoryInfo(path);
                if(!dir.Exists) {
                    Directory.CreateDirectory(path);
                }
                path = Path.Combine(path, filename);
            } catch(System.Exception) {

            }
            return path;
        }

        /// <summary>
        /// Returns the app-specific external Downloads directory path and creates the directory if
        /// it is missing. If anything throws, it logs the message and returns an empty string.
        /// </summary>
        public string MakeDocumentsPath(string name) {
            string path = "";
            try {
                path = CurrentContext.GetActivity().GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                DirectoryInfo dir = new DirectoryInfo(path);
                if(!dir.Exists) {
                    Directory.CreateDirectory(path);
                }
            } catch(System.Exception ex) {
                path = "";
                System.Console.WriteLine(ex.Message);
            }
            return path;
        }

        public Android.Net.Uri SaveFileAndGetUri(string filePath, string content) {
            Android.Net.Uri uri = null;
            try {
                // The existing file is removed first, so the new file holds only content.
                if(System.IO.File.Exists(filePath)) {
                    System.IO.File.Delete(filePath);
                }

                using(StreamWriter sw = System.IO.File.CreateText(filePath)) {
                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                }

                var f = new Java.IO.File(filePath);
                // With readable true and ownerOnly false, read access goes to all users, so
                // another app that opens the URI can read the file.
                f.SetReadable(true, false);

                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                uri = Android.Net.Uri.FromFile(f);
            } catch(System.Exception) {
                return null;
            }
            return uri;
        }

    }
}
