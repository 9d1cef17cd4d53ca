/*
 * Main chooses the mode from the arguments. "/server" starts the server and keeps a message loop
 * running, and "/config" opens the configuration form with the loaded server configuration. Any
 * other arguments run a single file-based job from "/in:" and "/out:", and its exceptions go to
 * the global handler.
 */
using Meltetix.Classes;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Meltetix.Classes.ServerServices;
using Meltetix.Database;
using Meltetix.Forms;

namespace Meltetix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Any(a => a.Equals("/server", StringComparison.OrdinalIgnoreCase)))
            {
                Server.RunServer(true);
                // Application.Run without a form keeps the message loop alive for the server until
                // the application exits.
                Application.Run();
            }
            else if (args.Any(a => a.Equals("/config", StringComparison.OrdinalIgnoreCase)))
                Application.Run(new frmConfig2(true, ConfigServer.Load()));
            else
                try
                {
                    RunProcess(args);
                }
                catch (Exception ex)
                {
                    GlobalMeltetix.HandleException(ex, true);
                }
        }

        /// <summary>
        /// Every log line goes to the global handler as an Information message.
        /// </summary>
        public static void Log(string text)
        {
            GlobalMeltetix.HandleMessage(TraceEventType.Information, text, false);
        }

        public static void RunProcess(string[] args)
        {
            string inFile = "";
            string outFile = "";
            foreach (var param in args)
            {
                // Matching ignores case and finds a switch anywhere in the argument; the switch
                // text is then removed ignoring case, so "/IN:a.xml" gives "a.xml".
                string par = param.ToLower();
                if (par.IndexOf("/in:") >= 0)
                {
                    inFile = Regex.Replace(param, "/in:", "", RegexOptions.IgnoreCase).Trim();
                }
                if (par.IndexOf("/out:") >= 0)
                {
                    outFile = Regex.Replace(param, "/out:", "", RegexOptions.IgnoreCase).Trim();
                }
                // Any argument containing "?" shows the help and returns without processing, even
                // if paths were parsed before it.
                if (par.IndexOf("?") >= 0)
                {
                    MessageBox.Show("Popis vstupnych parametrov:\n" +
                                    "\t/in:file\t-vstupny dokument (poziadavka)\n" +
                                    "\t/out:file\t-vystupny dokument (odpoved)", "Barc - help");
                    return;
                }
            }
            // Both paths are required; this exception reaches the catch in Main.
            if (inFile == "" || outFile == "")
                throw new Exception("Neboli zadane spravne parametre.");

            Processing processing = new Processing();
            // The returned reply is not used here, because the result is written to outFile.
            processing.Process(inFile, outFile);
        }
    }
}
