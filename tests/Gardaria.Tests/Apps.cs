/*
 * Starts the built programs as processes of their own. OnDevice runs an app under the
 * AndroidDevice host with a file of commands as its input and returns what it printed.
 * GameServerProcess keeps the game server on a free loopback port until it is disposed. Both find
 * their programs under Root, the nearest ancestor of the test binaries that holds Gardaria.sln, in
 * each project's Debug net10.0 output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Gardaria.Tests
{
    /// <summary>
    /// Runs the built programs as the README starts them. Core keeps its services in statics, so
    /// each app run gets a process of its own, with a fresh data folder.
    /// </summary>
    public static class Apps
    {
        public static readonly string Root = FindRoot();

        public static string Bin(string project, string dll) => Path.Combine(Root, project, "bin", "Debug", "net10.0", dll);

        /// <summary>
        /// Starts the app on the device with the commands in a file as its input, and returns all it
        /// printed.
        /// </summary>
        public static string OnDevice(string appDll, string dataDir, IDictionary<string, string> env, params string[] commands)
        {
            var input = Path.Combine(dataDir, "commands.txt");
            // quit is appended after the caller's commands, so every command file ends with it.
            File.WriteAllLines(input, commands.Append("quit"));
            var start = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add("-c");
            // bash -c binds the next three arguments to $0, $1 and $2: the host, the app, and the
            // command file redirected to standard input. exec replaces bash with dotnet, so a kill
            // reaches dotnet itself.
            start.ArgumentList.Add("exec dotnet \"$0\" \"$1\" < \"$2\"");
            start.ArgumentList.Add(Bin("stubs/AndroidDevice", "AndroidDevice.dll"));
            start.ArgumentList.Add(appDll);
            start.ArgumentList.Add(input);
            start.Environment["ANDROID_DATA_DIR"] = dataDir;
            // These are applied after ANDROID_DATA_DIR, so a caller's entry with that key
            // overrides it; a null env adds nothing.
            foreach (var pair in env ?? new Dictionary<string, string>())
                start.Environment[pair.Key] = pair.Value;
            using (var process = Process.Start(start))
            {
                // Both pipes are read at once in the background so that neither fills up and
                // stalls the child; stdout comes back ahead of stderr, not interleaved with it.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                // After 600000 ms, ten minutes, the whole process tree is killed.
                if (!process.WaitForExit(600000))
                    process.Kill(true);
                return output.Result + error.Result;
            }
        }

        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "gardaria-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Gardaria.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>The game-server stand-in, started on a free port of this machine for the tests that need it.</summary>
    public sealed class GameServerProcess : IDisposable
    {
        private readonly Process _process;

        public GameServerProcess()
        {
            // Port 0 makes the system pick a free port, and the probe is stopped at once so the
            // server can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Apps.Bin("stubs/GameServer", "Gardaria.GameServer.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Url.TrimEnd('/'));
            start.WorkingDirectory = Path.Combine(Apps.Root, "stubs", "GameServer");
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            // Both pipes are drained and their lines discarded, so the server never blocks while
            // writing output.
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Polls up to 600 times, 100 ms apart, which is about a minute; it returns on the
            // first connection, and also returns without an error after the last failure.
            for (var i = 0; i < 600; i++)
            {
                try { using (var client = new TcpClient("127.0.0.1", new Uri(Url).Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public string Url { get; }

        public void Dispose()
        {
            _process.Kill(true);
            _process.Dispose();
        }
    }
}
