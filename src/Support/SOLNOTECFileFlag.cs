using System;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// A flag read with query(name) at Start and every 2 seconds after; onChanged tells each
    /// change of isSet.
    /// </summary>
    public class SOLNOTECFileFlag : IDisposable
    {
        public Action<bool> onChanged = null;
        public Action<string, Exception> onException = null;

        public bool isSet { get; private set; }

        private readonly Func<string, bool> query;
        private readonly string name;
        private readonly SOLNOTECPolling polling = new SOLNOTECPolling();

        public SOLNOTECFileFlag(Func<string, bool> query, string name)
        {
            this.query = query;
            this.name = name;
            polling.onTimedout = check;
        }

        public void Start()
        {
            polling.PollNow();
            polling.Start(2);
        }

        public void Dispose()
        {
            polling.Dispose();
        }

        private void check()
        {
            bool set;
            try { set = query(name); }
            catch (Exception e)
            {
                // A failed query leaves isSet as it was.
                onException?.Invoke("SOLNOTECFileFlag.check " + name, e);
                return;
            }
            if (set == isSet)
                return;
            isSet = set;
            onChanged?.Invoke(isSet);
        }
    }
}
