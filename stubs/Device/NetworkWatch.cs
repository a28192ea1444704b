// Part of the device (no stand-in): counts the HTTP requests in flight, from the runtime's own
// "System.Net.Http" events, so that the device waits for the app's network calls to come back.
using System.Diagnostics.Tracing;
using System.Threading;

namespace VelleVan.Device
{
    sealed class NetworkWatch : EventListener
    {
        int inFlight;

        public static NetworkWatch Instance { get; } = new NetworkWatch();

        public bool Busy => Volatile.Read(ref inFlight) > 0;

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
            {
                EnableEvents(source, EventLevel.Informational);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (e.EventName == "RequestStop" && Interlocked.Decrement(ref inFlight) < 0)
            {
                Interlocked.Exchange(ref inFlight, 0);
            }
        }
    }
}
