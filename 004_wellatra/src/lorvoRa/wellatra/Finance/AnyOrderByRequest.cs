/*
 * Static wrapper over lorvoRa.bradelor.Finance.AnyOrderRequest. It takes order ids as ulong and
 * casts them to int for each call, and widens returned ids back to ulong. The lookup calls support
 * walking the records from first to next. The Trans methods bracket work in a transaction on the
 * same class and can echo a message to a TextWriter.
 */
using System;
using System.IO;
using wellatra;

namespace lorvoRa.wellatra
{
    namespace Finance
    {
        public class AnyOrderByRequest
        {
            public static ulong FindFirstByRecord()
            {
                return ((ulong)global::lorvoRa.bradelor.Finance.AnyOrderRequest.FindFirstByRecord());
            }

            public static ulong FindNextByRecord(ulong Dbk)
            {
                return ((ulong)global::lorvoRa.bradelor.Finance.AnyOrderRequest.FindNextByRecord((int)Dbk));
            }

            public static bool FindById(ulong Dbk)
            {
                return (global::lorvoRa.bradelor.Finance.AnyOrderRequest.FindById((int)Dbk));
            }

            /// <summary>
            /// The existence check runs first, so an unknown id returns 0 without reaching the
            /// archive call. Update is passed on unchanged.
            /// </summary>
            public static int ArchiveOrderIfPossible(ulong Dbk, bool Update=true)
            {
                if (FindById(Dbk))
                    return (global::lorvoRa.bradelor.Finance.AnyOrderRequest.ArchiveOrderIfPossible((int)Dbk, Update));
                return (0);
            }

            /// <summary>
            /// For an unknown id the result falls back to the id's decimal text, so 42 gives "42".
            /// </summary>
            public static string CreateLogEntry(ulong Dbk, int UpdateId)
            {
                if (FindById(Dbk))
                    return (global::lorvoRa.bradelor.Finance.AnyOrderRequest.CreateLogEntry((int)Dbk, UpdateId));
                return (Dbk.ToString());
            }

            public static bool IsMarked(ulong Dbk)
            {
                return (global::lorvoRa.bradelor.Finance.AnyOrderRequest.IsMarked((int)Dbk));
            }

            /// <summary>
            /// The message is written after the transaction call returns, and only when both a
            /// writer and a non-empty message are given.
            /// </summary>
            public static void TransBegin(TextWriter wr=null, string sMessage=null)
            {
                global::lorvoRa.bradelor.Finance.AnyOrderRequest.TransBegin();
                if (wr!=null && !String.IsNullOrEmpty(sMessage))
                    wr.WriteLine(sMessage);
            }

            public static void TransEnd(TextWriter wr = null, string sMessage = null)
            {
                global::lorvoRa.bradelor.Finance.AnyOrderRequest.TransEnd();
                if (wr != null && !String.IsNullOrEmpty(sMessage))
                    wr.WriteLine(sMessage);
            }

            public static void TransAbort(TextWriter wr = null, string sMessage = null)
            {
                global::lorvoRa.bradelor.Finance.AnyOrderRequest.TransAbort();
                if (wr != null && !String.IsNullOrEmpty(sMessage))
                    wr.WriteLine(sMessage);
            }

            /// <summary>
            /// Commits the current transaction and opens a new one. The inner calls get no writer,
            /// so the message is written once, after the new transaction has begun.
            /// </summary>
            public static void TransModulo(TextWriter wr = null, string sMessage = null)
            {
                TransEnd();
                TransBegin();
                if (wr != null && !String.IsNullOrEmpty(sMessage))
                    wr.WriteLine(sMessage);
            }
        }
    }
}
