using System;
using System.Diagnostics;

namespace TorleTo.SupportServices.Logging
{
    /// <summary>Reports errors of the spectral devices to the trace listeners.</summary>
    internal static class Logger
    {
        internal static void ReportException(string message, Exception exception)
        {
            Trace.TraceError("{0}: {1}", message, exception);
        }
    }
}
