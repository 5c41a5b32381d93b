using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Calls onTimedout every N seconds once started.
    /// </summary>
    public class SOLNOTECPolling : IDisposable
    {
        public Action onTimedout = null;
        public Action<string> onConsole = null;

        private readonly object sync = new object();
        private Timer timer = null;

        /// <summary>
        /// Starts, or restarts with the new period.
        /// </summary>
        public void Start(int seconds)
        {
            onConsole?.Invoke("SOLNOTECPolling.Start " + seconds);
            lock (sync)
            {
                timer?.Dispose();
                timer = new Timer(state => onTimedout?.Invoke(), null, seconds * 1000, seconds * 1000);
            }
        }

        /// <summary>
        /// Calls onTimedout at once, on the caller's thread.
        /// </summary>
        public void PollNow()
        {
            onConsole?.Invoke("SOLNOTECPolling.PollNow");
            onTimedout?.Invoke();
        }

        public void Dispose()
        {
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
