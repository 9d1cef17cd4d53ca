/*
 * Server side of the job service. SendJob marks the process as the server, so no message boxes
 * open, runs the UTF-8 job text through a new Processing and returns its output XML as UTF-8, or
 * an empty array when processing returns null.
 */
using System.Reflection;
using System.ServiceModel;
using System.Text;

namespace Meltetix.Classes.ServerServices
{
    /// <summary>
    /// Služba servera; jedna inštancia, takže úlohy sa na zariadení vykonávajú postupne.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarcServer : IBarcServer
    {
        public byte[] SendJob(byte[] job)
        {
            GlobalMeltetix.IsBarcServer = true;
            Processing process = new Processing();
            if (process.Process(Encoding.UTF8.GetString(job)) == null)
                return new byte[0];
            return Encoding.UTF8.GetBytes(process.OutXml);
        }

        /// <summary>
        /// Returns the text unchanged, so a client can check the connection with a round trip.
        /// </summary>
        public string TestServer(string job)
        {
            return job;
        }

        public string GetServerAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
