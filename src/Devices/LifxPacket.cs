namespace SOLNOTEC.Devices
{
    using System;
    using System.Net;
    using System.Text;

    /// <summary>
    /// LIFX LAN protocol 1024: 36-byte little-endian header (Frame: size, protocol
    /// + tagged, source; Addressing: target serial, reserved, Ack/Res flags,
    /// sequence; Protocol: type + reserved) followed by the type's payload.
    /// </summary>
    public class LifxPacket
    {
        /// <summary>
        /// Header: frame 0–7, addressing 8–23, protocol 24–35.
        /// </summary>
        public const int headerSize = 36;

        public const ushort GetService        = 0x0002;
        public const ushort StateService      = 0x0003;
        public const ushort GetHostFirmware   = 0x000E;
        public const ushort StateHostFirmware = 0x000F;
        public const ushort GetLabel          = 0x0017;
        public const ushort StateLabel        = 0x0019;
        public const ushort GetVersion        = 0x0020;
        public const ushort StateVersion      = 0x0021;
        public const ushort Acknowledgement   = 0x002D;
        public const ushort GetColor          = 0x0065;
        public const ushort SetColor          = 0x0066;
        public const ushort LightState        = 0x006B;
        public const ushort GetLightPower     = 0x0074;
        public const ushort SetLightPower     = 0x0075;
        public const ushort StateLightPower   = 0x0076;

        private ushort type;
        private UInt32 source;
        /// <summary>
        /// Empty means broadcast; serialBytes turns it into six zero bytes.
        /// </summary>
        private string target = string.Empty;   // 12 hex, uppercase, no separators
        private byte sequence;
        private bool tagged;                    // all-zero target is broadcast
        private bool responseRequired;          // ask for a state response
        private bool acknowledgementRequired;
        private byte[] payload = new byte[0];

        private IPEndPoint from;                // who sent it, when received

        public LifxPacket()
        {

        }

        /// <summary>
        /// LIFX message type.
        /// </summary>
        public ushort Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Client source identifier; echoed by every response to this client.
        /// </summary>
        public UInt32 Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary>
        /// Bulb serial; empty for a broadcast.
        /// </summary>
        public string Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// Per-bulb response correlator, 0-255.
        /// </summary>
        public byte Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// True when the frame is a broadcast.
        /// </summary>
        public bool isTagged
        {
            get { return tagged; }
            set { tagged = value; }
        }

        /// <summary>
        /// True when the bulb should send a state response.
        /// </summary>
        public bool resRequired
        {
            get { return responseRequired; }
            set { responseRequired = value; }
        }

        /// <summary>
        /// True when the bulb should send an acknowledgement.
        /// </summary>
        public bool ackRequired
        {
            get { return acknowledgementRequired; }
            set { acknowledgementRequired = value; }
        }

        /// <summary>
        /// The little-endian payload following the 36-byte header.
        /// </summary>
        public byte[] Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        /// <summary>
        /// Address a response datagram was received from.
        /// </summary>
        public IPEndPoint From
        {
            get { return from; }
            set { from = value; }
        }

        public override string ToString()
        {
            return string.Format(
                "{0} target:{1} seq:{2} bytes:{3}{4}",
                type,
                target == string.Empty ? "broadcast" : target,
                sequence, payload.Length,
                from == null ? string.Empty : string.Format(" from:{0}", from));
        }

        #region Packet

        /// <summary>
        /// Serialize the header and payload, little-endian.
        /// </summary>
        public byte[] toBytes()
        {
            var body = payload ?? new byte[0];
            var b    = new byte[headerSize + body.Length];

            // Frame
            putU16(b, 0, (ushort)b.Length);
            // 0x1400 is protocol 1024 (0x400) with the addressable bit 0x1000; 0x2000 adds tagged.
            putU16(b, 2, (ushort)(0x1400 | (isTagged ? 0x2000 : 0)));          // protocol 1024, addressable [+ tagged]
            putU32(b, 4, Source);

            // Frame Addressing
            Array.Copy(serialBytes(Target), 0, b, 8, 6);
            // Bit 0 requests a state response, bit 1 an acknowledgement.
            b[22] = (byte)((resRequired ? 0x01 : 0) | (ackRequired ? 0x02 : 0));
            b[23] = Sequence;

            // Protocol Header
            putU16(b, 32, Type);

            Array.Copy(body, 0, b, headerSize, body.Length);
            return b;
        }

        public static void putU16(byte[] b, int at, ushort v)
        {
            b[at]     = (byte)v;
            b[at + 1] = (byte)(v >> 8);
        }

        public static void putU32(byte[] b, int at, UInt32 v)
        {
            b[at]     = (byte)v;
            b[at + 1] = (byte)(v >> 8);
            b[at + 2] = (byte)(v >> 16);
            b[at + 3] = (byte)(v >> 24);
        }

        /// <summary>
        /// 12-hex serial to its 6 bytes; all zeros (broadcast) for anything else.
        /// </summary>
        public static byte[] serialBytes(string serial)
        {
            var b = new byte[6];

            // Dashes are removed, so "D0-73-D5-01-23-45" parses; colons do not.
            var s = (serial ?? string.Empty).Replace("-", string.Empty);
            if (s.Length != 12)
                return b;

            for (int i = 0; i < 6; i++)
                if (!byte.TryParse(s.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out b[i]))
                    return new byte[6];
            return b;
        }

        /// <summary>
        /// Parse a received datagram; null unless it is a valid LIFX packet.
        /// </summary>
        public static LifxPacket parse(byte[] d, IPEndPoint from)
        {
            if (d == null || d.Length < headerSize)
                return null;

            int size   = getU16(d, 0);
            int proto  = getU16(d, 2);
            // The low 12 bits must be 1024; a size bigger than the datagram or smaller than the
            // header is rejected.
            if ((proto & 0x0FFF) != 0x0400 || size < headerSize || size > d.Length)
                return null;                                    // not LIFX protocol 1024

            var p = new LifxPacket()
            {
                Source      = getU32(d, 4),
                Target      = serialHex(d, 8),
                isTagged    = (proto & 0x2000) != 0,
                resRequired = (d[22] & 0x01) != 0,
                ackRequired = (d[22] & 0x02) != 0,
                Sequence    = d[23],
                Type        = getU16(d, 32),
                Payload     = new byte[size - headerSize],
                From        = from
            };

            Array.Copy(d, headerSize, p.Payload, 0, p.Payload.Length);
            return p;
        }

        public static ushort getU16(byte[] b, int at)
        {
            return (ushort)(b[at] | (b[at + 1] << 8));
        }

        public static UInt32 getU32(byte[] b, int at)
        {
            return (UInt32)(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16) | (b[at + 3] << 24));
        }

        /// <summary>
        /// Read an unsigned 16-bit value from the payload.
        /// </summary>
        public ushort u16(int at)
        {
            // A short payload reads as 0, which the callers treat as absent.
            return payload.Length < at + 2 ? (ushort)0 : getU16(payload, at);
        }

        /// <summary>
        /// Read an unsigned 32-bit value from the payload.
        /// </summary>
        public UInt32 u32(int at)
        {
            return payload.Length < at + 4 ? (UInt32)0 : getU32(payload, at);
        }

        /// <summary>
        /// Read a NUL-terminated string from the payload.
        /// </summary>
        public string text(int at, int length)
        {
            if (payload.Length < at + length)
                return string.Empty;

            int n = at;
            // Stops at the first NUL; with no NUL all length bytes are decoded.
            while (n < at + length && payload[n] != 0)
                n++;

            return Encoding.UTF8.GetString(payload, at, n - at).Trim();
        }

        private static string serialHex(byte[] d, int at)
        {
            var hex = new StringBuilder();
            var broadcast = true;
            for (int i = 0; i < 6; i++)
            {
                hex.Append(d[at + i].ToString("X2"));
                if (d[at + i] != 0)
                    broadcast = false;
            }                                       // an all-zero serial is a broadcast

            // An all-zero serial becomes empty, matching the broadcast Target that dequeued skips.
            return broadcast ? string.Empty : hex.ToString();
        }

        #endregion
    }
}
