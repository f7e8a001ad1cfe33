// Stand-in for Android's main thread: a single-threaded, real-time loop that runs posted work and
// timers in order, and is the SynchronizationContext of the thread that made it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace HumanRadar.AndroidHost
{
    public class MainLoop : SynchronizationContext
    {
        readonly object gate = new object();
        readonly List<(DateTime due, long order, Action action)> queue = new List<(DateTime, long, Action)>();
        readonly Thread thread = Thread.CurrentThread;
        long order;
        bool quit;

        public bool IsInvokeRequired => Thread.CurrentThread != thread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            Post(TimeSpan.Zero, () => callback(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void Post(TimeSpan delay, Action action)
        {
            lock (gate)
            {
                queue.Add((DateTime.UtcNow + delay, order++, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Calls back after each interval for as long as the callback returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Post(interval, () =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            });
        }

        public void Quit()
        {
            lock (gate)
            {
                quit = true;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs what falls due until done() holds, Quit is called or the timeout passes; tells
        /// whether done() holds.
        /// </summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            while (!done())
            {
                Action action;
                lock (gate)
                {
                    var now = DateTime.UtcNow;
                    if (quit || now >= end)
                    {
                        return false;
                    }
                    var next = queue.OrderBy(w => w.due).ThenBy(w => w.order).FirstOrDefault();
                    if (next.action == null || next.due > now)
                    {
                        var wake = next.action == null || next.due > end ? end : next.due;
                        Monitor.Wait(gate, wake - now < TimeSpan.FromSeconds(1) ? wake - now : TimeSpan.FromSeconds(1));
                        continue;
                    }
                    queue.Remove(next);
                    action = next.action;
                }
                action();
            }
            return true;
        }
    }
}
