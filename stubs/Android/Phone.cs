// Stands in for the phone itself: starting the activity, the main loop over the command lines, permissions, dialogs and event lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A dialog on top of the screen: its buttons answer it; back cancels it.</summary>
    class Dialog
    {
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        public Action<string> Answer;
        public Action Cancel;
        public bool HasEntry;
        public string Placeholder;
        public string Text;
    }

    public static class Phone
    {
        static readonly object output = new object();
        // Granted permissions stay granted across starts, as on a phone; a fresh data folder is a fresh phone.
        static readonly string grantsFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "permissions");
        static readonly HashSet<string> granted = new HashSet<string>(File.Exists(grantsFile) ? File.ReadAllLines(grantsFile) : new string[0]);
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static Application App;
        internal static global::Android.App.Activity Activity;

        /// <summary>Prints a phone event such as [toast] or [permission].</summary>
        public static void Event(string kind, string text)
        {
            lock (output)
                Console.WriteLine("[" + kind + "] " + text);
        }

        internal static void Print(string text)
        {
            lock (output)
                Console.WriteLine(text);
        }

        /// <summary>An exception that nothing caught ends the app, as on the phone; the line says why, the trace goes to standard error.</summary>
        internal static void Crash(Exception e)
        {
            while ((e is AggregateException || e is System.Reflection.TargetInvocationException) && e.InnerException != null)
                e = e.InnerException;
            Event("crash", e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
            Console.Out.Flush();
            Environment.Exit(1);
        }

        internal static bool IsGranted(string permission)
        {
            lock (granted)
                return granted.Contains(permission);
        }

        internal static void AskPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var names = permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1).ToLowerInvariant().Replace('_', ' '));
            // The dialog wording is built from the last segment of each permission constant, so
            // android.permission.CAMERA shows as camera; a real phone shows its own system text.
            var dialog = new Dialog { Title = "Permission", Message = "Allow the app to use: " + string.Join(", ", names) + "?" };
            dialog.Buttons.Add("Deny");
            dialog.Buttons.Add("Allow");
            dialog.Answer = answer =>
            {
                bool allow = answer == "Allow";
                var results = new List<global::Android.Content.PM.Permission>();
                foreach (string permission in permissions)
                {
                    lock (granted)
                    {
                        if (allow && granted.Add(permission))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(grantsFile));
                            File.WriteAllLines(grantsFile, granted);
                        }
                    }
                    Event("permission", permission + (allow ? " granted" : " denied"));
                    results.Add(allow ? global::Android.Content.PM.Permission.Granted : global::Android.Content.PM.Permission.Denied);
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, results.ToArray());
            };
            // Dismissing the dialog here answers Deny, so the activity gets a Denied result for
            // every permission asked.
            dialog.Cancel = () => dialog.Answer("Deny");
            ShowDialog(dialog);
        }

        internal static void ShowDialog(Dialog dialog)
        {
            MainThread.Post(() => Dialogs.Add(dialog));
        }

        internal static void InitForms()
        {
            if (Device.info != null)
                return;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            // Alerts, action sheets and prompts become Dialog entries that the command lines
            // answer, instead of native Android dialogs. Each one completes its arguments' task
            // when a button is chosen or it is cancelled.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message };
                if (args.Accept != null)
                    dialog.Buttons.Add(args.Accept);
                dialog.Buttons.Add(args.Cancel);
                dialog.Answer = answer => args.SetResult(answer == args.Accept && args.Accept != null);
                dialog.Cancel = () => args.SetResult(false);
                ShowDialog(dialog);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title };
                dialog.Buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                if (args.Destruction != null)
                    dialog.Buttons.Add(args.Destruction);
                if (args.Cancel != null)
                    dialog.Buttons.Add(args.Cancel);
                dialog.Answer = answer => args.SetResult(answer);
                dialog.Cancel = () => args.SetResult(args.Cancel);
                ShowDialog(dialog);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(Phone), Page.PromptSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message, HasEntry = true, Placeholder = args.Placeholder, Text = args.InitialValue ?? "" };
                dialog.Buttons.Add(args.Cancel);
                dialog.Buttons.Add(args.Accept);
                dialog.Answer = answer => args.SetResult(answer == args.Accept ? dialog.Text : null);
                dialog.Cancel = () => args.SetResult(null);
                ShowDialog(dialog);
            });
        }

        internal static void LoadApplication(Application application)
        {
            App = application;
            Application.SetCurrentApplication(application);
        }

        /// <summary>Starts the activity and runs the main thread over the command lines of standard input.</summary>
        public static void Run(global::Android.App.Activity activity)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crash(e.ExceptionObject as Exception ?? new Exception("unknown"));
            MainThread.Start();
            Activity = activity;
            global::Android.App.Application.Context = activity;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    MainThread.AddCommand(line);
                MainThread.AddCommand(null);
            }) { IsBackground = true, Name = "input" };
            reader.Start();

            MainThread.Post(() =>
            {
                activity.PerformCreate(new global::Android.OS.Bundle());
                App?.SendStart();
            });
            MainThread.Watch();
            MainThread.RunUntilIdle();
            Screen.Print();
            while (true)
            {
                string line = MainThread.NextCommand();
                if (line == null)
                    Quit();
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Print("> " + line);
                MainThread.Run(() => Screen.Execute(line));
                MainThread.RunUntilIdle();
                Screen.Print();
            }
        }

        /// <summary>Closes the app: it goes to sleep (saving Application.Properties) and the process ends.</summary>
        public static void Quit()
        {
            App?.SendSleep();
            Print("[app] closed");
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }
}
