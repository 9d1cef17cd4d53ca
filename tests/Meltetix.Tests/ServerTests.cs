/*
 * Integration tests that run a Meltetix server as its own mono process in a temp folder, with a
 * generated ConfigServer.xml, and poll it until it answers. Requests then name a BarcServer device
 * at that loopback port, so jobs go over TCP to the server. The server answers from its configured
 * device or reports that it is unconfigured. Each test kills the server in a finally block so it
 * releases its port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Meltetix.Classes.ServerServices;
using Meltetix.Database;
using Meltetix.Objects;
using Xunit;

namespace Meltetix.Tests
{
    /// <summary>
    /// Jobs forwarded to a server started as `mono Meltetix.exe /server` (its own process, so its
    /// IsBarcServer stays there) with a copy of Meltetix.exe and ConfigServer.xml in a temp folder.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port; the listener is stopped so the
        /// server can bind that number.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The setup targets a BarcServer device at loopback and the given port, so the single
        /// GetCountRecords command is forwarded to whatever listens there.
        /// </summary>
        static string Req(int port) => "<Barc xmlns='http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd'><s:Setup xmlns:s='http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd'>" +
            "<s:Device><s:Type>BarcServer</s:Type><s:TCPIP IP='127.0.0.1' Port='" + port + "'/></s:Device></s:Setup><Commands><Command Operation='GetCountRecords'/></Commands></Barc>";

        /// <summary>
        /// The client is taken from a BarcServerDevice, so tests use the same connection code as
        /// forwarded jobs.
        /// </summary>
        static BarcClient Client(int port) => new BarcServerDevice(new TCPIP { IP = "127.0.0.1", Port = port }).BarcClient;

        /// <summary>Starts the server in the folder (its device: the stand-in's COM1) and waits until TestServer answers.</summary>
        static Process StartServer(string folder, int port, bool configured)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The executable and its config are copied so the server's working folder is the temp
            // folder.
            foreach (var f in new[] { "Meltetix.exe", "Meltetix.exe.config" }) File.Copy(Path.Combine(bin, f), Path.Combine(folder, f), true);
            // The configured flag sets IsConfigured and decides whether the single CipherLab8000L
            // device on COM1 is listed; POSServerPort is the port the client later connects to.
            File.WriteAllText(Path.Combine(folder, "ConfigServer.xml"), "<ConfigServer><IsConfigured>" + (configured ? "true" : "false") + "</IsConfigured><Devices>" +
                (configured ? "<Device><Type>CipherLab8000L</Type><RS232 Port='COM1' Speed='115200'/></Device>" : "") +
                "</Devices><POSServerIP>127.0.0.1</POSServerIP><POSServerPort>" + port + "</POSServerPort></ConfigServer>");
            var psi = new ProcessStartInfo("mono", "Meltetix.exe /server") { WorkingDirectory = folder, UseShellExecute = false };
            // MONO_PATH lets the copied executable load its dependencies from the test bin folder.
            psi.EnvironmentVariables["MONO_PATH"] = bin;
            psi.EnvironmentVariables["LD_PRELOAD"] = TerminalFixture.Shim;
            var p = Process.Start(psi);
            // Polls every 200 ms for up to 15 seconds.
            for (var end = DateTime.Now.AddSeconds(15); ; Thread.Sleep(200))
            {
                try
                {
                    // While the deadline is open and the process is alive, failures are swallowed
                    // and retried; otherwise the process is killed and the error rethrown, so a
                    // failed start leaves no server running.
                    var c = Client(port);
                    c.TestServer("up");
                    c.Close();
                    return p;
                }
                catch (Exception) when (DateTime.Now < end && !p.HasExited) { }
                catch (Exception) { if (!p.HasExited) p.Kill(); throw; }
            }
        }

        static void Stop(Process p)
        {
            // WaitForExit after Kill makes sure the port and folder are released before the next
            // test or the folder deletion.
            p.Kill();
            p.WaitForExit();
        }

        [Fact]
        public void ForwardedJobRunsOnServersDevice()
        {
            using (var t = new TerminalFixture("{\"id\":\"T1\",\"users\":[{\"id\":\"1\",\"name\":\"Jano\",\"pin\":\"1234\"}],\"records\":[{\"code\":\"111\",\"quantity\":\"2\",\"user\":\"1\",\"time\":\"2026-12-01T08:30\"}]}"))
            {
                int port = FreePort();
                // Starting the server in the fixture's folder makes its COM1 the terminal that the
                // fixture started.
                var server = StartServer(t.Folder, port, true);
                try
                {
                    var a = t.Job(Req(port));
                    Assert.Equal("CipherLab8000L", a.Descendants().First(e => e.Name.LocalName == "Type").Value);
                    // The data holds one record, so the forwarded count is 1.
                    Assert.Equal("1", a.Descendants().Single(e => e.Name.LocalName == "Value").Value);
                }
                finally { Stop(server); }
            }
        }

        [Fact]
        public void ServerWithoutDevices_EchoesVersionAndWarns()
        {
            string dir = Path.Combine(Path.GetTempPath(), "srv" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            int port = FreePort();
            var server = StartServer(dir, port, false);
            try
            {
                var c = Client(port);
                // The echo must come back unchanged, including the non-ASCII character and the
                // markup.
                Assert.Equal("ž<a/>", c.TestServer("ž<a/>"));
                Assert.Equal(typeof(BarcServer).Assembly.GetName().Version.ToString(), c.GetServerAppVersion());
                c.Close();
                var barc = new BarcEmbedded();
                // With IsConfigured false, the forwarded job fails, and the server's message
                // reaches InnerMessage.
                Assert.ThrowsAny<Exception>(() => barc.MakeOperation(Req(port)));
                Assert.Contains("Server nie je nakonfigurovaný.", barc.BarcException.InnerMessage);
            }
            finally { Stop(server); Directory.Delete(dir, true); }
        }

        [Fact]
        public void TestOpenServer_StopsPromptlyEachTime()
        {
            // ConfigServer.FileName is process-wide, so the old value is restored in finally.
            string file = Path.GetTempFileName(), old = ConfigServer.FileName;
            File.WriteAllText(file, "<ConfigServer><Devices/><POSServerIP>127.0.0.1</POSServerIP><POSServerPort>" + FreePort() + "</POSServerPort></ConfigServer>");
            ConfigServer.FileName = file;
            try
            {
                // as the configuration window's Test button: open and stop at once, several times in a row
                for (int i = 0; i < 20; i++)
                {
                    var sw = Stopwatch.StartNew();
                    // Twenty open-and-stop cycles, each held under 5 seconds.
                    Server.RunServer(false);
                    Server.CurrentServer.StopServer();
                    Assert.True(sw.Elapsed.TotalSeconds < 5, "run " + i + " took " + sw.Elapsed);
                }
            }
            finally { File.Delete(file); ConfigServer.FileName = old; }
        }

        [Fact]
        public void UnreachableServerIsAnError()
        {
            var barc = new BarcEmbedded();
            var sw = Stopwatch.StartNew();
            // Nothing listens on a fresh free port, so the connection is refused, and the test
            // expects that error within 10 seconds.
            Assert.ThrowsAny<Exception>(() => barc.MakeOperation(Req(FreePort())));
            Assert.Contains("refused", barc.BarcException.InnerMessage);
            Assert.True(sw.Elapsed.TotalSeconds < 10);
        }
    }
}
