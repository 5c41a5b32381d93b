// Stand-in LIFX bulbs: LIFX bulbs are devices that can't be had here. This plays any number of
// bulbs on one UDP socket and answers the LIFX LAN packets the driver sends, as a bulb does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SOLNOTEC.Devices;

namespace Stubs.Lifx
{
    /// <summary>
    /// One bulb's identity and state, in the protocol's units; a test may read and set it.
    /// </summary>
    public class LifxBulb
    {
        public string Serial;
        public int Product, Major, Minor;
        public string Label;
        public ushort Hue, Saturation, Brightness = 65535, Kelvin = 3500, Power;
        /// <summary>
        /// An unplugged bulb answers nothing.
        /// </summary>
        public bool Unplugged;

        /// <summary>
        /// SERIAL:PRODUCT:MAJOR.MINOR:LABEL
        /// </summary>
        public static LifxBulb parse(string spec)
        {
            var parts = spec.Split(new[] { ':' }, 4);
            var version = parts[2].Split('.');
            return new LifxBulb
            {
                Serial = parts[0].ToUpperInvariant(),
                Product = int.Parse(parts[1]),
                Major = int.Parse(version[0]),
                Minor = int.Parse(version[1]),
                Label = parts.Length > 3 ? parts[3] : string.Empty,
            };
        }

        public override string ToString()
        {
            return string.Format("{0} \"{1}\" product:{2} firmware:{3}.{4} power:{5} hue:{6} saturation:{7} brightness:{8} kelvin:{9}{10}",
                Serial, Label, Product, Major, Minor, Power, Hue, Saturation, Brightness, Kelvin, Unplugged ? " unplugged" : string.Empty);
        }
    }

    /// <summary>
    /// The bulbs on one socket; replies echo source and sequence and go back to the sender.
    /// </summary>
    public class LifxBulbs : IDisposable
    {
        public readonly List<LifxBulb> Bulbs;

        private readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private readonly int port;

        public LifxBulbs(string address, int port, IEnumerable<string> specs)
        {
            Bulbs = specs.Select(LifxBulb.parse).ToList();
            socket.Bind(new IPEndPoint(IPAddress.Parse(address), port));
            this.port = ((IPEndPoint)socket.LocalEndPoint).Port;
            new Thread(receive) { Name = "LifxBulbs", IsBackground = true }.Start();
        }

        public LifxBulb this[string serial]
        {
            get { return Bulbs.First(b => b.Serial == serial); }
        }

        public void Dispose()
        {
            socket.Dispose();
        }

        private void receive()
        {
            var buffer = new byte[65536];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try { n = socket.ReceiveFrom(buffer, ref from); }
                catch (Exception) { return; }     // disposed

                var packet = LifxPacket.parse(buffer.Take(n).ToArray(), (IPEndPoint)from);
                if (packet == null)
                    continue;
                foreach (var bulb in Bulbs.Where(b => packet.isTagged || b.Serial == packet.Target))
                    lock (bulb)
                        if (!bulb.Unplugged)
                            handle(bulb, packet);
            }
        }

        private void handle(LifxBulb bulb, LifxPacket packet)
        {
            ushort reply = 0;
            byte[] payload = null;
            switch (packet.Type)
            {
                case LifxPacket.GetService:
                    reply = LifxPacket.StateService;
                    payload = new byte[5];
                    payload[0] = 1;     // UDP
                    LifxPacket.putU32(payload, 1, (uint)port);
                    break;
                case LifxPacket.GetVersion:
                    reply = LifxPacket.StateVersion;
                    payload = new byte[12];
                    LifxPacket.putU32(payload, 0, 1);     // vendor LIFX
                    LifxPacket.putU32(payload, 4, (uint)bulb.Product);
                    break;
                case LifxPacket.GetHostFirmware:
                    reply = LifxPacket.StateHostFirmware;
                    payload = new byte[20];
                    LifxPacket.putU16(payload, 16, (ushort)bulb.Minor);
                    LifxPacket.putU16(payload, 18, (ushort)bulb.Major);
                    break;
                case LifxPacket.SetColor:
                    bulb.Hue = packet.u16(1);
                    bulb.Saturation = packet.u16(3);
                    bulb.Brightness = packet.u16(5);
                    bulb.Kelvin = packet.u16(7);
                    if (packet.resRequired)
                        goto case LifxPacket.GetColor;
                    break;
                case LifxPacket.GetColor:
                    reply = LifxPacket.LightState;
                    payload = new byte[52];
                    LifxPacket.putU16(payload, 0, bulb.Hue);
                    LifxPacket.putU16(payload, 2, bulb.Saturation);
                    LifxPacket.putU16(payload, 4, bulb.Brightness);
                    LifxPacket.putU16(payload, 6, bulb.Kelvin);
                    LifxPacket.putU16(payload, 10, bulb.Power);
                    var label = System.Text.Encoding.UTF8.GetBytes(bulb.Label);
                    Array.Copy(label, 0, payload, 12, Math.Min(32, label.Length));
                    break;
                case LifxPacket.SetLightPower:
                    bulb.Power = packet.u16(0);
                    if (packet.resRequired)
                        goto case LifxPacket.GetLightPower;
                    break;
                case LifxPacket.GetLightPower:
                    reply = LifxPacket.StateLightPower;
                    payload = new byte[2];
                    LifxPacket.putU16(payload, 0, bulb.Power);
                    break;
                default:
                    Console.WriteLine("bulb " + bulb.Serial + ": type " + packet.Type + " not handled");
                    return;
            }

            Console.WriteLine("bulb " + packet + " -> " + bulb);
            if (reply == 0)
                return;
            var answer = new LifxPacket()
            {
                Type = reply,
                Source = packet.Source,
                Sequence = packet.Sequence,
                Target = bulb.Serial,
                Payload = payload,
            };
            socket.SendTo(answer.toBytes(), packet.From);
        }
    }
}
