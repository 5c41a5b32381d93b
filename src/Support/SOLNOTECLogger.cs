using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Queues log messages to displayMessage on a thread of its own while started.
    /// </summary>
    public class SOLNOTECLogger
    {
        public Action<string> displayMessage = null;

        private readonly object sync = new object();
        private PCQueue<string> queue = null;

        public void Start()
        {
            lock (sync)
            {
                if (queue != null)
                    return;
                queue = new PCQueue<string>("SOLNOTECLogger", ThreadPriority.BelowNormal, 1000);
                queue.onDequeued = message => displayMessage?.Invoke(message);
            }
        }

        /// <summary>
        /// Dropped unless started.
        /// </summary>
        public void Log(string message)
        {
            queue?.TryEnqueue(message);
        }

        public void Stop()
        {
            PCQueue<string> stopped;
            lock (sync)
            {
                stopped = queue;
                queue = null;
            }
            stopped?.Dispose();
        }
    }
}
