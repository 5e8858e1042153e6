/*
 * Writes messages to System.Diagnostics.Trace with the severity name as the category, so listeners
 * can tell Debug, Information and Error lines apart.
 */
using System.Diagnostics;

namespace lorvoRa.bradelor
{
    public class Mailslot
    {
        public static void Debug(string Message)
        {
            Trace.WriteLine(Message, "Debug");
        }

        public static void Information(string Message)
        {
            Trace.WriteLine(Message, "Information");
        }

        public static void Error(string Message)
        {
            Trace.WriteLine(Message, "Error");
        }
    }
}
