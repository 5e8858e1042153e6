using System;
using System.Collections.Generic;
using System.IO;
using lorvoRa.welritra;
using lorvoRa.wellatra;

namespace wellatra
{
    /// <summary>
    /// ZVT helpers: builds a sample 04 0F packet, removes DLE doubling and walks the fields to read
    /// the receipt number.
    /// </summary>
    public class PtDevice
    {
        /// <summary>
        /// A packet is framed by DLE STX at the start and DLE ETX plus two CRC bytes at the end.
        /// </summary>
        public enum ISO : byte
        {
            STX = 0x02,
            DLE = 0x10,
        }

        public PtDevice()
        {
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This function return the test-print receipt.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static byte[] GetByteArray(string sFileName = null, int LineNo = 0)
        {
            // With no file name, or a file that does not exist, the fixed test packet is returned.
            // Otherwise line LineNo of the file is read as hex pairs with spaces removed, so "10
            // 02 04" and "100204" both give 10 02 04. A LineNo past the end gives an empty array.
            // An odd digit count or a non-hex pair throws.
            List<byte> ByteArray = new List<byte>();

            if (string.IsNullOrEmpty(sFileName) || !File.Exists(sFileName))
            {
                // Equal to the test-print receipt content
                ByteArray.Add(0x10);  //	DLE
                ByteArray.Add(0x02);  //	STX
                ByteArray.Add(0x04);  //    Class 04
                ByteArray.Add(0x0F);  //    Instruction 0F (status information)
                // 0xFF switches to a two-byte length, low byte first, as GetLengthOfDataObject
                // reads it.
                ByteArray.Add(0xFF);  //    Extended length
                ByteArray.Add(0x11);  //    Length low byte
                ByteArray.Add(0x01);  //    Length high byte
                ByteArray.Add(0x27);  //    Field 27 (result code)
                ByteArray.Add(0x00);
                ByteArray.Add(0x04);  //    Field 04 (amount)
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x82);
                ByteArray.Add(0x00);
                ByteArray.Add(0x0B);  //    Field 0B (trace number)
                ByteArray.Add(0x05);
                ByteArray.Add(0x24);
                ByteArray.Add(0x59);
                ByteArray.Add(0x0C);  //    Field 0C (time)
                ByteArray.Add(0x10);
                ByteArray.Add(0x10);
                ByteArray.Add(0x16);
                ByteArray.Add(0x19);
                ByteArray.Add(0x0D);  //    Field 0D (date)
                ByteArray.Add(0x11);
                ByteArray.Add(0x19);
                ByteArray.Add(0x0E);  //    Field 0E (expiry date)
                ByteArray.Add(0x18);
                ByteArray.Add(0x12);
                ByteArray.Add(0x17);  //    Field 17
                ByteArray.Add(0x00);
                ByteArray.Add(0x04);
                ByteArray.Add(0x19);  //    Field 19
                ByteArray.Add(0x60);
                ByteArray.Add(0x22);  //    Field 22 (PAN), LLVAR
                ByteArray.Add(0xF1);
                ByteArray.Add(0xF1);
                ByteArray.Add(0x59);
                ByteArray.Add(0x66);
                ByteArray.Add(0x01);
                ByteArray.Add(0x00);
                ByteArray.Add(0x75);
                ByteArray.Add(0xD0);
                ByteArray.Add(0x01);
                ByteArray.Add(0x23);
                ByteArray.Add(0x45);
                ByteArray.Add(0x67);
                ByteArray.Add(0x80);
                ByteArray.Add(0x29);  //    Field 29 (terminal ID)
                ByteArray.Add(0x61);
                ByteArray.Add(0x22);
                ByteArray.Add(0x10);
                ByteArray.Add(0x10);
                ByteArray.Add(0x47);
                ByteArray.Add(0x3B);  //    Field 3B
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x00);
                ByteArray.Add(0x49);  //    Field 49 (currency code)
                ByteArray.Add(0x09);
                ByteArray.Add(0x78);
                ByteArray.Add(0x87);  //    Field 87 (receipt number)
                ByteArray.Add(0x04);
                ByteArray.Add(0x69);
                ByteArray.Add(0x8A);  //    Field 8A
                ByteArray.Add(0x02);
                ByteArray.Add(0x8C);  //    Field 8C
                ByteArray.Add(0x00);
                ByteArray.Add(0xBA);  //    Field BA
                ByteArray.Add(0x00);
                ByteArray.Add(0x01);
                ByteArray.Add(0x61);
                ByteArray.Add(0x06);
                ByteArray.Add(0xA7);
                ByteArray.Add(0x3C);  //    Field 3C, LLLVAR
                ByteArray.Add(0xF1);
                ByteArray.Add(0xF7);
                ByteArray.Add(0xF2);

                // SEPA-ELV Online
                ByteArray.Add(0x53);  // 'S' 
                ByteArray.Add(0x45);  // 'E' 
                ByteArray.Add(0x50);  // 'P' 
                ByteArray.Add(0x41);  // 'A' 
                ByteArray.Add(0x2D);  // '-' 
                ByteArray.Add(0x45);  // 'E' 
                ByteArray.Add(0x4C);  // 'L' 
                ByteArray.Add(0x56);  // 'V' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x4F);  // 'O' 
                ByteArray.Add(0x6E);  // 'n'
                ByteArray.Add(0x6C);  // 'l' 
                ByteArray.Add(0x69);  // 'i' 
                ByteArray.Add(0x6E);  // 'n' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x2F);  // '/' 
                ByteArray.Add(0x49);  // 'I' 
                ByteArray.Add(0x42);  // 'B' 
                ByteArray.Add(0x41);  // 'A' 
                ByteArray.Add(0x4E);  // 'N' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x3A);  // ':' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x44);  // 'D' 
                ByteArray.Add(0x45);  // 'E'
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0'
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x37);  // '7' 
                ByteArray.Add(0x35);  // '5' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x32);  // '2' 
                ByteArray.Add(0x33);  // '3' 
                ByteArray.Add(0x34);  // '4' 
                ByteArray.Add(0x35);  // '5' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x37);  // '7' 
                ByteArray.Add(0x38);  // '8' 
                ByteArray.Add(0x2F);  // '/' 
                ByteArray.Add(0x47);  // 'G' 
                ByteArray.Add(0x2D);  // '-' 
                ByteArray.Add(0x49);  // 'I' 
                ByteArray.Add(0x44);  // 'D' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x3A);  // ':' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x44);  // 'D' 
                ByteArray.Add(0x45);  // 'E' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x5A);  // 'Z' 
                ByteArray.Add(0x5A);  // 'Z' 
                ByteArray.Add(0x5A);  // 'Z' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x32);  // '2' 
                ByteArray.Add(0x33);  // '3' 
                ByteArray.Add(0x34);  // '4' 
                ByteArray.Add(0x35);  // '5' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x2F);  // '/' 
                ByteArray.Add(0x4D);  // 'M' 
                ByteArray.Add(0x2D);  // '-' 
                ByteArray.Add(0x49);  // 'I' 
                ByteArray.Add(0x44);  // 'D' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x3A);  // ':' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x32);  // '2' 
                ByteArray.Add(0x32);  // '2' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x34);  // '4' 
                ByteArray.Add(0x37);  // '7' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x34);  // '4' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x39);  // '9' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x35);  // '5' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x39);  // '9' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x2F);  // '/' 
                ByteArray.Add(0x42);  // 'B' 
                ByteArray.Add(0x4C);  // 'L' 
                ByteArray.Add(0x5A);  // 'Z' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x3A);  // ':' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x36);  // '6' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x31);  // '1' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x30);  // '0' 
                ByteArray.Add(0x37);  // '7' 
                ByteArray.Add(0x35);  // '5' 
                ByteArray.Add(0x2F);  // '/' 
                ByteArray.Add(0x44);  // 'D' 
                ByteArray.Add(0x69);  // 'i' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x42);  // 'B' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x6C);  // 'l' 
                ByteArray.Add(0x61);  // 'a' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x75);  // 'u' 
                ByteArray.Add(0x6E);  // 'n' 
                ByteArray.Add(0x67);  // 'g' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x72);  // 'r' 
                ByteArray.Add(0x66);  // 'f' 
                ByteArray.Add(0x6F);  // 'o' 
                ByteArray.Add(0x6C);  // 'l' 
                ByteArray.Add(0x67);  // 'g' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x7A);  // 'z' 
                ByteArray.Add(0x75);  // 'u' 
                ByteArray.Add(0x6D);  // 'm' 
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0xFC);  // 'ü' 
                ByteArray.Add(0x62);  // 'b' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x72);  // 'r' 
                ByteArray.Add(0x6E);  // 'n'
                ByteArray.Add(0xE4);  // 'ä' 
                ByteArray.Add(0x63);  // 'c' 
                ByteArray.Add(0x68);  // 'h' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x6E);  // 'n'
                ByteArray.Add(0x20);  // ' ' 
                ByteArray.Add(0x42);  // 'B'
                ByteArray.Add(0x61);  // 'a' 
                ByteArray.Add(0x6E);  // 'n' 
                ByteArray.Add(0x6B);  // 'k' 
                ByteArray.Add(0x67);  // 'g' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x63);  // 'c'
                ByteArray.Add(0x68);  // 'h' 
                ByteArray.Add(0xE4);  // 'ä' 
                ByteArray.Add(0x66);  // 'f' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x61);  // 'a' 
                ByteArray.Add(0x67);  // 'g'
                ByteArray.Add(0x8B);  // Field 8B, LLVAR 
                ByteArray.Add(0xF2);
                ByteArray.Add(0xF2);
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x63);  // 'c' 
                ByteArray.Add(0x2D);  // '-' 
                ByteArray.Add(0x4C);  // 'L' 
                ByteArray.Add(0x61);  // 'a' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x73);  // 's' 
                ByteArray.Add(0x63);  // 'c' 
                ByteArray.Add(0x68);  // 'h' 
                ByteArray.Add(0x72);  // 'r' 
                ByteArray.Add(0x69);  // 'i' 
                ByteArray.Add(0x66);  // 'f' 
                ByteArray.Add(0x74);  // 't' 
                ByteArray.Add(0x2D);  // '-' 
                ByteArray.Add(0x4F);  // 'O' 
                ByteArray.Add(0x6E);  // 'n' 
                ByteArray.Add(0x6C);  // 'l' 
                ByteArray.Add(0x69);  // 'i' 
                ByteArray.Add(0x6E);  // 'n' 
                ByteArray.Add(0x65);  // 'e' 
                ByteArray.Add(0x00);

                ByteArray.Add(0x10);  // DLE
                ByteArray.Add(0x03);  // ETX
                ByteArray.Add(0xA3);  // CRC
                ByteArray.Add(0xB3);  // CRC
            }
            else
            {
                string[] Lines = File.ReadAllLines(sFileName);

                if (Lines != null)
                    if (LineNo < Lines.Length)
                    {
                        // All spaces are dropped before pairing, so bytes may be written with or
                        // without separators.
                        string Line = Lines[LineNo].Replace(" ", "");
                        for (int i = 0; i < Line.Length; i += 2)
                        {
                            ByteArray.Add(Convert.ToByte(Line.Substring(i, 2), 16));
                        }
                    }
            }
            // Both branches pass through TrimDLE, so every 0x10 after the first byte is handled as
            // doubling, including the literal ones in the test packet.
            return TrimDLE(ByteArray.ToArray());
        }


        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This function delete single occurrence of 0x10.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static byte[] TrimDLE(byte[] ByteArray)
        {
            // Undoes DLE doubling. Every 0x10 after index 0 is kept and the byte after it is
            // dropped, whatever it is. Example: 10 02 04 10 10 05 becomes 10 02 04 10 05, and a
            // closing 10 03 becomes 10. The input must not be null; an empty array gives an empty
            // result.
            List<byte> newByteArray = new List<byte>();

            for (int i = 0; i < ByteArray.Length; i++)
            {
                // Index 0 is always copied, so the leading DLE of DLE STX survives.
                if (i == 0 || ByteArray[i] != 0x10)
                {
                    newByteArray.Add(ByteArray[i]);
                }
                else
                {
                    // The post-increment plus the loop's own increment skip the byte that follows
                    // the DLE.
                    newByteArray.Add(ByteArray[i++]);
                }
            }
            return newByteArray.ToArray();
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This function decodes ZVT. 

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static int GetZvtReceiptNumber( byte[] ByteArray, bool WithSTX = true )
        {
            // Check the minimum ZVT size.
            // The minimum size is 0x10 0x02 0x04 0x0F 0xFF
            //                    LLLLLL 0x27 0x00

            int result = 0;              // init with error
            // Returns field 0x87 of a 04 0F packet, expecting input already passed through
            // TrimDLE. It returns 0 for null or short input, a wrong header, a result code other
            // than 27 00, or any tag without a case below. Because 0 also means no 0x87 field, a
            // receipt number of 0 cannot be told apart from failure.
            if (ByteArray == null)
                return 0;                // This is empty
            // Arrays of five bytes or fewer are rejected before any index is read.
            if (5 >= ByteArray.Length)
                return 0;                // smaller than the minimum ZVT size, exit with error
            if (WithSTX == true && (ByteArray[0] != (byte)ISO.DLE || ByteArray[1] != (byte)ISO.STX))
                return 0;

            // Skipping the two-byte DLE STX prefix lets the same field offsets serve both input
            // forms.
            int Offset = 0;
            if (WithSTX)
                Offset = 2;

            // Only class 04, instruction 0F is decoded.
            if (ByteArray[Offset] != 0x04 || ByteArray[(int)1 + Offset] != 0x0F)
                return 0;

            // end of packet:
            int Length = GetLengthOfDataObject(ByteArray, 0x02 + Offset);

            // Data-Field start:
            int Data = GetOffsetOfDataObject(ByteArray, 2 + Offset);

            // Length counts data bytes after the length field. Example with STX: FF 2C 01 at index
            // 4 gives 0x012C = 300 and data from index 7, while a single byte 2C gives 44 and data
            // from index 5. A length of 2 or less leaves no room past 27 00.
            if (Length <= (int)2) // Without DLE
                return 0;
            // The first field must be result code 27 with value 00.
            if (ByteArray[Data] != 0x27 || ByteArray[Data + 1] != 0x00)
                return 0;
            // Walks tag/value fields up to Data + Length. Each case must advance i past the tag
            // and its exact value size, or every later tag is misread.
            int i = Data + 2;
            while (i < Data + Length)
            {
                switch (ByteArray[i])
                {

                    case 0x04: // Field 0x04 [n6]; Amount
                        // The i += 1 inside the call steps over the tag byte before reading, and
                        // the i += n after it skips the value.
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x04 = {0}", Bcd2int(ByteArray, i += 1, 6)));
                        i += 6;
                        break;
                    case 0x0b: // Field 0x0B [n6]; Trace number
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x0B = {0}", Bcd2int(ByteArray, i += 1, 3)));
                        i += 3;
                        break;
                    case 0x37:
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x37 = {0}", Bcd2int(ByteArray, i += 1, 3)));
                        i += 3;
                        break;
                    case 0x0c: // Field 0x0C [hhmmss]; Time
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x0C = {0}", Bcd2int(ByteArray, i += 1, 3)));
                        i += 3;
                        break;
                    case 0x0D: // Field 0x0D [MMDD]; Date (MM month, DD day)
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x0D = {0}", Bcd2int(ByteArray, i += 1, 2)));
                        i += 2;
                        break;
                    case 0x0e: // Field 0x0E [YYMM]; Expiry-date (YY year, MM month)
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x0E = {0}", Bcd2int(ByteArray, i += 1, 2)));
                        i += 2;
                        break;
                    case 0x17: // Field 0x17 [YYMM]; Date of settlement
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x17 = {0}", Bcd2int(ByteArray, i += 1, 2)));
                        i += 2;
                        break;
                    case 0x19: // Field 0x19
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x19 = {0}", Bcd2int(ByteArray, i += 1, 1)));
                        i += 1;
                        break;
                    case 0x22: // Field 0x22; LLVAR; PAN (primary account number)
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x22 = {0}", LLV2int(ByteArray, i += 1, 2)));
                        // The value is preceded by two F-digit length bytes, e.g. F1 F2 gives 12,
                        // so i skips 2 + 12 bytes.
                        i += LLV2int(ByteArray, i, 2) + 2;
                        break;
                    case 0x29: // Field 0x29 [ans8]: Terminal ID.;
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x29 = {0}", Bcd2int(ByteArray, i += 1, 4)));
                        i += 4;
                        break;
                    case 0x3B: // Field 0x3B [8 bytes]
                        // Bcd2int with length 0 returns 0, so only the tag is logged; the eight
                        // value bytes are still skipped.
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x3B = {0}", Bcd2int(ByteArray, i += 1, 0)));
                        i += 8;
                        break;
                    case 0x49: // Field 0x49 (Currency code. "978", e. g.)
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x49 = {0}", Bcd2int(ByteArray, i += 1, 2)));
                        i += 2;
                        break;
                    case 0x4C: // Field 0x4C LLVAR
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x4C = {0}", LLV2int(ByteArray, i += 1, 2)));
                        i += LLV2int(ByteArray, i, 2) + 2;
                        break;
                    case 0x87: // Receipt number
                        // If 0x87 appears more than once, the last one wins. An unknown tag later
                        // in the packet still makes the method return 0.
                        result = Bcd2int(ByteArray, i += 1, 2);
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x87 = {0}", result));
                        i += 2;
                        break;
                    case 0x8A: // Field 0x8A [1 byte]
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x8A = {0}", ToBytes(ByteArray, i += 1, 1)));
                        i += 1;
                        break;
                    case 0x8C: // Field 0x8C [1 byte]
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x8C = {0}", ToBytes(ByteArray, i += 1, 1)));
                        i += 1;
                        break;
                    case 0x9A: // Field 0x9A LLLVAR
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x9A = {0}", LLV2int(ByteArray, i += 1, 3)));
                        // Three F-digit length bytes, e.g. F2 F0 F5 gives 205, so i skips 3 + 205
                        // bytes.
                        i += LLV2int(ByteArray, i, 3) + 3;
                        break;
                    case 0xBA: // Field 0xBA [5 bytes]
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0xBA = {0}", ToBytes(ByteArray, i += 1, 5)));
                        i += 5;
                        break;
                    case 0x2A: // Field 0x2A [15 bytes]
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x2A = {0}", ToBytes(ByteArray, i += 1, 15)));
                        i += 15;
                        break;
                    case 0x3C: // Field 0x3C [LLLVAR; ans..999]; Address Verification Data
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x3C = {0}", LLV2int(ByteArray, i += 1, 3)));
                        i += LLV2int(ByteArray, i, 3) + 3;
                        break;
                    case 0xA0: // Field 0xA0 [1 byte]
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0xA0 = {0}", ToBytes(ByteArray, i += 1, 1)));
                        i += 1;
                        break;
                    case 0x88: // Field 0x88 [n3]: Turnover number (from the chip card); IFD trace number
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x88 = {0}", Bcd2int(ByteArray, i += 1, 3)));
                        i += 3;
                        break;
                    case 0x8B: // Field 0x8B LLVAR
                        lorvoRa.wellatra.Environment.Mailslot.Debug(string.Format("0x8B = {0}", LLV2int(ByteArray, i += 1, 2)));
                        i += LLV2int(ByteArray, i, 2) + 2;
                        break;

                    // An unknown tag has no known size, so the walk cannot continue and the result
                    // is discarded.
                    default:
                        return 0;
                }
            };
            return result;

        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function returns the index for the beginning of data in this context.

        ***********************************************************<C# FUNCTION DECLARATION>*/
        
        private static int GetOffsetOfDataObject(byte[] ByteArray, int Index)
        {
            // Index points at the length byte. With a single length byte the data starts at Index
            // + 1; with 0xFF plus two length bytes it starts at Index + 3.
            if (ByteArray[Index] != 0xFF) // Is it 2-byte [~255 bytes] long data?
                return 1 + Index;
            else
                return 3 + Index; // Then return the index of the start of the data
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function counts the length of a encoded ZVT packet

        ***********************************************************<C# FUNCTION DECLARATION>*/

        private static int GetLengthOfDataObject(byte[] ByteArray, int Index)
        {
            // A length byte below 0xFF is the length itself. After 0xFF come the low byte then the
            // high byte, e.g. FF 10 02 gives 0x0210 = 528.
            byte T_L1 = 0x00;
            byte T_L2 = 0x00;
            if (ByteArray[Index] != 0xFF) // Is it 2-byte [~255 bytes] long data?
                return (int)ByteArray[Index]; // Then handle it as 1 byte long data length disposition specification
            else
            {
                T_L1 = ByteArray[Index + 1]; // Lowbyte
                T_L2 = ByteArray[Index + 2]; // Highbyte
                return (int)(T_L1 | (T_L2 << 8)); // Then handle is as 2-byte long data length disposition specification
            }
        }
        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function converts a byte[] array into a ASCII char[] array.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static char[] ToASCII(byte[] ByteArray, int Offset, int Length)
        {
            // Length 0 returns null, not an empty array. Each byte maps to the char with the same
            // code, e.g. 0xFC becomes 'ü'. Offset + Length must stay within the array.
            if (Length == 0)
                return null;

            char[] Result = new char[Length];
            for (int index = 0; index < Length; index++)
            {
                Result[index] = (char)ByteArray[index + Offset];
            }

            return Result;
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function extracts a binary object out of a ZVT array.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static byte[] ToBytes(byte[] ByteArray, int Offset, int Length)
        {
            // Copies Length bytes starting at Offset. Length 0 returns null, not an empty array.
            if (Length == 0)
                return null;

            byte[] Result = new byte[Length];
            for (int index = 0; index < Length; index++)
            {
                Result[index] = ByteArray[index + Offset];
            }

            return Result;
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function converted a numinc ZVT packet content in a numeric type.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static int Bcd2int(byte[] ByteArray, int Offset, int Length)
        {
            // Packed BCD, two digits per byte with the most significant byte first, e.g. 12 34
            // gives 1234. Length 1 returns the raw byte, so 0x12 gives 18, not 12. A nibble above
            // 9, or Length 0, gives 0.
            int Result = 0;

            if (Length == 0)
                return 0; // Return with failure
            else if (Length == 1)
                return ByteArray[Offset];

            byte val1, val2, val;

            for (int i = 0; i < Length; i++)
            {
                val = ByteArray[i + Offset];
                val1 = (byte)(val >> 4);
                val2 = (byte)(val & 0xF);
                if (val1 > 9 || val2 > 9)
                    return 0; // Return with failure

                // Each byte adds two decimal digits.
                Result *= 100;
                Result += val1 * 10 + val2;
            }
            return Result;
        }

        /***********************************************************<C# FUNCTION DECLARATION>

        DESCRIPTION:
        ------------
        This auxiliary function converted a lenght info in a numeric ZVT value.

        ***********************************************************<C# FUNCTION DECLARATION>*/

        public static int LLV2int(byte[] ByteArray, int Offset, int Length)
        {
            // Each byte must be F0 to F9 and adds one decimal digit, e.g. F2 F0 F5 gives 205.
            // Length 1 returns the raw byte without this check. Any other byte gives 0.
            int Result = 0;

            if (Length == 0)
                return 0; // Return with failure
            else if (Length == 1)
                return ByteArray[Offset];

            byte val1, val2, val;

            for (int i = 0; i < Length; i++)
            {
                val = ByteArray[i + Offset];
                val1 = (byte)(val & 0xF0);
                val2 = (byte)(val & 0x0F);
                if (val1 != 0xF0 || val2 > 9)
                    return 0; // Return with failure

                Result *= 10;
                Result += val2;
            }
            return Result;
        }
    }
}
