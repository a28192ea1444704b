// Stand-in for Android's main thread (its Looper and Handler): one thread that runs posted work
// one item at a time, with a SynchronizationContext so that `await` comes back to it, and delayed
// work for timers. The device starts it, runs the activity on it and watches it go idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class UiThread : IDisposable
    {
        [ThreadStatic] static UiThread current;

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<(TimeSpan due, Action action)> delayed = new List<(TimeSpan, Action)>();
        readonly List<Exception> errors = new List<Exception>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        TimeSpan lastWork;
        bool busy, quit;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        /// <summary>The UI thread that the calling code runs on, or null.</summary>
        public static UiThread Current => current;

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Runs on the UI thread after each work item (the platform checks its pages there).</summary>
        public event Action AfterWork;

        public void Post(Action action)
        {
            lock (gate)
            {
                if (quit)
                {
                    return;
                }
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void PostDelayed(TimeSpan delay, Action action)
        {
            lock (gate)
            {
                if (quit)
                {
                    return;
                }
                TimeSpan due = clock.Elapsed + delay;
                int i = delayed.FindIndex(d => d.due > due);
                delayed.Insert(i < 0 ? delayed.Count : i, (due, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the function on the UI thread and waits for it; its exception is rethrown here.</summary>
        public T Invoke<T>(Func<T> func, TimeSpan? timeout = null)
        {
            if (IsCurrent)
            {
                return func();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                if (!done.Wait(timeout ?? TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("The UI thread is blocked (or stopped): the work did not run in time.");
                }
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Invoke(Action action, TimeSpan? timeout = null)
        {
            Invoke(() => { action(); return true; }, timeout);
        }

        /// <summary>
        /// Waits until the thread has had nothing to do for <paramref name="quiet"/> and
        /// <paramref name="busyElsewhere"/> says no work is on its way, or until <paramref name="cap"/> has passed.
        /// Returns false when it stopped at the cap.
        /// </summary>
        public bool WaitUntilIdle(TimeSpan quiet, TimeSpan cap, Func<bool> busyElsewhere = null)
        {
            TimeSpan end = clock.Elapsed + cap;
            while (clock.Elapsed < end)
            {
                bool idle;
                lock (gate)
                {
                    idle = quit || (!busy && queue.Count == 0 && clock.Elapsed - lastWork >= quiet);
                }
                if (idle && (busyElsewhere == null || !busyElsewhere()))
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Exceptions that escaped the app's work (on a phone: a crash); taking them empties the list.</summary>
        public List<Exception> TakeErrors()
        {
            lock (gate)
            {
                var taken = new List<Exception>(errors);
                errors.Clear();
                return taken;
            }
        }

        /// <summary>Stops the thread; work still queued is dropped.</summary>
        public void Dispose()
        {
            lock (gate)
            {
                quit = true;
                queue.Clear();
                delayed.Clear();
                Monitor.PulseAll(gate);
            }
            if (!IsCurrent)
            {
                thread.Join(TimeSpan.FromSeconds(5));
            }
        }

        void Loop()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (true)
                    {
                        if (quit)
                        {
                            return;
                        }
                        while (delayed.Count > 0 && delayed[0].due <= clock.Elapsed)
                        {
                            queue.Enqueue(delayed[0].action);
                            delayed.RemoveAt(0);
                        }
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                            busy = true;
                            break;
                        }
                        TimeSpan wait = delayed.Count > 0 ? delayed[0].due - clock.Elapsed : Timeout.InfiniteTimeSpan;
                        Monitor.Wait(gate, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }
                }
                Run(next);
                Run(() => AfterWork?.Invoke());
                lock (gate)
                {
                    busy = false;
                    lastWork = clock.Elapsed;
                }
            }
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                lock (gate)
                {
                    errors.Add(ex);
                }
            }
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly UiThread ui;
            public UiSynchronizationContext(UiThread ui) { this.ui = ui; }
            public override void Post(SendOrPostCallback d, object state) => ui.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => ui.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
