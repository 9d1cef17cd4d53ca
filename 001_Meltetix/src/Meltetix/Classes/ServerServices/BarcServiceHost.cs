using System.ServiceModel;

namespace Meltetix.Classes.ServerServices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarcServiceHost
    {
        private ServiceHost host;

        public BarcServiceHost(string ip, int port)
        {
            host = new ServiceHost(typeof(BarcServer));
            host.AddServiceEndpoint(typeof(IBarcServer), CreateBinding(), GetUrlAddress(ip, port));
        }

        public static string GetUrlAddress(string ip, int port)
        {
            return string.Format("net.tcp://{0}:{1}/POSServer", ip, port);
        }

        /// <summary>
        /// Bez zabezpečenia a s kvótami pre veľké zoznamy položiek.
        /// </summary>
        public static NetTcpBinding CreateBinding()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            return binding;
        }

        public void Open()
        {
            host.Open();
        }

        public void Close()
        {
            // Mono's listener loop misses a stop that comes before its thread has started and then waits out the close timeout (1 min)
            System.Threading.Thread.Sleep(100);
            host.Close(System.TimeSpan.FromSeconds(1));
        }
    }
}
