/*
 * Lists the names of the local and connected print queues known to the local print server,
 * returning null instead of an empty array when there are none, unlike EftPrint.EnumPrintQueries.
 */
using System.Collections.Generic;
using System.Printing;

namespace wellatra
{
    public class PrintDevice
    {
        public static string[] EnumPrintQueries()
        {
            LocalPrintServer printServer = new LocalPrintServer();
            var queues = printServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            var query = new List<string>();
            foreach (PrintQueue queue in queues)
            {
                query.Add(queue.Name);
            }

            if (query.Count >= 1)
                return query.ToArray();
            else
                return null;
        }

    };
}
