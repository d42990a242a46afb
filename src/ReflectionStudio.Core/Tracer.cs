/*
 * Writes an error to the trace as "source: error".
 */
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string source, object error)
        {
            Trace.TraceError("{0}: {1}", source, error);
        }
    }
}
