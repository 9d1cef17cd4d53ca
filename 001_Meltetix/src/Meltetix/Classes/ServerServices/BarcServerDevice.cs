/*
 * Client side of the job service. BarcServerDevice only holds a BarcClient built from TCPIP
 * settings. BarcClient sends each call through its WCF channel to ServerUrl, using the server's
 * own binding with the timeouts taken from TCPIP.
 */
using System;
using System.ServiceModel;
using System.Text;
using Meltetix.Objects;

namespace Meltetix.Classes.ServerServices
{
    /// <summary>
    /// Zariadenie typu BarcServer: úlohy posiela serveru na adrese a s časmi z TCPIP.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarcServerDevice
    {
        private BarcClient barcClient;

        public BarcServerDevice(TCPIP tcpip)
        {
            barcClient = new BarcClient(tcpip);
        }

        public BarcClient BarcClient
        {
            get { return barcClient; }
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarcClient : ClientBase<IBarcServer>, IBarcServer
    {
        public BarcClient(TCPIP tcpip)
            : base(CreateBinding(tcpip), new EndpointAddress(tcpip.ServerUrl))
        {
        }

        private static NetTcpBinding CreateBinding(TCPIP tcpip)
        {
            // Starting from the server's binding keeps the client's other settings the same as the
            // server's.
            NetTcpBinding binding = BarcServiceHost.CreateBinding();
            // The TCPIP values are seconds; an OpenTimeout of 30 gives 30 s.
            binding.OpenTimeout = TimeSpan.FromSeconds(tcpip.OpenTimeout);
            binding.SendTimeout = TimeSpan.FromSeconds(tcpip.SendTimeout);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(tcpip.ReceiveTimeout);
            binding.CloseTimeout = TimeSpan.FromSeconds(tcpip.CloseTimeout);
            return binding;
        }

        public string SendJob(string job)
        {
            // Both directions use UTF-8, the same as BarcServer.SendJob; the empty array the
            // server returns for a null result becomes an empty string.
            return Encoding.UTF8.GetString(SendJob(Encoding.UTF8.GetBytes(job)));
        }

        public byte[] SendJob(byte[] job)
        {
            return Channel.SendJob(job);
        }

        public string TestServer(string job)
        {
            return Channel.TestServer(job);
        }

        public string GetServerAppVersion()
        {
            return Channel.GetServerAppVersion();
        }
    }
}
