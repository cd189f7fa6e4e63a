/*
 * Holds the per-connection state of one RTSP client: the TCP control socket, the client's address
 * and port taken from that socket, the fields parsed from its latest request, and the video and
 * UDP endpoint used while streaming. The constructor creates a timer that points back at this
 * object, so a tick handler can find its client through the sender. Text crosses the control
 * socket as ASCII in both directions. ReceiveFromClient turns a closed connection or a receive
 * error into null, which the caller treats as the end of the session. send_RTSP_response builds
 * its reply from the current sequence number and session id, so parsing must set those first.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Timers;
using System.IO;

namespace VideoStreaming
{
    class ClientModel
    {
       
        private RTSPTimer timer;
        private Socket ClientSocket = null;
        private int ClientRTPPort = 0;
        private IPAddress ClientIPAddr = null;
        private int ClientPortNumber = 0;

        private String mediaFileName = null;
        private String RTSPSessionID = null;
        private String method = null;
        private String requestVersion = null;
        private int clientSequenceNo = 0;
        private int frameNumber = 0;
        private IPEndPoint RTPEndPoint=null;
        private MJPEGVideo _video = null;

        private const int BufferSize = 15000;
        private byte[] buffer = new byte[BufferSize];
     
        
        public ClientModel(Socket s)
        {
            this.ClientSocket = s;            
            // The remote end point of an accepted TCP socket is an IPEndPoint, so the cast yields
            // the client's address and control port.
            this.ClientIP = ((IPEndPoint)s.RemoteEndPoint).Address;
            this.ClientPort = ((IPEndPoint)s.RemoteEndPoint).Port;
            this.timer = new RTSPTimer();
            // This back-reference lets an Elapsed handler cast the sender to RTSPTimer and read
            // client to recover this ClientModel.
            this.timer.client = this;
        }

        public void SendToClient(String data)
        {
            try
            {
                byte[] sendbuf = Encoding.ASCII.GetBytes(data);
                ClientSocket.Send(sendbuf, 0, sendbuf.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                // Any send failure is rethrown as a new exception that keeps only the original
                // message, prefixed with the method name.
                throw new Exception("SendToClient : " + e.Message);
            }
        }

        public String ReceiveFromClient()
        {
            // A single receive of at most 2048 bytes, so a longer request, or one split across TCP
            // segments, arrives over more than one call.
            byte[] receBuf = new byte[2048];
            int receSize = 0;
            try
            {
                receSize = ClientSocket.Receive(receBuf, 0, 2048, SocketFlags.None);
                if (receSize > 0)
                {
                    return Encoding.ASCII.GetString(receBuf, 0, receSize);
                }
                // Receive returns 0 when the peer has shut down the connection, and null then
                // tells the caller the session is over.
                return null;
            }
            catch 
            {
                return null;
            }            
        }

        public void send_RTSP_response(int code)
        {
            try
            {               
                StringWriter writeString = new StringWriter();
                writeString.Write("RTSP/1.0 ");
                writeString.Write(code + " ");				
                // Only 200 maps to OK, and any other code, such as 400, is reported as Bad
                // Request.
                writeString.WriteLine(code == 200 ? "OK" : "Bad Request");
                writeString.WriteLine("CSeq: " + this.clientSequenceNo);
                // Until a SETUP succeeds the session id is null, and the line then reads "Session:
                // " with nothing after it.
                writeString.WriteLine("Session: " + this.RTSPSessionID);                    

                // Each line ends with the platform newline written by StringWriter.WriteLine.
                SendToClient(writeString.ToString());
            }
            catch (Exception e)
            {
                throw new Exception("Exception caught: " + e);
            }
        }
        
        public RTSPTimer ClientTimer
        {
            get { return this.timer; }
            set { this.timer = value; }
        }

        public int clientRTPPort
        {
            get { return this.ClientRTPPort; }
            set { this.ClientRTPPort = value; }
        }

        public IPAddress ClientIP
        {
            get { return this.ClientIPAddr; }
            set { this.ClientIPAddr = value; }
        }

        public int ClientPort
        {
            get { return this.ClientPortNumber; }
            set { this.ClientPortNumber = value; }
        }

        public String MediaFile
        {
            get { return this.mediaFileName; }
            set { this.mediaFileName = value; }
        }

        public String RTSPSession
        {
            get { return this.RTSPSessionID; }
            set { this.RTSPSessionID = value; }
        }

        public String theMethod
        {
            get { return this.method; }
            set { this.method = value; }
        }

        public String methodVersion
        {
            get { return this.requestVersion; }
            set { this.requestVersion = value; }
        }

        public int RTSPSequenceNo
        {
            get { return this.clientSequenceNo; }
            set { this.clientSequenceNo = value; }
        }
        
        public int videoFrameNo
        {
            get { return this.frameNumber; }
            set { this.frameNumber = value; }
        }
            
        public IPEndPoint clientEndPoint
        {
            get { return this.RTPEndPoint; }
            set { this.RTPEndPoint = value; }
        }

        public MJPEGVideo clientVideo
        {
            get { return this._video; }
            set { this._video = value; }
        }

    }
}
