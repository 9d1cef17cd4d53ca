using System;
using System.Diagnostics;
using System.IO;
using BarcObjectModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Drivers.Tests
{
    /// <summary>Progress that can run an action at a given value (used to cancel mid-run).</summary>
    class Bar : IProgessBar
    {
        /// <summary>
        /// By default this does nothing. Tests replace it to act at a given progress step.
        /// </summary>
        public Action<int> OnValue = v => { };
        public void ProgressSet(int maximum, string text) { }
        public int ProgressValue { set => OnValue(value); }
        public void ProgressReset() { }
    }

    /// <summary>The terminal stand-in (stubs/terminal/start.sh) on COM1 of a temp folder, made the current folder.</summary>
    sealed class Terminal : IDisposable
    {
        public const string ID = "CL8K-0001";
        /// <summary>
        /// Each Terminal gets its own folder, so stubs from different tests never share port files.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "drv" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string pid;

        public Terminal()
        {
            Assert.Contains("ptyshim", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? ""); // set by obj/shim.runsettings
            // Walks up from the build output to the folder that holds stubs/terminal/start.sh. The
            // script is run relative to that folder.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/terminal/start.sh"))) root = Path.GetDirectoryName(root);
            var p = Process.Start(new ProcessStartInfo("bash", $"stubs/terminal/start.sh \"{dir}\" 1 stubs/terminal/sample-data.json")
            { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true });
            // start.sh prints the stub's process id. ReadToEnd returns once the script closes its
            // output.
            pid = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            // The device opens its port relative to the current folder, which has to be the folder
            // where the stub created it.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // The stub is stopped before its folder is deleted.
            Process.Start("kill", pid).WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
