using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType { Start, Update }

    /// <summary>
    /// Hands the program's status messages on; here they go to the trace.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Trace.TraceInformation("{0}: {1}", type, message);
        }
    }
}
