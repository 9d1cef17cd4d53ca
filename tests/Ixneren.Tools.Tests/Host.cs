using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Ixneren.Tools.Tests
{
    /// <summary>Temp folder, Mono's file-backed event log, and the stand-ins of stubs/.</summary>
    static class Host
    {
        public static readonly string Temp = Path.Combine(Path.GetTempPath(), "ixtools-" + Guid.NewGuid().ToString("N"));

        /// <summary>Runs the static constructor; event-log tests call it too, Mono may run module initializers late.</summary>
        [ModuleInitializer]
        internal static void Init() { }

        static Host()
        {
            Directory.CreateDirectory(Temp);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { try { Directory.Delete(Temp, true); } catch (IOException) { } };
            // Mono reads this on each EventLog use; it must be set before the first one.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Temp, "eventlog"));
            // Mono: System.Web's HttpRuntime (loaded by the SOAP proxy) swaps the config system for one that,
            // in xunit's AppDomain (no entry assembly), no longer reads this .dll.config: put it back.
            var cs = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object own = cs?.GetValue(null);
            RuntimeHelpers.RunClassConstructor(typeof(System.Web.HttpRuntime).TypeHandle);
            if (own != null) cs.SetValue(null, own);
        }

        static string Root()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "stubs"))) d = d.Parent;
            return d.FullName;
        }

        /// <summary>Starts stubs/{script} on 127.0.0.1:port and waits until it listens.</summary>
        public static Process Stub(string script, int port, string args = "")
        {
            var p = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(Root(), "stubs", script)}\" {port} {args}") { UseShellExecute = false });
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", port)) return p; } catch (SocketException) { }
            p.Kill();
            throw new TimeoutException(script + " did not start");
        }
    }
}
