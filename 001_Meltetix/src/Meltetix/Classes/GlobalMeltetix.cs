/*
 * Holds program-wide state (server mode, debug mode, configuration, tray icon and the "Meltetix"
 * trace) and routes messages and exceptions. Every message and exception is written to the trace;
 * a message box follows only when the caller asks for one and the program is not running as the
 * server. BarcServer sets IsBarcServer for each job, which keeps boxes from opening on the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Ixneren.Tools;
using Meltetix.Database;

namespace Meltetix.Classes
{
    /// <summary>
    /// Spoločný stav programu a hlásenia. Okná sa zobrazujú len mimo servera.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class GlobalMeltetix
    {
        private static readonly TraceS barcTrace = TraceS.GetTrace("Meltetix");

        public static bool IsBarcServer { get; set; }
        public static bool IsDebugMode { get; set; }
        public static TraceS BarcTrace { get { return barcTrace; } }
        public static ConfigServer ConfigServer { get; set; }
        public static MeltetixNotifyIcon MeltetixNotifyIcon { get; set; }

        /// <summary>
        /// Evaluated on every read against the current Windows identity; nothing is cached.
        /// </summary>
        public static bool IsUserAdministrator
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        public static void HandleMessage(TraceEventType type, string text, bool show)
        {
            BarcTrace.TraceEvent(type, 0, text);
            if (show && !IsBarcServer) ShowMessage(text, type);
        }

        public static void HandleException(Exception ex, bool show)
        {
            HandleException(ex, show, null);
        }

        public static void HandleException(Exception ex, bool show, string text)
        {
            var me = ex as MessageException;
            // A MessageException carries its own trace level and its own Show flag; any other
            // exception is traced as Error and shown whenever show is true.
            TraceEventType type = me != null ? me.Type : TraceEventType.Error;
            BarcTrace.TraceData(type, 0, text, ex);
            if (show && (me == null || me.Show) && !IsBarcServer)
                ShowMessage(string.IsNullOrEmpty(text) ? ex.Message : text + "\n" + ex.Message, type);
        }

        public static bool ShowQuestion(string text)
        {
            return MessageBox.Show(text, "Meltetix", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static void ShowMessage(string text, TraceEventType type)
        {
            // Critical and Error get the error icon, Warning gets the warning icon, and
            // Information, Verbose and the other levels get the information icon.
            MessageBoxIcon icon = type <= TraceEventType.Error ? MessageBoxIcon.Error : type == TraceEventType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            MessageBox.Show(text, "Meltetix", MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Otvorí stránku pomocníka; Mono otvára dokumenty len cez xdg-open.
        /// </summary>
        public static void NavigateHelp(string topic)
        {
            // The page lies in the Help folder next to the assembly; topic "Setup" gives
            // Help/Setup.html.
            string page = Path.Combine(Path.GetDirectoryName(typeof(GlobalMeltetix).Assembly.Location), "Help", topic + ".html");
            try
            {
                // The quotes keep a path with spaces as a single argument to xdg-open.
                if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + page + "\"");
                else Process.Start(page);
            }
            catch (Exception ex)
            {
                // A failure to open the page is traced and, outside the server, shown.
                HandleException(ex, true);
            }
        }
    }
}
