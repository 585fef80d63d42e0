using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>
    /// The built app on the phone stand-in, as a process: its commands go to standard input one at a
    /// time, and each returns the screen the app printed after it.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static string Root
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "IntegralScan.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>The build configuration of this test assembly, which built the app and the server too.</summary>
        public static string Built(string project, string dll) =>
            Path.Combine(Root, project, "bin", new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0", dll);

        /// <summary>A fresh phone: an empty XDG_DATA_HOME.</summary>
        public static string NewData()
        {
            string data = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            return data;
        }

        readonly Process app;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly StringBuilder all = new StringBuilder();

        /// <summary>The screen the app printed when it started.</summary>
        public string Screen { get; }

        /// <summary>Starts the app with the data folder (a restart keeps it), the server (or none) and the Intent extras.</summary>
        public Phone(string data, Server server = null, params string[] extras)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Built("001_IntegralScanDroid/src", "IntegralScan.Droid.dll"));
            foreach (string extra in extras)
                start.ArgumentList.Add(extra);
            start.Environment["XDG_DATA_HOME"] = data;
            start.Environment["DEVICE_HOSTS"] = "platform.example=http://127.0.0.1:" + (server?.Port ?? FreePort());
            app = Process.Start(start);
            app.OutputDataReceived += (s, e) => { if (e.Data == null) lines.CompleteAdding(); else lines.Add(e.Data); };
            app.BeginOutputReadLine();
            Screen = ReadScreen();
        }

        string ReadScreen()
        {
            var screen = new StringBuilder();
            while (lines.TryTake(out string line, 60000))
            {
                all.AppendLine(line);
                screen.AppendLine(line);
                if (line == "==")
                    return screen.ToString();
            }
            Assert.Fail("no screen came:\n" + all);
            return null;
        }

        /// <summary>Types one command and returns what the app printed up to the end of the screen after it.</summary>
        public string Do(string command)
        {
            app.StandardInput.WriteLine(command);
            app.StandardInput.Flush();
            return ReadScreen();
        }

        /// <summary>Quits the app and returns all it printed; it must close cleanly.</summary>
        public string Quit()
        {
            app.StandardInput.WriteLine("quit");
            app.StandardInput.Close();
            foreach (string line in lines.GetConsumingEnumerable())
                all.AppendLine(line);
            Assert.True(app.WaitForExit(60000), "the app did not end");
            Assert.True(app.ExitCode == 0, "exit code " + app.ExitCode + "\n" + all);
            return all.ToString();
        }

        public void Dispose()
        {
            if (!app.HasExited)
                app.Kill(true);
            app.Dispose();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>The platform service stand-in on a free port of this machine, with its console lines.</summary>
    public sealed class Server : IDisposable
    {
        readonly Process server;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public int Port { get; } = Phone.FreePort();

        public Server(params string[] settings)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Phone.Built("stubs/PlatformServer", "PlatformServer.dll")),
            };
            start.ArgumentList.Add(Phone.Built("stubs/PlatformServer", "PlatformServer.dll"));
            start.ArgumentList.Add("--urls=http://127.0.0.1:" + Port);
            foreach (string setting in settings)
                start.ArgumentList.Add(setting);
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            server.BeginOutputReadLine();
            Assert.Contains("listening", NextLine("listening"));
        }

        /// <summary>The next console line that holds the text.</summary>
        public string NextLine(string text)
        {
            while (lines.TryTake(out string line, 60000))
                if (line.Contains(text))
                    return line;
            Assert.Fail("the server printed no line with " + text);
            return null;
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill(true);
            server.Dispose();
        }
    }
}
