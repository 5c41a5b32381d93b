/*
 * Checks LifxPacket against the LIFX LAN layout. toBytes writes a 36-byte header before the
 * payload, and parse rebuilds a packet only from a whole, well-formed datagram.
 */
using System.Linq;
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class LifxPacketTests
    {
        [Fact]
        public void ToBytesWritesTheHeader()
        {
            var tagged = new LifxPacket() { Type = LifxPacket.GetService, Source = 0x12345678, isTagged = true }.toBytes();
            // Bytes 0-1 hold the size 36, low byte first. Bytes 2-3 hold protocol 1024 with the
            // addressable bit, plus the tagged bit here. The source follows low byte first, then
            // an all-zero target.
            Assert.Equal(new byte[] { 36, 0, 0x00, 0x34, 0x78, 0x56, 0x34, 0x12, 0, 0, 0, 0, 0, 0 }, tagged.Take(14));
            Assert.Equal(new byte[] { 0, 0, 2, 0 }, new[] { tagged[22], tagged[23], tagged[32], tagged[33] });

            var targeted = new LifxPacket() { Type = LifxPacket.SetColor, Target = "D073D5012345", Sequence = 7, resRequired = true, Payload = new byte[13] }.toBytes();
            // 36 header bytes plus the 13-byte payload give 49, and the six target bytes come from
            // the hex serial.
            Assert.Equal(49, targeted.Length);
            Assert.Equal(new byte[] { 49, 0, 0x00, 0x14 }, targeted.Take(4));
            Assert.Equal(new byte[] { 0xD0, 0x73, 0xD5, 0x01, 0x23, 0x45 }, targeted.Skip(8).Take(6));
            // resRequired sets byte 22 to 1, sequence 7 goes to byte 23, and the SetColor type 102
            // is written low byte first.
            Assert.Equal(new byte[] { 1, 7, 0x66, 0 }, new[] { targeted[22], targeted[23], targeted[32], targeted[33] });
        }

        [Fact]
        public void ParseTakesOnlyAWholeLifxPacket()
        {
            var bytes = new LifxPacket() { Type = LifxPacket.LightState, Source = 9, Target = "D073D5012345", Sequence = 3, Payload = new byte[] { 1, 2, 3 } }.toBytes();
            var p = LifxPacket.parse(bytes, null);
            Assert.Equal(new object[] { LifxPacket.LightState, 9u, "D073D5012345", (byte)3, false }, new object[] { p.Type, p.Source, p.Target, p.Sequence, p.isTagged });
            Assert.Equal(new byte[] { 1, 2, 3 }, p.Payload);

            // 35 bytes is one short of the header, and a stated size of 40 exceeds the 39 bytes
            // present; each gives null.
            Assert.Null(LifxPacket.parse(bytes.Take(35).ToArray(), null));
            var protocol = (byte[])bytes.Clone();
            protocol[2] = 0x01;    // protocol 1025
            Assert.Null(LifxPacket.parse(protocol, null));
            var size = (byte[])bytes.Clone();
            size[0] = 40;          // more than the datagram holds
            Assert.Null(LifxPacket.parse(size, null));
        }
    }
}
