using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// The tests share process-wide state (working folder, GlobalMeltetix, InnerProgress2.Progress).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meltetix.Tests
{
    /// <summary>
    /// Starts the terminal stand-in (stubs/terminal/start.sh) as COM1 in a temp folder with the given
    /// data and runs file jobs there: mono Meltetix.exe /in: /out: with that folder as working folder
    /// (Mono opens "COM1" relative to it) and the pty shim preloaded.
    /// </summary>
    public sealed class TerminalFixture : IDisposable
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Shim = Run("bash", Q(Root + "/stubs/shim/build.sh"), Root).Trim();
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "mlt" + Guid.NewGuid().ToString("N"));
        private readonly string pid;

        public TerminalFixture(string dataJson)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "data.json"), dataJson);
            pid = Run("bash", Q(Root + "/stubs/terminal/start.sh") + " " + Q(Folder) + " 1 " + Q(Folder + "/data.json"), Folder).Trim();
        }

        /// <summary>Runs the file job on the request and returns the answer file.</summary>
        public XDocument Job(string request)
        {
            string inFile = Path.Combine(Folder, "Req.xml"), outFile = Path.Combine(Folder, "Ans.xml");
            File.WriteAllText(inFile, request);
            File.Delete(outFile);
            Run("mono", Q(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Meltetix.exe")) + " " + Q("/in:" + inFile) + " " + Q("/out:" + outFile), Folder, Shim);
            return XDocument.Load(outFile);
        }

        public static string Run(string file, string args, string dir, string preload = null)
        {
            var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            if (preload != null) psi.EnvironmentVariables["LD_PRELOAD"] = preload;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(20000)) { p.Kill(); throw new TimeoutException(file + " " + args); }
                if (p.ExitCode != 0) throw new Exception(file + " " + args + " failed: " + err.Result);
                return output.Result;
            }
        }

        public void Dispose()
        {
            Process.Start("kill", pid).WaitForExit();
            Directory.Delete(Folder, true);
        }

        private static string Q(string s) => "\"" + s + "\"";

        private static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, "stubs/terminal/start.sh")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
    }
}
