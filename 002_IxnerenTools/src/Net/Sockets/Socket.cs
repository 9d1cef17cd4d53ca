/*
 * Subclasses System.Net.Sockets.Socket and redeclares the four Connect overloads with new, each
 * forwarding its arguments unchanged to the matching base overload. Because they hide rather than
 * override, a call made through a reference typed as the base Socket goes straight to the base
 * method and skips these members. GetErrorText turns a SocketException into text based on its
 * SocketErrorCode.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace Ixneren.Tools.Net.Sockets
{
    public class Socket : System.Net.Sockets.Socket
    {
        private bool translateException = false;

        public Socket(SocketInformation socketInformation)
			: base(socketInformation)
		{
			throw new Exception("Class Tools.Net.Sockets.Socket is not implement.");
		}

        public Socket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
            : base(addressFamily, socketType, protocolType)
        {
            throw new Exception("Class Tools.Net.Sockets.Socket is not implement.");
        }

        public bool TranslateException
        {
            get { return translateException; }
            set { translateException = value; }
        }

        /// <summary>
        /// Hides the base method with new and passes the arguments through unchanged. The next two
        /// overloads do the same.
        /// </summary>
        public new void Connect(EndPoint remoteEP)
        {
            base.Connect(remoteEP);
        }

        public new void Connect(string host, int port)
        {
            base.Connect(host, port);
        }

        public new void Connect(IPAddress ipAddress, int port)
        {
            base.Connect(ipAddress, port);
        }

        /// <summary>
        /// A SocketException caught here is rethrown with a bare throw, which keeps its original
        /// stack trace. Callers therefore see the same exception the base Connect raised.
        /// </summary>
        public new void Connect(IPAddress[] ipAddresses, int port)
        {
            try
            {
                base.Connect(ipAddresses, port);
            }
            catch (SocketException)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty string for every SocketError value named in the switch, because each of
        /// those cases only breaks out to the final return. Only a code outside the listed values,
        /// such as a numeric code the enum does not define, reaches default and yields the
        /// exception's own Message.
        /// </summary>
        private string GetErrorText(SocketException ex)
        {
            // The switch works on this enum value, not on the exception's message text.
            SocketError err = ex.SocketErrorCode;
            switch (err)
            {
                case SocketError.Success: break;
                case SocketError.SocketError: break;
                case SocketError.AccessDenied: break;
                case SocketError.AddressAlreadyInUse: break;
                case SocketError.AddressFamilyNotSupported: break;
                case SocketError.AddressNotAvailable: break;
                case SocketError.AlreadyInProgress: break;
                case SocketError.ConnectionAborted: break;
                case SocketError.ConnectionRefused: break;
                case SocketError.ConnectionReset: break;
                case SocketError.DestinationAddressRequired: break;
                case SocketError.Disconnecting: break;
                case SocketError.Fault: break;
                case SocketError.HostDown: break;
                case SocketError.HostNotFound: break;
                case SocketError.HostUnreachable: break;
                case SocketError.InProgress: break;
                case SocketError.Interrupted: break;
                case SocketError.InvalidArgument: break;
                case SocketError.IOPending: break;
                case SocketError.IsConnected: break;
                case SocketError.MessageSize: break;
                case SocketError.NetworkDown: break;
                case SocketError.NetworkReset: break;
                case SocketError.NetworkUnreachable: break;
                case SocketError.NoBufferSpaceAvailable: break;
                case SocketError.NoData: break;
                case SocketError.NoRecovery: break;
                case SocketError.NotConnected: break;
                case SocketError.NotInitialized: break;
                case SocketError.NotSocket: break;
                case SocketError.OperationAborted: break;
                case SocketError.OperationNotSupported: break;
                case SocketError.ProcessLimit: break;
                case SocketError.ProtocolFamilyNotSupported: break;
                case SocketError.ProtocolNotSupported: break;
                case SocketError.ProtocolOption: break;
                case SocketError.ProtocolType: break;
                case SocketError.Shutdown: break;
                case SocketError.SocketNotSupported: break;
                case SocketError.SystemNotReady: break;
                case SocketError.TimedOut: break;
                case SocketError.TooManyOpenSockets: break;
                case SocketError.TryAgain: break;
                case SocketError.TypeNotFound: break;
                case SocketError.VersionNotSupported: break;
                case SocketError.WouldBlock: break;
                // Example: a SocketException whose SocketErrorCode is TimedOut gives an empty
                // string, while one carrying an undefined code gives ex.Message.
                default: return ex.Message;
            }
            return "";
        }
    }

}
