// Stand-in for the phone: the main (UI) thread of the renderer-less Xamarin.Forms platform. One dedicated
// thread runs posted work in order; a SynchronizationContext on it makes awaits in the app continue on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Device
{
    public sealed class MainLoop : IDisposable
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        bool disposed;
        bool busy;
        long lastActivity = Environment.TickCount64;

        public MainLoop(Action<Exception> onError)
        {
            OnError = onError;
            Context = new LoopContext(this);
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public Action<Exception> OnError { get; }
        public SynchronizationContext Context { get; }
        public bool IsDisposed => disposed;
        public bool IsLoopThread => Thread.CurrentThread == thread;

        // True when nothing is queued or running and nothing has run for the given time.
        public bool IsIdleFor(int milliseconds)
        {
            lock (queue)
                return !busy && queue.Count == 0 && Environment.TickCount64 - lastActivity >= milliseconds;
        }

        // Posts work; work posted to a disposed loop is dropped.
        public void Post(Action action)
        {
            lock (queue)
            {
                if (disposed)
                    return;
                queue.Enqueue(action);
                Monitor.Pulse(queue);
            }
        }

        // Runs the function on the loop and waits for its result (inline when already on the loop).
        public T Invoke<T>(Func<T> func, int timeoutMs = 30000)
        {
            if (IsLoopThread)
                return func();
            if (disposed)
                throw new ObjectDisposedException("the phone is off");
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(timeoutMs))
                    throw new TimeoutException("the main loop did not answer in time");
            }
            if (error != null)
                throw error;
            return result;
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (queue)
                {
                    while (queue.Count == 0 && !disposed)
                        Monitor.Wait(queue);
                    if (disposed)
                        return;
                    action = queue.Dequeue();
                    busy = true;
                }
                try { action(); }
                catch (Exception e) { OnError?.Invoke(e); }
                finally
                {
                    lock (queue)
                    {
                        busy = false;
                        lastActivity = Environment.TickCount64;
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (queue)
            {
                disposed = true;
                queue.Clear();
                Monitor.PulseAll(queue);
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly MainLoop loop;
            public LoopContext(MainLoop loop) { this.loop = loop; }
            public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => loop.Invoke(() => { d(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
