/*
 * Serializable request record whose command is an EftCmd; PinRequired defaults to true and
 * Currency to an empty string.
 */
using System;

namespace wellatra
{
    [Serializable]
    public class tagEft
    {
        public EftCmd Cmd;
        public string Currency = "";
        public int Tid;
        public int Amount;
        public bool PinRequired = true;
        public int CashierId;
        public string RefNo;
    }
}
