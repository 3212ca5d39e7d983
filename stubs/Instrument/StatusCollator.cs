// Stand-in for the console's status collator: one ChannelBuffer per instrument id, filled by a
// background poll of the simulated instrument, raising DetailedStatusArrived(state, statusXml).
using System.Collections.Generic;
using System.Threading;
using Talrelor.ACQUITY.Simulation;

namespace Talrelor.ACQUITY
{
    public class ChannelBuffer
    {
        public delegate void DetailedStatusEventHandler(string currentState, string statusDetail);
        public event DetailedStatusEventHandler DetailedStatusArrived;
        internal readonly string InstrumentId;
        internal ChannelBuffer(string instrumentId) { InstrumentId = instrumentId; }

        internal void Raise(string state, string statusXml)
        {
            DetailedStatusEventHandler handler = DetailedStatusArrived;
            if (handler != null)
                handler(state, statusXml);
        }
    }

    public class StatusCollator
    {
        public static readonly StatusCollator TheCollator = new StatusCollator();
        /// <summary>Milliseconds between two polls.</summary>
        public static int PollInterval = 200;
        private readonly List<ChannelBuffer> buffers = new List<ChannelBuffer>();
        private Thread thread;

        public ChannelBuffer AddInstrument(string instrumentId)
        {
            ChannelBuffer buffer = new ChannelBuffer(instrumentId);
            lock (buffers)
            {
                buffers.Add(buffer);
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "StatusCollator" };
                    thread.Start();
                }
            }
            Poll(buffer);
            return buffer;
        }

        /// <summary>Polls every subscribed instrument once; the poll thread calls it continuously.</summary>
        public void PollAll()
        {
            ChannelBuffer[] all;
            lock (buffers) all = buffers.ToArray();
            foreach (ChannelBuffer buffer in all)
                Poll(buffer);
        }

        private static readonly object pollLock = new object();

        /// <summary>One poll at a time, read and raised under one lock, so no older status lands after a newer one.</summary>
        private static void Poll(ChannelBuffer buffer)
        {
            lock (pollLock)
            {
                SimulatedFlr instrument = SimulatedFlr.Find(buffer.InstrumentId);
                if (instrument == null)
                    buffer.Raise("InstrStatus_NOTFOUND", "");
                else
                    buffer.Raise("InstrStatus_OK", instrument.StatusXml());
            }
        }

        private void Run()
        {
            while (true)
            {
                Thread.Sleep(PollInterval);
                PollAll();
            }
        }
    }
}
