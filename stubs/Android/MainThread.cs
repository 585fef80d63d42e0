// Stands in for the phone's main looper: one queue of actions run on the main thread, and the synchronization context that posts to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    static class MainThread
    {
        static readonly object gate = new object();
        static readonly LinkedList<(Action action, bool tick)> queue = new LinkedList<(Action, bool)>();
        static readonly Queue<string> commands = new Queue<string>();
        static Thread thread;
        static int inFlight;

        public static bool IsMain => Thread.CurrentThread == thread;

        public static void Start()
        {
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
        }

        /// <summary>Queues an action; ticks are animation frames and timer callbacks, which do not keep the phone busy.</summary>
        public static void Post(Action action, bool tick = false)
        {
            lock (gate)
            {
                queue.AddLast((action, tick));
                Monitor.PulseAll(gate);
            }
        }

        public static void AddCommand(string line)
        {
            lock (gate)
            {
                commands.Enqueue(line);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Requests on the wire keep the phone busy.</summary>
        public static void BeginRequest() => Interlocked.Increment(ref inFlight);

        public static void EndRequest() => Interlocked.Decrement(ref inFlight);

        static bool RunOne(out bool tick)
        {
            (Action action, bool tick) item;
            lock (gate)
            {
                tick = false;
                if (queue.Count == 0)
                    return false;
                item = queue.First.Value;
                queue.RemoveFirst();
            }
            tick = item.tick;
            Run(item.action);
            return true;
        }

        static long busySince = -1;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>Runs one piece of main-thread work; the watchdog sees how long it takes.</summary>
        public static void Run(Action action)
        {
            bool outer = busySince < 0;
            if (outer)
                busySince = clock.ElapsedMilliseconds;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Phone.Crash(e);
            }
            finally
            {
                if (outer)
                    busySince = -1;
            }
        }

        /// <summary>A main thread stuck for 10 s ends the app with an "application not responding" line, as the phone would.</summary>
        public static void Watch()
        {
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(500);
                    long since = busySince;
                    if (since >= 0 && clock.ElapsedMilliseconds - since > 10000)
                    {
                        Phone.Event("anr", "the app is not responding");
                        Console.Out.Flush();
                        Environment.Exit(2);
                    }
                }
            }) { IsBackground = true, Name = "watchdog" }.Start();
        }

        static bool HasWork()
        {
            lock (gate)
            {
                foreach (var item in queue)
                    if (!item.tick)
                        return true;
            }
            if (inFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                return true;
            ThreadPool.GetMaxThreads(out int max, out int _);
            ThreadPool.GetAvailableThreads(out int available, out int _);
            return max - available > 0;
        }

        static void WaitForPost(int ms)
        {
            lock (gate)
            {
                if (queue.Count == 0)
                    Monitor.Wait(gate, ms);
            }
        }

        /// <summary>Runs the queue until nothing but ticks is left and no background work runs,
        /// letting the screen show the pages that became visible on the way.</summary>
        public static void RunUntilIdle()
        {
            var watch = Stopwatch.StartNew();
            long quietSince = -1;
            while (watch.ElapsedMilliseconds < 30000)
            {
                if (RunOne(out bool tick))
                {
                    if (!tick)
                        quietSince = -1;
                    continue;
                }
                if (Screen.Sync() || HasWork())
                {
                    quietSince = -1;
                    WaitForPost(2);
                    continue;
                }
                if (quietSince < 0)
                    quietSince = watch.ElapsedMilliseconds;
                else if (watch.ElapsedMilliseconds - quietSince >= 40)
                {
                    // Showing the screen may start work of its own (images load): wait for that too.
                    Screen.Prepare();
                    if (!HasWork())
                        return;
                    quietSince = -1;
                }
                WaitForPost(5);
            }
            Console.Error.WriteLine("[phone] still busy after 30 s");
        }

        /// <summary>Runs the queue for the given time, as the phone does while nobody touches it.</summary>
        public static void RunFor(int ms)
        {
            // Waiting is no work of the app's: the watchdog looks at each action alone.
            busySince = -1;
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                if (!RunOne(out bool _))
                {
                    Screen.Sync();
                    WaitForPost((int)Math.Max(1, Math.Min(20, ms - watch.ElapsedMilliseconds)));
                }
            }
        }

        /// <summary>Waits for the next command line, running the queue meanwhile; null at the end of input.</summary>
        public static string NextCommand()
        {
            while (true)
            {
                lock (gate)
                {
                    if (commands.Count > 0)
                        return commands.Dequeue();
                }
                if (!RunOne(out bool _))
                {
                    lock (gate)
                    {
                        if (commands.Count == 0 && queue.Count == 0)
                            Monitor.Wait(gate, 20);
                    }
                }
            }
        }

        class MainSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMain)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    MainThread.Post(() =>
                    {
                        try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
