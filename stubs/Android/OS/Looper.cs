// Stand-in for Android's main thread (android.os.Looper): a queue of work that runs on whichever
// thread drives it, with a SynchronizationContext installed so `await` in UI code resumes on it.
// Async void methods and the device's own background work are counted as pending operations, so
// the host can run the loop until nothing is left to do.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        private readonly object _lock = new object();
        private readonly List<(DateTime Due, long Seq, Action Work)> _queue = new List<(DateTime, long, Action)>();
        private long _seq;
        private int _pending;
        private Thread _thread;
        private readonly LooperSynchronizationContext _context;

        private Looper()
        {
            _context = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>True on the thread that is running the loop now.</summary>
        public bool IsCurrentThread => _thread == Thread.CurrentThread;

        public void Post(Action work, long delayMillis = 0)
        {
            lock (_lock)
            {
                _queue.Add((DateTime.UtcNow.AddMilliseconds(delayMillis), _seq++, work));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Runs the work on the main thread now when called from it, else posts it.</summary>
        public void Run(Action work)
        {
            if (IsCurrentThread)
                work();
            else
                Post(work);
        }

        /// <summary>Counts background work the loop must wait for (see OperationCompleted).</summary>
        public void OperationStarted()
        {
            Interlocked.Increment(ref _pending);
        }

        public void OperationCompleted()
        {
            Interlocked.Decrement(ref _pending);
            lock (_lock)
            {
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Runs queued work on the calling thread until the queue is empty and no operation is
        /// pending, or until the time is up. Returns true when idle was reached.
        /// </summary>
        public bool RunUntilIdle(int maxMillis = 15000)
        {
            return RunUntil(null, maxMillis);
        }

        /// <summary>
        /// Runs the loop until the condition holds (checked between work items), or with no
        /// condition until it is idle, or until the time is up. Returns true when the condition
        /// held or idle was reached.
        /// </summary>
        public bool RunUntil(Func<bool> condition, int maxMillis = 15000)
        {
            var previousThread = _thread;
            var previousContext = SynchronizationContext.Current;
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                var end = DateTime.UtcNow.AddMilliseconds(maxMillis);
                while (true)
                {
                    if (condition?.Invoke() == true)
                        return true;
                    Action work = null;
                    lock (_lock)
                    {
                        var now = DateTime.UtcNow;
                        int index = -1;
                        for (int i = 0; i < _queue.Count; i++)
                        {
                            if (_queue[i].Due <= now && (index < 0 || (_queue[i].Due, _queue[i].Seq).CompareTo((_queue[index].Due, _queue[index].Seq)) < 0))
                                index = i;
                        }
                        if (index >= 0)
                        {
                            work = _queue[index].Work;
                            _queue.RemoveAt(index);
                        }
                        else
                        {
                            if (condition == null && _queue.Count == 0 && Volatile.Read(ref _pending) <= 0)
                                return true;
                            if (now >= end)
                                return false;
                            var wait = condition == null ? end - now : TimeSpan.FromMilliseconds(10);
                            foreach (var item in _queue)
                            {
                                if (item.Due - now < wait)
                                    wait = item.Due - now;
                            }
                            Monitor.Wait(_lock, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
                            continue;
                        }
                    }
                    work();
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
                _thread = previousThread;
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override void OperationStarted() => _looper.OperationStarted();

            public override void OperationCompleted() => _looper.OperationCompleted();

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
