// Part of the Android stand-in host: counts the app's HTTP requests still waiting for an answer
// (through the diagnostics events HttpClient raises), so the host knows the app is still busy
// while a request is out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace BrasaBex.Droid.Platform
{
    public sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly HttpActivity instance = new HttpActivity();
        private static int started;
        private int inFlight;

        public static int InFlight => Volatile.Read(ref instance.inFlight);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(instance);
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (value.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}
