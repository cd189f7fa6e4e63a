/*
 * Owns the TCP listening socket for RTSP. The constructor resolves "localhost", takes its first
 * IPv4 address as the server IP, binds to it on the given port and starts listening.
 * AcceptOneClient then blocks until each new connection arrives, and only connections made to that
 * address reach it.
 */
using System.Net;
using System.Net.Sockets;

namespace VideoStreaming
{
    class RTSPModel
    {
        private int RTSPport;
        private Socket listening_RTSPsocket = null;
        private IPAddress ServerIPAddr = null;

        public RTSPModel(int GivenPort)
        {
            this.listening_RTSPsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress[] LocalIP = Dns.GetHostAddresses("localhost");
            // Array.Find returns null if localhost has no IPv4 address, and the IPEndPoint
            // construction below then throws.
            this.ServerIP = System.Array.Find(LocalIP, ip => ip.AddressFamily == AddressFamily.InterNetwork);
            this.RTSPport = GivenPort;
            this.listening_RTSPsocket.Bind(new IPEndPoint(this.ServerIPAddr, this.RTSPport));
            this.listening_RTSPsocket.Listen(int.MaxValue);
        }

        public Socket AcceptOneClient()
        {
           return this.listening_RTSPsocket.Accept();
        }

        public IPAddress ServerIP
        {
            get { return this.ServerIPAddr;}
            set { this.ServerIPAddr = value;}
        }

    }
}
