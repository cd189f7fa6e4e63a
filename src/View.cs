/*
 * The main window creates the Controller, wires the Listen button to it, and offers methods that
 * the controller calls from background threads. Each public Set or Show method wraps a plain
 * setter in a delegate and runs it with Invoke. Invoke blocks the caller until the UI thread has
 * applied the change, because controls may only be touched from the thread that created them.
 * DisplayHeader reads the checkbox that decides whether RTP headers are logged.
 */
using System;
using System.Windows.Forms;
namespace VideoStreaming
{
    public partial class View : Form
    {
        private Controller _controller;
        private delegate void SetInfoCallback(string info);
        private delegate void SetIPServerCallback(string ip);
        private delegate void ShowFrameCallback(string frame);
        public delegate void TimerDelegate();
        private delegate void SetCommCallback(string request);

        public View()
        {
            InitializeComponent();
            this._controller = new Controller();
            this.Listen_btn.Click += new EventHandler(_controller.Listen_btn_Click);
        }


        public string GetPortNumber()
        {
            return this.PortNumber.Text;
        }

        public void addIPServer(string _msg)
        {
            IPServer.Text = _msg;
        }

        public void add_text(string _msg)
        {
            // This appends rather than replaces, so the box keeps a running log.
            this.InfoBox.Text += _msg;
        }

        public void add_request(string _req)
        {
            this.reqBox.Text += _req;
        }

        public void ShowFrames(string _no)
        {
            Frame.Text = _no;
        }

        public void SetInfoBox(string _msg)
        {
            SetInfoCallback del = new SetInfoCallback(add_text);
            this.Invoke(del, new object[] { _msg });
        }

        public void setIPServer(string _msg)
        {
            SetIPServerCallback del = new SetIPServerCallback(addIPServer);
            this.Invoke(del, new object[] { _msg });
        }

        public void SetCommBox(string _msg)
        {
            SetCommCallback del = new SetCommCallback(add_request);
            this.Invoke(del, new object[] { _msg });
        }

        public void ShowFrameNumber(string _no)
        {
            // Unlike the other setters, this one swallows a failed Invoke, such as one made after
            // the form has closed, so a frame tick does not throw.
            try
            {
                ShowFrameCallback del = new ShowFrameCallback(ShowFrames);
                this.Invoke(del, new object[] { _no });
            }
            catch
            {
                return;
            }
        }

        //Disable the listen button
        public void Disable_Listen()
        {
            this.Listen_btn.Enabled = false;
        }
        public bool DisplayHeader
        {
            get { return this.printHeader.Checked;}
            set { this.printHeader.Checked = value;}
        }

    }
}
