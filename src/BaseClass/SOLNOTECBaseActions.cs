using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// The callbacks a platform driver reports through, and its polling period.
    /// </summary>
    public abstract class SOLNOTECBaseActions : IDisposable
    {
        public Action<string> onConsole = null;
        public Action<string, Exception> onException = null;
        public Action onBegin = null;
        public Action onEnd = null;
        public Action onInvalidIP = null;
        public Action<string> onError = null;
        public Action<SOLNOTECLightDevice> onAdd = null;
        public Action<SOLNOTECLightDevice> onUpdate = null;

        /// <summary>
        /// Seconds between polls; a driver may set its own minimum.
        /// </summary>
        public int pollingSeconds = 0;

        public abstract void Dispose();
    }
}
