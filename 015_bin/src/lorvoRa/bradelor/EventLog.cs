/*
 * Maps event-log style severities onto System.Diagnostics.Trace, so output goes to the configured
 * trace listeners. The two audit levels have no Trace equivalent, so they are written as
 * information or warning with a text prefix.
 */
using System.Diagnostics;

namespace lorvoRa.bradelor
{
    public class EventLog
    {
        public static void Information(string Message)
        {
            Trace.TraceInformation(Message);
        }

        public static void Error(string Message)
        {
            Trace.TraceError(Message);
        }

        public static void Warning(string Message)
        {
            Trace.TraceWarning(Message);
        }

        public static void SuccessAudit(string Message)
        {
            Trace.TraceInformation("SuccessAudit: " + Message);
        }

        public static void FailureAudit(string Message)
        {
            Trace.TraceWarning("FailureAudit: " + Message);
        }
    }
}
