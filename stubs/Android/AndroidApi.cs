// Stands in for the Android API (Mono.Android, AndroidX, Plugin.CurrentActivity) that 004 and 001 call: only the members they use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    /// <summary>An app context; the phone keeps one activity at a time.</summary>
    public class Context
    {
    }

    /// <summary>The starting intent: the launcher's key=value arguments are its extras.</summary>
    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public void PutExtra(string name, string value)
        {
            extras[name] = value;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            // Extras are kept as text and parsed on read, so "5" gives 5. Android's getIntExtra
            // returns the default for an extra stored as a string.
            return extras.TryGetValue(name, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            if (!extras.TryGetValue(name, out var v))
                return defaultValue;
            if (v == "1")
                return true;
            if (v == "0")
                return false;
            return bool.TryParse(v, out var b) ? b : defaultValue;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Content.Res
{
    public class ColorStateList
    {
        /// <summary>
        /// Ignores the color and returns an empty list, unlike Android, where the list holds that
        /// color.
        /// </summary>
        public static ColorStateList ValueOf(Android.Graphics.Color color)
        {
            return new ColorStateList();
        }
    }

    public class Resources
    {
        /// <summary>Ids of the framework's own views; 0 for a name the phone does not know.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return name == "android:id/search_mag_icon" ? Android.Widget.SearchView.MagIconId : 0;
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>
    /// Context here is the last activity that ran OnCreate; in Xamarin.Android, Application.Context
    /// is the application's context, not an activity.
    /// </summary>
    public static class Application
    {
        /// <summary>The app's context: the running activity.</summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; } = new Intent();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.Context = this;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>The app's folder on external storage, under the app's data folder.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            string root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "external", "files");
            return new Java.IO.File(type == null ? root : Path.Combine(root, type));
        }

        // The phone starts the activity through this.
        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed values: every run reports Android 11 (API 30), unlike Android, where these
            /// come from the device.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
            public static string Release => "11";
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }

    public static class StrictMode
    {
        public sealed class VmPolicy
        {
            public sealed class Builder
            {
                public VmPolicy Build()
                {
                    return new VmPolicy();
                }
            }
        }

        public static void SetVmPolicy(VmPolicy policy)
        {
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The app's resource ids are final here; nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.AbsolutePath);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;

        public static Color Rgb(int r, int g, int b)
        {
            return Argb(255, r, g, b);
        }

        public static Color Argb(int a, int r, int g, int b)
        {
            return new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
        }
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcAtop,
            SrcIn,
        }
    }

    public class Canvas
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        /// <summary>
        /// Does nothing, as do the other color and tint setters here; Android applies the filter to
        /// the drawable.
        /// </summary>
        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode)
        {
        }
    }
}

namespace Android.Views
{
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Graphics.Drawables;

    /// <summary>A native view; only what the renderers touch.</summary>
    public class View
    {
        public View()
        {
        }

        public View(Android.Content.Context context)
        {
        }

        public Resources Resources { get; } = new Resources();

        public ColorStateList BackgroundTintList { get; set; }

        public Drawable Background { get; set; } = new Drawable();

        public void SetBackgroundColor(Color color)
        {
        }

        /// <summary>
        /// Null here except in SearchView's override, unlike Android, which searches the view's
        /// children for the id.
        /// </summary>
        public virtual View FindViewById(int id)
        {
            return null;
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }
    }
}

namespace Android.Widget
{
    using Android.Graphics;

    public class ImageView : Android.Views.View
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    public class SearchView : Android.Views.View
    {
        internal const int MagIconId = 16909341;
        readonly ImageView magIcon = new ImageView();

        public override Android.Views.View FindViewById(int id)
        {
            return id == MagIconId ? magIcon : null;
        }
    }

    public class Button : Android.Views.View
    {
        public void SetTextColor(Color color)
        {
        }
    }

    public class EditText : Android.Views.View
    {
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A toast prints as a phone event line.</summary>
    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        /// <summary>
        /// Prints an event instead of drawing a toast; the context and duration are ignored.
        /// </summary>
        public void Show()
        {
            Xamarin.Forms.Platform.Android.Phone.Event("toast", text);
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        /// <summary>
        /// Changes no permission and only reports whether the path exists, unlike Java, which sets
        /// the read permission and reports whether that succeeded.
        /// </summary>
        public bool SetReadable(bool readable, bool ownerOnly)
        {
            return System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
        }
    }
}

namespace Java.Lang
{
    /// <summary>The phone's Java system properties, from the setting DEVICE_PROPERTIES ("name=value;name=value").</summary>
    public static class JavaSystem
    {
        /// <summary>
        /// Reads an environment variable instead of JVM system properties; if the variable is
        /// missing, every name gives null.
        /// </summary>
        public static string GetProperty(string name)
        {
            string all = System.Environment.GetEnvironmentVariable("DEVICE_PROPERTIES") ?? "";
            foreach (string pair in all.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Trim() == name)
                    return pair.Substring(eq + 1).Trim();
            }
            return null;
        }
    }
}

namespace AndroidX.Core.Content
{
    using Android.Content;

    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            return Xamarin.Forms.Platform.Android.Phone.IsGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public static class ActivityCompat
    {
        /// <summary>Shows the permission dialog; the answer comes back in the activity's OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Xamarin.Forms.Platform.Android.Phone.AskPermissions(activity, permissions, requestCode);
        }
    }
}

namespace Plugin.CurrentActivity
{
    using Android.App;
    using Android.OS;

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImpl();

        class CurrentActivityImpl : ICurrentActivity
        {
            public Activity Activity { get; set; }

            public void Init(Activity activity, Bundle bundle)
            {
                Activity = activity;
            }
        }
    }
}
