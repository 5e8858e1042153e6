/*
 * Serializable request record whose command is an AtmCmd; PinRequired defaults to true and
 * Currency to an empty string.
 */
using System;

namespace wellatra
{
    [Serializable]
    public class tagAtm
    {
        public AtmCmd Cmd;
        public string Currency = "";
        public int Tid;
        public int Amount;
        public bool PinRequired = true;
        public int CashierId;
        public string RefNo;
    }
}
