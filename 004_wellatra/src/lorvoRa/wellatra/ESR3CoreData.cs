/*
 * Holds the message id, creation timestamp and IBAN that identify one source message, each set
 * once through the constructor.
 */
using System;

namespace lorvoRa.wellatra
{
    class ESR3CoreData
    {
        public string MsgId { get; }
        public DateTime CreDtTm { get; }
        public string IBAN { get; }

        public ESR3CoreData(string msgId, DateTime creDtTm, string iban)
        {
            MsgId = msgId;
            CreDtTm = creDtTm;
            IBAN = iban;
        }
    }
}
