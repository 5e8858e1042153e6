/*
 * Tests reading the receipt number from a ZVT status-information packet, with and without a
 * leading DLE STX, and checks that malformed or missing packets give 0 instead of throwing.
 */
using wellatra;
using Xunit;

namespace Tests.Wellatra
{
    public class PtDeviceTests
    {
        [Fact]
        public void ReadsTheReceiptNumberOfTheTestPrintStatusPacket()
        {
            // GetByteArray supplies a sample packet whose receipt number is 469.
            Assert.Equal(469, PtDevice.GetZvtReceiptNumber(PtDevice.GetByteArray()));
        }

        [Fact]
        public void FindsAReceiptNumberThatIsTheLastField()
        {
            // DLE STX, 04 0F status information, length 5: result code 27 00, receipt number 87 01 23
            byte[] packet = { 0x10, 0x02, 0x04, 0x0F, 0x05, 0x27, 0x00, 0x87, 0x01, 0x23 };
            // The receipt number bytes 01 23 are read as BCD, giving 123 rather than 0x0123 = 291,
            // and they are found even as the packet's last field.
            Assert.Equal(123, PtDevice.GetZvtReceiptNumber(packet));
            // Passing false means the packet starts directly at the 04 0F command, without the DLE
            // STX prefix.
            Assert.Equal(123, PtDevice.GetZvtReceiptNumber(new byte[] { 0x04, 0x0F, 0x05, 0x27, 0x00, 0x87, 0x01, 0x23 }, false));
        }

        [Fact]
        public void RejectsMalformedPackets()
        {
            byte[] packet = PtDevice.GetByteArray();
            packet[0] = 0x00;                                   // no DLE
            Assert.Equal(0, PtDevice.GetZvtReceiptNumber(packet));

            packet = PtDevice.GetByteArray();
            packet[3] = 0x00;                                   // not a status information (04 0F)
            Assert.Equal(0, PtDevice.GetZvtReceiptNumber(packet));

            packet = PtDevice.GetByteArray();
            packet[8] = 0x6C;                                   // result code 27 6C: not a success
            Assert.Equal(0, PtDevice.GetZvtReceiptNumber(packet));

            // A packet cut off after three bytes and a null packet both yield 0.
            Assert.Equal(0, PtDevice.GetZvtReceiptNumber(new byte[] { 0x10, 0x02, 0x04 }));
            Assert.Equal(0, PtDevice.GetZvtReceiptNumber(null));
        }
    }
}
