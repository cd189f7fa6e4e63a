/*
 * Runs the server side of the stream. The Listen button starts a background thread that opens the
 * RTSP listening socket, accepts clients forever and gives each accepted socket its own background
 * thread. Each client thread loops on parse_RTSP_request, which maps SETUP, PLAY, PAUSE and
 * TEARDOWN to codes 3 to 6, and Communications answers each request and starts or stops that
 * client's timer. While the timer runs, Server_Time_Handler fires every 80 ms, reads the next
 * frame and sends it as an RTP packet over UDP. The static _view is shared by all threads, and UI
 * updates go through View methods that marshal onto the UI thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.IO;

namespace VideoStreaming
{
    class Controller
    {
        RTSPModel _RTSPModel = null;

        private Thread listenThread;
        /// <summary>
        /// This is set on the Listen click before any worker thread starts, and every thread reads
        /// it.
        /// </summary>
        private static View _view;
        private Thread clientThread;

        public void Listen_btn_Click(object sender, EventArgs e)
        {
            Button _listenButton = (Button)sender;
            // The sender is the Listen button, so its form is the View.
            _view = (View)_listenButton.FindForm();
            // Disabling the button keeps a second click from starting another listener on the same
            // port.
            _view.Disable_Listen();
            this.listenThread = new Thread(new ThreadStart(ListenForClients));
            this.listenThread.IsBackground = true;
            this.listenThread.Start();
        }


        public void ListenForClients()
        {           
            // Int32.Parse throws if the port box does not hold a number.
            this._RTSPModel = new RTSPModel(Int32.Parse(_view.GetPortNumber()));
            this.UpdateServerIP(this._RTSPModel.ServerIP.ToString());          
            while (true)
            {
                this.UpdateInfoBox("Server is waiting for new connection\r\n");
                // Accept blocks until a client connects, and each connection then gets its own
                // thread, so the clientThread field only refers to the latest one.
                Socket theClientSocket = this._RTSPModel.AcceptOneClient();
                clientThread = new Thread(new ParameterizedThreadStart(Communications));
                clientThread.IsBackground = true;
                clientThread.Start(theClientSocket);
            }
        }
        
        public void Communications(object socket)
        {            
            Socket theClientSocket = (Socket)socket;
            ClientModel theClient = new ClientModel(theClientSocket);
            // An 80 ms gap between frames is about 12.5 frames per second, and the same interval
            // also scales the RTP timestamp.
            theClient.ClientTimer.Interval = 80;
            // The handler is attached to this client's own timer, so each client streams
            // independently of the others.
            theClient.ClientTimer.Elapsed += new ElapsedEventHandler(Server_Time_Handler);
            UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                    + ":" + theClient.ClientPort.ToString() + " has been joined \r\n" );
            
            while (true)
            {
                int theMethod = -1;
                try
                {
                    // This blocks on the socket until a request arrives, and returns -1 on a
                    // closed connection or an unrecognized method.
                    theMethod = this.parse_RTSP_request(theClient);
                }
                catch (Exception)
                {
                    //a request that cannot be parsed ends the session, as an unknown one does
                }
                // Any non-positive code, including a PLAY sent before a successful SETUP, closes
                // the connection in the else branch.
                if (theMethod >0)
                {
                    if (theMethod ==3)
                    {                        
                        // Each SETUP opens the named file again, and on success the frame counter
                        // is reset.
                        theClient.clientVideo = new MJPEGVideo(theClient.MediaFile);
                        if (theClient.clientVideo.FileNotFound == false)
                        {
                            Random random = new Random();
                            // The session id is a random number from 4000 to 8999, because Next
                            // excludes its upper bound.
                            theClient.RTSPSession = random.Next(4000, 9000).ToString();
                            theClient.send_RTSP_response(200);
                            theClient.videoFrameNo = 0;
                            // RTP frames go to the client's IP at the port given in the SETUP
                            // transport line.
                            theClient.clientEndPoint = new IPEndPoint(theClient.ClientIP, theClient.clientRTPPort);
                        }
                        else 
                        {
                            // For a missing file the reply is 400 but the loop goes on, so the
                            // client may send another SETUP.
                            theClient.send_RTSP_response(400);
                            theClient.ClientTimer.Stop();                          
                            UpdateInfoBox("The file " + theClient.MediaFile + " is not exist" + "\r\n");                          
                        }
                    }
                    if (theMethod == 4)
                    {
                        theClient.send_RTSP_response(200);
                        // Starting the timer begins frame delivery, and Server_Time_Handler runs
                        // on each tick.
                        theClient.ClientTimer.Start();
                        UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                            + ":" + theClient.ClientPort.ToString() +
                             " is playing " + theClient.MediaFile + "\r\n");
                    }
                    if (theMethod == 5)
                    {
                        theClient.send_RTSP_response(200);
                        theClient.ClientTimer.Stop();
                        UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                                + ":" + theClient.ClientPort.ToString() +
                                 " paused " + theClient.MediaFile + "\r\n");
                    }
                    if (theMethod == 6)
                    {
                        theClient.send_RTSP_response(200);
                        // TEARDOWN only stops the timer, and the socket stays open until the
                        // client closes it or sends a request that yields a non-positive code.
                        theClient.ClientTimer.Stop();
                        UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                                + ":" + theClient.ClientPort.ToString() +
                                 " stopped " + theClient.MediaFile + "\r\n");
                    }
                    
                }
                else
                {
                    theClient.ClientTimer.Stop();
                    this.UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                        + ":" + theClient.ClientPort.ToString() + " are not available"+"\r\n");                    
                    theClientSocket.Close();
                    // Returning ends this client's thread.
                    return;
                }
            }
            
        }
       
        public int parse_RTSP_request(ClientModel theClient)
        {
            string requestLine = null;
            string sequenceLine = null;
            string rtpPortLine = null; 
            string sessionLine = null;
            int _methodNumber = -1;
            // A null request means the peer closed the connection or the receive failed, and the
            // method then returns -1 without touching the client.
            String request = theClient.ReceiveFromClient();
            if (request != null)
            {
                StringWriter writeString = new StringWriter();
                StringReader reader = new StringReader(request);
                requestLine = reader.ReadLine();
                writeString.WriteLine(requestLine);
                // The method is the text before the first space and the version is the text after
                // the last space, and a line with no space makes Substring throw, which
                // Communications treats as the end of the session.
                theClient.theMethod = requestLine.Substring(0, requestLine.IndexOf(" "));
                theClient.methodVersion = requestLine.Substring(requestLine.LastIndexOf(" ") + 1);

                sequenceLine = reader.ReadLine();
                writeString.WriteLine(sequenceLine);
                // The CSeq value is the last space-separated token of the second line, and it is
                // echoed in the reply.
                theClient.RTSPSequenceNo = Int32.Parse(sequenceLine.Substring(sequenceLine.LastIndexOf(" ")+1));

                if (theClient.theMethod.Equals("SETUP"))
                {                    
                    String MediaFileLine = requestLine.Substring(0, requestLine.LastIndexOf(" "));
                    theClient.MediaFile = MediaFileLine.Substring(MediaFileLine.LastIndexOf("/")+1);
                    rtpPortLine = reader.ReadLine();
                    writeString.WriteLine(rtpPortLine);
                    // The RTP port is the last token of the third line, so "Transport: RTP/UDP;
                    // client_port= 25000" gives 25000.
                    theClient.clientRTPPort = int.Parse(rtpPortLine.Substring(rtpPortLine.LastIndexOf(" ") + 1));
                    _methodNumber = 3;
                }
                else
                {
                    // Requests other than SETUP carry a session line that is read and logged but
                    // not compared with the issued id.
                    sessionLine = reader.ReadLine();
                    writeString.WriteLine(sessionLine);
                    //what is the method ?
                    if (theClient.theMethod.Equals("PLAY"))
                    {                     
                        // PLAY is accepted only after a SETUP has opened its file, and otherwise
                        // the code stays -1.
                        if (theClient.clientVideo != null && theClient.clientVideo.FileNotFound == false )
                        {
                            _methodNumber = 4;
                        }                       
                    }
                    else if (theClient.theMethod.Equals("PAUSE"))
                    {
                        _methodNumber = 5;
                    }
                    else if (theClient.theMethod.Equals("TEARDOWN"))
                    {
                        _methodNumber = 6;
                    }
                }
                // This logs only the lines the parser consumed, not necessarily the whole received
                // text.
                this.UpdateCommBox(writeString.ToString() + "\r\n");
            }                
                return _methodNumber;        
        }
 
        //Send RTP packet to theClient.clientEndPoint
        public void Server_Time_Handler(object sender, EventArgs e)
        {
            // The sender is the client's own RTSPTimer, whose client property was set in the
            // ClientModel constructor.
            ClientModel theClient = (ClientModel)((RTSPTimer)sender).client;
            // Each tick allocates a fresh 80000-byte buffer for one frame.
            byte[] frame = new byte[80000];
            int image_length = theClient.clientVideo.GetNextFrame(frame);            
            
            // The counter advances even on the final tick that finds no frame.
            theClient.videoFrameNo += 1;
            if (image_length > 0)
            {               
                // A new UDP socket is bound for each frame on the server IP with port 0, so the
                // system picks a free port.
                RTPmodel rtp = new RTPmodel(this._RTSPModel.ServerIP, 0);
                // Payload type 26 is the RTP payload type for JPEG.
                rtp.MediaType = 26;
                rtp.FrameNo = theClient.videoFrameNo;
                // The timestamp counts milliseconds of play, so frame 10 at an 80 ms interval
                // gives 800.
                rtp.TimeStamp = theClient.videoFrameNo * (int)theClient.ClientTimer.Interval;
                rtp.Payload = frame;
                rtp.PayloadLength = image_length;                
                //send the packet as a datagram over the UDP socket.
                rtp.SendRTPPacketTo(theClient.clientEndPoint);
                //output the RTP header information
                if (_view.DisplayHeader == true)
                    this.UpdateInfoBox(rtp.packet.printheader() + "\r\n");
                this.UpdateFrameNo(theClient.videoFrameNo.ToString());
            }
            else
            {
                // When the file has no data left, the timer is stopped, which ends the stream for
                // this client.
                theClient.ClientTimer.Stop();
                UpdateInfoBox("The client " + theClient.ClientIP.ToString()
                        + ":" + theClient.ClientPort.ToString() + "'s Video end\r\n");
           }
       }
           
        public void UpdateInfoBox(string msg)
        {
            // The View methods use Invoke, so these wrappers can be called from worker and timer
            // threads.
            _view.SetInfoBox(msg);
        }

        public void UpdateCommBox(string msg)
        {
            _view.SetCommBox(msg);
        }

        public void UpdateFrameNo(string msg)
        {
            _view.ShowFrameNumber(msg);
        }

        public void UpdateServerIP(string msg)
        {
            _view.setIPServer(msg);            
        }
    }
}
