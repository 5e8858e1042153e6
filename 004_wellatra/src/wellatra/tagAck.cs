/*
 * Serializable acknowledgement record carrying a reference number and a brand.
 */
using System;

namespace wellatra
{
    [Serializable]
    public class tagAck
    {
        public string RefNo;
        public string Brand;
    }
}
