// Stands in for the phone's launcher: Main of the app, linked into the app project, not part of the stub library.
using System;
using System.Linq;
using System.Reflection;
using Android.App;

namespace Android.Launcher
{
    static class Launcher
    {
        /// <summary>Arguments key=value become the intent's extras; the MainLauncher activity starts and the main thread runs.</summary>
        static void Main(string[] args)
        {
            Type type = Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(t =>
                typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
            {
                Console.Error.WriteLine("no activity with MainLauncher = true");
                Environment.Exit(1);
            }
            var activity = (Activity)Activator.CreateInstance(type);
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq > 0)
                    activity.Intent.PutExtra(arg.Substring(0, eq), arg.Substring(eq + 1));
            }
            Xamarin.Forms.Platform.Android.Phone.Run(activity);
        }
    }
}
