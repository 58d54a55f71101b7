// Stand-in for Android's main-thread Looper: one thread-affine queue with timers and a SynchronizationContext posting to it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<KeyValuePair<DateTime, Action>> timers = new List<KeyValuePair<DateTime, Action>>();
        bool busy, stopped;

        public Thread Thread { get; private set; }
        public List<Exception> Errors { get; } = new List<Exception>();
        public event Action Idle;
        public bool IsMainThread => Thread.CurrentThread == Thread;

        public void Attach()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public void StartThread()
        {
            var ready = new ManualResetEventSlim();
            var t = new Thread(() => { Attach(); ready.Set(); Run(); }) { IsBackground = true, Name = "main" };
            t.Start();
            ready.Wait();
        }

        public void Stop() { lock (gate) { stopped = true; Monitor.PulseAll(gate); } }

        public void Post(Action action)
        {
            lock (gate) { queue.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public void PostDelayed(TimeSpan delay, Action action)
        {
            lock (gate) { timers.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + delay, action)); Monitor.PulseAll(gate); }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        Action Next(bool take)
        {
            lock (gate)
            {
                if (queue.Count > 0) return take ? queue.Dequeue() : queue.Peek();
                var now = DateTime.UtcNow;
                for (int i = 0; i < timers.Count; i++)
                    if (timers[i].Key <= now)
                    {
                        var a = timers[i].Value;
                        if (take) timers.RemoveAt(i);
                        return a;
                    }
                return null;
            }
        }

        public bool RunOne()
        {
            var a = Next(true);
            if (a == null) return false;
            // An exception thrown by a posted action is stored in Errors and written to standard
            // error, and the loop goes on; on Android an exception left unhandled on the main
            // thread ends the app.
            try { a(); }
            catch (Exception e)
            {
                lock (Errors) Errors.Add(e);
                Console.Error.WriteLine("[main] unhandled: " + e);
            }
            return true;
        }

        void Run()
        {
            while (!stopped)
            {
                lock (gate) busy = true;
                if (RunOne()) continue;
                Idle?.Invoke();
                lock (gate)
                {
                    busy = false;
                    Monitor.PulseAll(gate);
                    if (stopped || queue.Count > 0) continue;
                    var wait = TimeSpan.FromMilliseconds(500);
                    foreach (var t in timers)
                        if (t.Key - DateTime.UtcNow < wait) wait = t.Key - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero) Monitor.Wait(gate, wait);
                }
            }
        }

        public bool RunUntilIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            if (IsMainThread || Thread == null)
            {
                while (DateTime.UtcNow < end)
                    if (!RunOne()) return true;
                return false;
            }
            lock (gate)
                while (busy || Next(false) != null)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left)) return false;
                }
            return true;
        }

        public bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Invoke(condition)) return true;
                if (DateTime.UtcNow >= end) return false;
                if (IsMainThread || Thread == null)
                {
                    if (!RunOne()) System.Threading.Thread.Sleep(10);
                }
                else
                {
                    RunUntilIdle(end - DateTime.UtcNow);
                    System.Threading.Thread.Sleep(10);
                }
            }
        }

        public T Invoke<T>(Func<T> f)
        {
            if (IsMainThread || Thread == null) return f();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action a) => Invoke(() => { a(); return 0; });
    }
}
