// Stand-in for the console framework's RealtimeThread: polls for status on a background thread and
// hands each result to the display handler on the owner control's UI thread while updates are enabled.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
    public class RealtimeThread
    {
        public delegate void RealTimeThreadHandler(out object statusObject);
        public delegate void DisplayStatusDataHandler(object statusObject);

        /// <summary>Called on the background thread to fetch the status.</summary>
        public event RealTimeThreadHandler RealTimeThreadEvent;
        /// <summary>Called on the owner's UI thread with what the poll fetched.</summary>
        public event DisplayStatusDataHandler DisplayStatusDataEvent;

        /// <summary>Milliseconds between two polls.</summary>
        public static int Interval = 250;

        private readonly Control owner;
        private volatile bool enableUpdates;
        private Thread thread;

        public RealtimeThread(Control owner)
        {
            this.owner = owner;
        }

        public bool EnableUpdates
        {
            get { return enableUpdates; }
            set
            {
                enableUpdates = value;
                lock (this)
                    if (value && thread == null)
                    {
                        thread = new Thread(Run) { IsBackground = true, Name = "RealtimeThread " + owner.GetType().Name };
                        thread.Start();
                    }
            }
        }

        private void Run()
        {
            while (!owner.IsDisposed)
            {
                Thread.Sleep(Interval);
                RealTimeThreadHandler poll = RealTimeThreadEvent;
                if (!enableUpdates || poll == null || !owner.IsHandleCreated)
                    continue;
                try
                {
                    object status;
                    poll(out status);
                    owner.BeginInvoke((MethodInvoker)delegate { Display(status); });
                }
                catch (InvalidOperationException) { } // the owner's handle went away between check and call
                catch (Exception e) { TraceLog.WriteException(e, "RealtimeThread"); }
            }
        }

        private void Display(object status)
        {
            DisplayStatusDataHandler display = DisplayStatusDataEvent;
            if (enableUpdates && display != null && !owner.IsDisposed)
                display(status);
        }
    }
}
