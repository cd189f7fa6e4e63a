/*
 * Tests a video streaming server end to end, both its window and its RTSP/RTP behaviour.
 * ServerFixture starts the program's entry point and types a free loopback port into the window.
 * It then clicks Listen, so every test in the class shares one listening server and one window.
 * Client sends RTSP requests over TCP and receives RTP packets on its own UDP socket. Tests check
 * what the server logged by polling the window's text controls through Invoke with WaitFor. Movie
 * writes the MJPEG files that the requests name into the working folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VideoStreaming.Tests
{
    // The program as its users start it: Program.Main opens the window, and Listen is clicked
    // with a free port typed in its field.
    public class ServerFixture
    {
        public View Window;
        public string StartPort;
        public int Port;

        public ServerFixture()
        {
            // Main blocks in the form's message loop, so it runs on its own thread.
            Thread main = new Thread(() => typeof(View).Assembly.EntryPoint.Invoke(null, null));
            // Windows Forms controls need a single-threaded apartment.
            main.SetApartmentState(ApartmentState.STA);
            // A background thread lets the test host exit while the window is still open.
            main.IsBackground = true;
            main.Start();
            // Invoke on a form whose handle is not yet created throws, so the wait covers the
            // handle as well as the form.
            ServerTests.WaitFor(() => Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated);
            Window = (View)Application.OpenForms[0];

            // Binding port 0 lets the system pick a free port, which is read and then released so
            // the server can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Controls belong to the UI thread, so every read and write goes through Invoke.
            Window.Invoke(new Action(() =>
            {
                // The field's text is saved before it is overwritten, so a test can still check
                // the default port.
                StartPort = Window.Controls["PortNumber"].Text;
                Window.Controls["PortNumber"].Text = Port.ToString();
                ((Button)Window.Controls["Listen_btn"]).PerformClick();
            }));
            // The constructor returns only once the server is listening, so tests can connect at
            // once.
            ServerTests.WaitFor(() => ServerTests.Shown(Window, "InfoBox").Contains("Server is waiting for new connection"));
        }
    }

    // Plays the RTSP client: requests over TCP, RTP packets on its own UDP client_port.
    class Client : IDisposable
    {
        readonly TcpClient tcp;
        /// <summary>
        /// The RTP socket gets a system-chosen port, which SETUP announces as client_port.
        /// </summary>
        readonly UdpClient rtp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        readonly int port;
        /// <summary>
        /// It is incremented before each request, so the first request carries CSeq 1.
        /// </summary>
        int cseq = 0;

        public Client(int port)
        {
            this.port = port;
            tcp = new TcpClient("127.0.0.1", port);
            // Without a timeout, Send's Read would block forever if the server never replied; with
            // it, Read throws after 5 s.
            tcp.ReceiveTimeout = 5000;
        }

        // How the server names this client in Server Status.
        public string Name
        {
            // Each connection has its own ephemeral local port, so this text tells clients apart
            // in the shared log.
            get { return "The client " + tcp.Client.LocalEndPoint; }
        }

        public string Request(string method, string file)
        {
            cseq++;
            string last = method == "SETUP"
                ? "Transport: RTP/UDP; client_port= " + ((IPEndPoint)rtp.Client.LocalEndPoint).Port
                : "Session: 1234";
            return Send(method + " rtsp://127.0.0.1:" + port + "/" + file
                + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n" + last + "\r\n\r\n");
        }

        // Sends the request as it is: the reply, or "" when the server closes the connection.
        public string Send(string text)
        {
            byte[] request = Encoding.ASCII.GetBytes(text);
            tcp.GetStream().Write(request, 0, request.Length);
            byte[] reply = new byte[2048];
            // One Read returns at most 2048 bytes of what has arrived; a Read of 0 bytes means the
            // server closed the stream.
            return Encoding.ASCII.GetString(reply, 0, tcp.GetStream().Read(reply, 0, reply.Length));
        }

        // The next RTP packet, or null when none comes within the timeout.
        public byte[] Packet(int timeout)
        {
            // The timeout is in milliseconds; a receive that outlasts it throws SocketException,
            // which becomes null.
            rtp.Client.ReceiveTimeout = timeout;
            try
            {
                IPEndPoint from = null;
                return rtp.Receive(ref from);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            tcp.Close();
            rtp.Close();
        }
    }

    public class ServerTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
        }

        internal static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is polled every 20 ms for up to 5 s, then checked once more so a
            // timeout fails as an assertion.
            while (!condition() && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        internal static string Shown(View window, string control)
        {
            // Controls[name] looks controls up by their Name property.
            return (string)window.Invoke(new Func<string>(() => window.Controls[control].Text));
        }

        void WaitForLog(string text)
        {
            // InfoBox holds every earlier line too, so tests put the client's name in the text to
            // match only their own entry.
            WaitFor(() => Shown(server.Window, "InfoBox").Contains(text));
        }

        // Writes an MJPEG file into the working folder: 5 ASCII digits of length, then the frame.
        static byte[][] Movie(string name, int count)
        {
            byte[][] frames = new byte[count][];
            using (FileStream file = File.Create(name))
            {
                for (int i = 0; i < count; i++)
                {
                    // Frame i is 100 + i bytes of data seeded by i; frame 0, for instance, is
                    // written after the prefix "00100".
                    frames[i] = new byte[100 + i];
                    new Random(i).NextBytes(frames[i]);
                    byte[] length = Encoding.ASCII.GetBytes(frames[i].Length.ToString("D5"));
                    file.Write(length, 0, 5);
                    file.Write(frames[i], 0, frames[i].Length);
                }
            }
            // The frames are returned so tests can compare them with packet payloads.
            return frames;
        }

        [Fact]
        public void Start_OpensTheWindowWithItsIcon()
        {
            View window = server.Window;
            Assert.Equal("SE3314b-Video Streaming", (string)window.Invoke(new Func<string>(() => window.Text)));
            // The port field showed 3000 before the fixture replaced it.
            Assert.Equal("3000", server.StartPort);
            Assert.Equal("Listen on Port", Shown(window, "Msg"));
            Assert.Equal("Listen", Shown(window, "Listen_btn"));
            Assert.Equal("Print RTP Header", Shown(window, "printHeader"));
            Assert.Equal("Server IP address", Shown(window, "label3"));
            Assert.Equal("Server Status ", Shown(window, "label1"));
            Assert.Equal("Client Requests", Shown(window, "label4"));
            Assert.NotNull(window.Icon);
            Assert.Equal(16, window.Icon.Width);
        }

        [Fact]
        public void Listen_ShowsTheAddressAndServesSeveralClientsAtOnce()
        {
            Assert.Equal("127.0.0.1", Shown(server.Window, "IPServer"));
            // Once listening, the Listen button is disabled.
            Assert.False((bool)server.Window.Invoke(new Func<bool>(() => server.Window.Controls["Listen_btn"].Enabled)));
            Movie("listen.Mjpeg", 1);
            using (Client first = new Client(server.Port))
            using (Client second = new Client(server.Port))
            {
                // Both clients join before either sends a request, and they are served in reverse
                // order, so one waiting client does not hold up the other.
                WaitForLog(first.Name + " has been joined");
                WaitForLog(second.Name + " has been joined");
                Assert.StartsWith("RTSP/1.0 200 OK", second.Request("SETUP", "listen.Mjpeg"));
                Assert.StartsWith("RTSP/1.0 200 OK", first.Request("SETUP", "listen.Mjpeg"));
            }
        }

        [Fact]
        public void Setup_RepliesWithCSeqAndSession_Or400WhenTheFileIsNotThere()
        {
            Movie("setup.Mjpeg", 1);
            using (Client client = new Client(server.Port))
            {
                string reply = client.Request("SETUP", "setup.Mjpeg");
                // The reply must be exactly a status line, the echoed CSeq, a numeric Session and
                // a blank line; \r? also accepts bare line feeds.
                Assert.Matches("^RTSP/1.0 200 OK\r?\nCSeq: 1\r?\nSession: \\d+\r?\n$", reply);
                WaitFor(() => Shown(server.Window, "reqBox").Contains("SETUP rtsp://127.0.0.1:" + server.Port + "/setup.Mjpeg RTSP/1.0"));

                Assert.StartsWith("RTSP/1.0 400", client.Request("SETUP", "missing.Mjpeg"));
                WaitForLog("The file missing.Mjpeg is not exist");
                // ".." and a folder exist on disk but are not files, and they are refused like a
                // missing file.
                Assert.StartsWith("RTSP/1.0 400", client.Request("SETUP", ".."));
                WaitForLog("The file .. is not exist");
                Directory.CreateDirectory("setup.folder");
                Assert.StartsWith("RTSP/1.0 400", client.Request("SETUP", "setup.folder"));
                WaitForLog("The file setup.folder is not exist");
            }
        }

        [Fact]
        public void Play_SendsEachFrameAsAnRtpPacketUntilTheVideoEnds()
        {
            byte[][] frames = Movie("play.Mjpeg", 3);
            using (Client early = new Client(server.Port))
            {
                // PLAY before SETUP gets no reply: the server closes the connection, so Send
                // returns "".
                Assert.Equal("", early.Request("PLAY", "play.Mjpeg"));
                WaitForLog(early.Name + " are not available");
            }
            using (Client client = new Client(server.Port))
            {
                client.Request("SETUP", "play.Mjpeg");
                Assert.StartsWith("RTSP/1.0 200 OK", client.Request("PLAY", "play.Mjpeg"));
                WaitForLog(client.Name + " is playing play.Mjpeg");
                for (int i = 0; i < frames.Length; i++)
                {
                    byte[] packet = client.Packet(2000);
                    Assert.NotNull(packet);
                    // Byte 0's top two bits hold version 2.
                    Assert.Equal(2, packet[0] >> 6);
                    // The mask drops the marker bit and leaves payload type 26, which is JPEG.
                    Assert.Equal(26, packet[1] & 0x7F);
                    // Bytes 2–3 hold a big-endian sequence number that starts at 1.
                    Assert.Equal(i + 1, packet[2] << 8 | packet[3]);
                    // Bytes 4–7 hold a timestamp that grows by 80 per frame, so the third frame
                    // carries 240.
                    Assert.Equal((i + 1) * 80, packet[4] << 24 | packet[5] << 16 | packet[6] << 8 | packet[7]);
                    // The payload after the 12-byte fixed header must equal the frame as written.
                    Assert.Equal(frames[i], new ArraySegment<byte>(packet, 12, packet.Length - 12));
                }
                WaitForLog(client.Name + "'s Video end");
                // After the video ends, no packet arrives within 300 ms.
                Assert.Null(client.Packet(300));
            }
        }

        void AssertTheFramesStop(string method, string logged)
        {
            string file = method + ".Mjpeg";
            // With 100 frames the video is still playing when the method is sent.
            Movie(file, 100);
            using (Client client = new Client(server.Port))
            {
                client.Request("SETUP", file);
                client.Request("PLAY", file);
                Assert.NotNull(client.Packet(2000));
                Assert.StartsWith("RTSP/1.0 200 OK", client.Request(method, file));
                WaitForLog(client.Name + logged + file);
                int late = 0;
                // Up to two packets already in flight are tolerated; a third packet, each within
                // 400 ms, fails the test.
                while (client.Packet(400) != null)
                    Assert.True(++late < 3, "frames go on after " + method);
            }
        }

        [Fact]
        public void Pause_StopsTheFrames()
        {
            AssertTheFramesStop("PAUSE", " paused ");
        }

        [Fact]
        public void Teardown_StopsTheFrames()
        {
            AssertTheFramesStop("TEARDOWN", " stopped ");
        }

        [Fact]
        public void PrintRtpHeader_LogsTheFirstEightHeaderBytesAsBits()
        {
            Movie("header.Mjpeg", 2);
            CheckBox box = (CheckBox)server.Window.Controls["printHeader"];
            server.Window.Invoke(new Action(() => box.Checked = true));
            try
            {
                using (Client client = new Client(server.Port))
                {
                    client.Request("SETUP", "header.Mjpeg");
                    client.Request("PLAY", "header.Mjpeg");
                    WaitForLog(client.Name + "'s Video end");
                }
                // This is the second packet's header: version 2, type 26 (00011010), sequence 2
                // and timestamp 160 (10100000).
                WaitForLog("10000000 00011010 00000000 00000010 00000000 00000000 00000000 10100000 ");
            }
            finally
            {
                // The box is cleared even on failure, because the other tests share this window.
                server.Window.Invoke(new Action(() => box.Checked = false));
            }
        }

        [Fact]
        public void ClosedClient_IsLoggedAsNotAvailable()
        {
            // There is no using block because the client is closed partway through, after its name
            // has been read.
            Client client = new Client(server.Port);
            string name = client.Name;
            WaitForLog(name + " has been joined");
            client.Dispose();
            WaitForLog(name + " are not available");
            using (Client malformed = new Client(server.Port))
            {
                // A request line without a URL makes the server drop the connection, so the reply
                // is empty.
                Assert.Equal("", malformed.Send("PLAY\r\nCSeq: 1\r\n\r\n"));
                WaitForLog(malformed.Name + " are not available");
            }
        }
    }
}
