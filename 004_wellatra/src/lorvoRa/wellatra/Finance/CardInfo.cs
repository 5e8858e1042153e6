/*
 * Plain data holder for a debit card with public fields only; the empty constructor leaves every
 * field at its default.
 */
using System;

namespace lorvoRa.wellatra.Finance
{
    public class DebitCard
    {
        public String Code; //unique card code.
        public UInt64 Id;
        public String Name;
        public String[] Brand;
        public UInt64 Link;
        public UInt64 Reference;

        public DebitCard()
        {
        }
    }
}
