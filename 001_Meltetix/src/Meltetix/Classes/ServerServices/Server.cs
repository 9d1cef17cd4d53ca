using Meltetix.Database;

namespace Meltetix.Classes.ServerServices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Server
    {
        private static Server currentServer;
        private BarcServiceHost host;

        public static Server CurrentServer
        {
            get { return currentServer; }
        }

        /// <summary>
        /// Načíta uloženú konfiguráciu a otvorí službu na POSServerIP:POSServerPort; s ikonou ide o
        /// skutočný server (spustenie /server).
        /// </summary>
        public static void RunServer(bool showNotifyIcon)
        {
            GlobalMeltetix.ConfigServer = ConfigServer.Load();
            // Without the notify icon, IsBarcServer keeps its current value.
            if (showNotifyIcon) GlobalMeltetix.IsBarcServer = true;
            Server server = new Server();
            server.host = new BarcServiceHost(GlobalMeltetix.ConfigServer.POSServerIP, GlobalMeltetix.ConfigServer.POSServerPort);
            server.host.Open();
            // currentServer is assigned only after Open succeeds. If Open throws, CurrentServer
            // keeps its previous value.
            currentServer = server;
            if (showNotifyIcon)
            {
                GlobalMeltetix.MeltetixNotifyIcon = new MeltetixNotifyIcon();
                GlobalMeltetix.MeltetixNotifyIcon.Icon = Properties.Resources.kelpico;
                GlobalMeltetix.MeltetixNotifyIcon.SetEmbedded();
            }
        }

        public void StopServer()
        {
            // CurrentServer still refers to this server after it is stopped.
            host.Close();
        }
    }
}
