using System;
using System.Collections.Concurrent;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// A bounded producer/consumer queue with its own thread, which hands each item to
    /// onDequeued in order.
    /// </summary>
    public class PCQueue<T> : IDisposable
    {
        public Action<T> onDequeued = null;

        private readonly BlockingCollection<T> items;
        private readonly Thread thread;

        public PCQueue(string name, ThreadPriority priority, int size)
        {
            items = new BlockingCollection<T>(size);
            thread = new Thread(run) { Name = name, Priority = priority, IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// False when the queue is full or disposed.
        /// </summary>
        public bool TryEnqueue(T item)
        {
            try { return items.TryAdd(item); }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>
        /// Takes no more items; the thread hands on those already queued, then ends.
        /// </summary>
        public void Dispose()
        {
            items.CompleteAdding();
            if (Thread.CurrentThread != thread)
                thread.Join();
        }

        private void run()
        {
            foreach (T item in items.GetConsumingEnumerable())
                onDequeued?.Invoke(item);
        }
    }
}
