/*
 * A System.Timers.Timer that also carries an object reference, so an Elapsed handler can find
 * which client a tick is for.
 */
using System;
using System.Timers;

namespace VideoStreaming
{
    class RTSPTimer : System.Timers.Timer
    {
        Object ThisClient = null;

        public RTSPTimer()
        {
            
        }

        public object client
        {           
            get { return this.ThisClient; }
            set { this.ThisClient = value; }
        }
    }
}
