/*
 * Sends one RTP packet over UDP. The caller binds a socket through the constructor, sets the
 * header values and payload through the properties, and then calls SendRTPPacketTo. That method
 * builds an RTPpacket from those values and sends header plus payload as one datagram. The last
 * built packet stays readable through packet, so its header can be printed after sending. The
 * socket is closed by close or by the finalizer.
 */
using System;
using System.Net;
using System.Net.Sockets;


namespace VideoStreaming
{
    class RTPmodel
    {
        private int v_type; ////PayloadType.type
        private int v_seqnum;  ///frame_nb
        private int v_timestamp;  /// Time
        private byte[] v_data=null;
        private int v_length;
        private RTPpacket rtp_packet = null;
        private Socket RTPsocket = null;
        


        /// <summary>
        /// Port 0 lets the system assign a free port on the given address.
        /// </summary>
        public RTPmodel(IPAddress IP, int port)
        {                      
            //define the Socket to send the packet
            RTPsocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            //bind the RTPsocket to the localhost port
            RTPsocket.Bind(new IPEndPoint(IP, port));            
        }

        ~RTPmodel()
        {
            RTPsocket.Close();
        }

        /// <summary>
        /// The properties must be set first, because PayloadLength bytes are copied from Payload
        /// into the packet.
        /// </summary>
        public void SendRTPPacketTo(IPEndPoint EP)
        {
            //Create RTP packet
            rtp_packet = new RTPpacket(this.MediaType, this.FrameNo, this.TimeStamp,this.Payload, this.PayloadLength);
            try
            {
                //send out the RTP packet
                RTPsocket.SendTo(rtp_packet.getpacket(), rtp_packet.getlength(), SocketFlags.None, EP);
            }
            catch (Exception e)
            {
                // The socket error is rethrown carrying only its message.
                throw new Exception(e.Message); 
            }
        }

        public void close() 
        {
            RTPsocket.Close();
        }

        public RTPpacket packet
        {
            get { return this.rtp_packet; }
        }

        public int MediaType
        {
            get { return this.v_type; }
            set { this.v_type = value; }
        }

        public int FrameNo
        {
          get { return this.v_seqnum; }
          set { this.v_seqnum = value; }
        }

        public int TimeStamp
        {
          get { return this.v_timestamp; }
          set { this.v_timestamp = value; }
        }

        public byte[] Payload
        {
          get { return this.v_data; }
          set { this.v_data = value; }
        }

        public int PayloadLength
        {
          get { return this.v_length; }
          set { this.v_length = value; }
        }

    }
}
