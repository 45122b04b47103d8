using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The stand-ins keep their state in the folder that SMARTRECOVERY_STUBS names, for this process too:
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartRecovery.Tests
{
    /// <summary>
    /// Runs the programs as their users do: under mono, on the stand-ins of stubs/, in a fresh
    /// stand-ins' folder per test.
    /// </summary>
    public static class Harness
    {
        static readonly string Root = FindRoot();
        static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')).Parent.Name;
        public static readonly string Tool = Exe("SmartRecoveryCommandLineTool", "SmartRecoveryCommandLineTool");
        public static readonly string Tool2 = Exe("SmartRecoveryCommandLineTool.2", "SmartRecoveryCommandLineTool.2");
        public static readonly string Changer = Exe("WindowsUpdateStatusChanger", "WindowsUpdateStatusChanger");

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SmartRecovery.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        static string Exe(string project, string name)
        {
            return Path.Combine(Root, project, "bin", Configuration, "net48", name + ".exe");
        }

        /// <summary>
        /// A new, empty stand-ins' folder, named for this process and for what runs in it next.
        /// </summary>
        public static string Fresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SmartRecoveryTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SMARTRECOVERY_STUBS", folder);
            return folder;
        }

        static Process Start(string exe, string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["SMARTRECOVERY_STUBS"] = Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS");
            info.EnvironmentVariables["PATH"] = SettingsBin() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(info);
        }

        /// <summary>
        /// Runs a command-line program to its end; returns its exit code and all it printed.
        /// </summary>
        public static Tuple<int, string> Run(string exe, params string[] args)
        {
            using (var process = Start(exe, args))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd() + error.Result;
                Assert.True(process.WaitForExit(60000), "still running");
                return Tuple.Create(process.ExitCode, output);
            }
        }

        /// <summary>
        /// Runs WindowsUpdateStatusChanger on the display of the test run, presses key in each of
        /// the dialogs that it shows, and returns how many it showed.
        /// </summary>
        public static int RunChanger(string key, params string[] args)
        {
            using (var process = Start(Changer, args))
            {
                int shown = 0;
                string last = "";
                while (!process.WaitForExit(500))
                {
                    string window = XDoTool("search --name ^SmartRecovery$").Split('\n')[0].Trim();
                    if (window == "")
                        continue;
                    if (window != last)
                        shown++;
                    last = window;
                    XDoTool("key --window " + window + " " + key);
                }
                Assert.Equal(0, process.ExitCode);
                return shown;
            }
        }

        static string XDoTool(string args)
        {
            using (var process = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// A folder holding the Settings page stand-in under the name that the shell looks for.
        /// </summary>
        static string SettingsBin()
        {
            string bin = Path.Combine(Path.GetTempPath(), "SmartRecoveryTests", "bin");
            string link = Path.Combine(bin, "ms-settings:windowsupdate");
            if (!File.Exists(link))
            {
                Directory.CreateDirectory(bin);
                Process.Start("ln", "-sf \"" + Path.Combine(Root, "stubs", "ms-settings", "windowsupdate.sh") + "\" \"" + link + "\"").WaitForExit();
            }
            return bin;
        }

        public static string Read(string file)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS"), file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }
    }
}
