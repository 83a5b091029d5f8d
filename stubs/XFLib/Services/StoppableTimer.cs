// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace XFLib.Services
{
    /// <summary>
    /// Runs the callback every interval on a background thread (first run one interval after Start)
    /// until Stop. Start after Stop starts it again; Start while running does nothing.
    /// </summary>
    public class StoppableTimer
    {
        readonly TimeSpan interval;
        readonly Action callback;
        readonly object gate = new object();
        CancellationTokenSource cancellation;

        public StoppableTimer(TimeSpan interval, Action callback)
        {
            this.interval = interval;
            this.callback = callback;
        }

        public void Start()
        {
            lock (gate)
            {
                if (cancellation != null)
                {
                    return;
                }
                cancellation = new CancellationTokenSource();
                CancellationToken token = cancellation.Token;
                Task.Run(async () =>
                {
                    while (true)
                    {
                        try
                        {
                            await Task.Delay(interval, token);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        callback();
                    }
                });
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                cancellation?.Cancel();
                cancellation = null;
            }
        }
    }
}
