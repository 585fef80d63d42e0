// Stand-in for the phone's side of Xamarin.Essentials: the served package's netstandard build
// throws for every member, so these are the members the app calls, done on this machine.
// Mail, share and open print what the phone would show; secure storage is a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    static class Device
    {
        // The app's folder, as FileHandler keeps it: a fresh XDG_DATA_HOME is a fresh phone.
        public static string Folder(string name)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class AppInfo
    {
        public static string Name => Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Device.Folder("cache");
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            // Prints the mail and completes at once, unlike Xamarin.Essentials, which opens the
            // device's mail composer.
            Console.WriteLine($"[mail] {message.Subject}: {message.Body}");
            foreach (EmailAttachment attachment in message.Attachments)
                Console.WriteLine($"[mail] attachment {attachment.FullPath}");
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareMultipleFilesRequest
    {
        public string Title { get; set; }
        public List<ShareFile> Files { get; set; } = new List<ShareFile>();
    }

    public static class Share
    {
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            // Prints each file instead of showing the share sheet that Xamarin.Essentials opens.
            foreach (ShareFile file in request.Files)
                Console.WriteLine($"[share] {request.Title}: {file.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class SecureStorage
    {
        // One file a key; completes synchronously, since callers block on .Result on the UI thread.
        static string PathOf(string key) => Path.Combine(Device.Folder("securestorage"), key);

        public static Task SetAsync(string key, string value)
        {
            // Writes the value as plain text, unlike Xamarin.Essentials, which encrypts it with
            // the Android key store.
            File.WriteAllText(PathOf(key), value);
            return Task.CompletedTask;
        }

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath, string contentType) { FullPath = fullPath; ContentType = contentType; }
        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[open] {request.Title}: {request.File.FullPath} ({request.File.ContentType})");
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Console.WriteLine($"[open] {uri}");
            // Always reports success, unlike Xamarin.Essentials, which returns false when no app
            // can open the URI.
            return Task.FromResult(true);
        }
    }
}
