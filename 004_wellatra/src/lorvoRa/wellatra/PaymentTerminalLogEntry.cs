/*
 * Holds one payment-terminal log record: when it happened, its message text and the status shown
 * as its icon.
 */
using System;

namespace lorvoRa.wellatra
{
    public class PaymentTerminalLogEntry
    {
        public DateTime TimeStamp { get; set; }
        public String StatusMessage { get; set; }
        public PaymentTerminalStatus StatusIcon { get; set; }
    }
}
