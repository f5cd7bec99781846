// Stands in for Android's main (UI) thread and its Looper: one thread that runs posted work,
// timer callbacks and the continuations of code awaited on it, one item at a time.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace BrasaBex.Droid.Platform
{
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private long lastActivity;
        private int running;
        private int pendingAsyncVoid;

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        /// <summary>
        /// Raised on the UI thread for an exception nothing caught (Android would stop the app).
        /// </summary>
        public event Action<Exception> UnhandledException;

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>
        /// Async void methods started on this thread and not finished yet.
        /// </summary>
        public int PendingAsyncVoid => Volatile.Read(ref pendingAsyncVoid);

        public void Enqueue(Action action)
        {
            Touch();
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // Stopped: work arriving later (timers, late continuations) is dropped.
            }
        }

        /// <summary>
        /// Ends the thread once the queued work is done.
        /// </summary>
        public void Stop() => queue.CompleteAdding();

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref pendingAsyncVoid);

        public override void OperationCompleted() => Interlocked.Decrement(ref pendingAsyncVoid);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the action on the UI thread and waits for it; its exception is rethrown here.
        /// </summary>
        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
            {
                return func();
            }

            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                throw new AggregateException(error);
            }

            return result;
        }

        /// <summary>
        /// True when nothing is queued or running and nothing has been posted for the quiet time.
        /// </summary>
        public bool IsQuiet(TimeSpan quiet)
        {
            return queue.Count == 0
                && Volatile.Read(ref running) == 0
                && clock.ElapsedMilliseconds - Interlocked.Read(ref lastActivity) >= quiet.TotalMilliseconds;
        }

        private void Touch() => Interlocked.Exchange(ref lastActivity, clock.ElapsedMilliseconds);

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    UnhandledException?.Invoke(ex);
                }
                finally
                {
                    Touch();
                    Interlocked.Decrement(ref running);
                }
            }
        }
    }
}
