// Stand-in for the phone: tells whether the app has a request under way (through .NET's HTTP diagnostics), so a
// typed command returns the screen once the answers are in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    static class HttpActivity
    {
        static int installed;
        static int inFlight;

        public static int InFlight => Math.Max(0, Volatile.Read(ref inFlight));

        public static void Install()
        {
            if (Interlocked.Exchange(ref installed, 1) == 1)
                return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref inFlight);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref inFlight);
                    }), (name, a, b) => true);
            }));
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
