namespace SOLNOTEC.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.Support;

    /// <summary>
    /// LIFX LAN platform driver. Discovery, status polling and all command
    /// traffic are broadcast/direct LAN messages.
    /// </summary>
    public class SOLNOTECLifx : SOLNOTECBaseActions
    {
        public const int lanPort = 56700;

        private readonly SOLNOTECPolling polling = new SOLNOTECPolling();
        /// <summary>
        /// Starts at 2 so the id is never 0 or 1; every response echoes it, and datagram drops
        /// anything whose Source differs.
        /// </summary>
        private readonly UInt32 source = (UInt32)new Random().Next(2, Int32.MaxValue);
        /// <summary>
        /// Guards lifxLights and unicast; the receive queue thread, polling and callers all reach
        /// both.
        /// </summary>
        private readonly object lights = new object();

        private SOLNOTECUdp rx;

        /// <summary>
        /// Received packets, processed on the queue's own thread.
        /// </summary>
        private PCQueue<LifxPacket> queue = null;

        private readonly List<LifxLight> lifxLights = new List<LifxLight>();

        private bool isRunning = false;

        private int discoverSeconds  = 3;    // how long discovery listens per link
        private int missedMax        = 3;    // missed polls before a bulb goes unavailable
        private List<string> unicast = new List<string>();   // directly targeted LAN addresses

        /// <summary>
        /// A snapshot of the discovered bulbs.
        /// </summary>
        public List<LifxLight> Lights
        {
            // Returns a copy, so callers may enumerate while the queue thread adds lights.
            get { lock (lights) { return lifxLights.ToList(); } }
        }

        /// <summary>
        /// How long each discovery window listens for responding bulbs, in seconds.
        /// </summary>
        public int discoverySeconds
        {
            get { return discoverSeconds; }
            set { discoverSeconds = value; }
        }

        /// <summary>
        /// Missed polls before a bulb is marked unavailable.
        /// </summary>
        public int missedPolls
        {
            get { return missedMax; }
            set { missedMax = value; }
        }

        /// <summary>
        /// True while the discovery/receive socket is open.
        /// </summary>
        public bool isListening
        {
            get { return rx != null && rx.IsRunning; }
        }

        public SOLNOTECLifx() { polling.onTimedout = Poll; }

        public override void Dispose()
        {
            onConsole?.Invoke("SOLNOTECLifx.Dispose");
            try { polling.Dispose(); Disconnect(); }
            catch (Exception e) { onException?.Invoke("SOLNOTECLifx.Dispose", e); }
        }

        /// <summary>
        /// Console sink; also distributed to the polling mechanism, transport,
        /// and every discovered light.
        /// </summary>
        public void setConsole(Action<string> console)
        {
            onConsole = console;
            onConsole?.Invoke("SOLNOTECLifx.setConsole");
            polling.onConsole = console;
            if (rx != null)
                rx.onConsole = console;
            lock (lights)
                foreach (var light in lifxLights)
                    light.onConsole = console;
        }

        #region Link/Refresh, Connect/Disconnect, Polling

        /// <summary>
        /// Wake the receive pipeline, broadcast a discovery window, register every
        /// responder as a light, resolve versions, then start polling.
        /// </summary>
        /// <param name="addresses">Optional direct LAN targets (unicast).</param>
        public void Link(IEnumerable<string> addresses = null)
        {
            onConsole?.Invoke("SOLNOTECLifx.Link");
            try
            {
                onBegin?.Invoke();

                // Null entries become empty and are dropped; duplicates collapse, so each address
                // is sent one discovery per window.
                var addrs = (addresses ?? new string[0]).Select(a => (a ?? "").Trim()).Where(a => a.Length > 0).Distinct().ToList();
                foreach (var bad in addrs.Where(a => !isValidIP(a)))
                {
                    onConsole?.Invoke("SOLNOTECLifx.Link invalid IP address '" + bad + "'; skipping.");
                    onInvalidIP?.Invoke();
                }

                // Only parsable addresses are kept, so sendDiscovery can call IPAddress.Parse on
                // them without a check.
                lock (lights)
                    unicast = addrs.Where(isValidIP).ToList();

                // Without an open socket nothing can be sent or received, so linking stops here;
                // onEnd still fires from the finally.
                if (!listen())
                    return;

                sendDiscovery();

                // Allow bulbs to respond to the discovery window.
                Thread.Sleep(Math.Max(1, discoverySeconds) * 1000);

                // Versions arrive asynchronously, so request anything not yet known.
                foreach (var light in Lights.Where(l => !l.hasVersion))
                    requestVersion(light);

                // Allow the version responses to land.
                Thread.Sleep(1000);

                List<LifxLight> added;
                lock (lights)
                {
                    // Only the first successful Link registers lights in bulk; later calls leave
                    // registration to publishLight as state arrives.
                    added = isRunning ? new List<LifxLight>() : lifxLights.Where(l => l.isLight).ToList();
                    isRunning = true;
                }

                foreach (var light in added)
                    add(light);

                // Counts lights from all links, so this fires only when none are known at all.
                if (Lights.Count(l => l.isLight) == 0)
                    onError?.Invoke("SOLNOTECLifx.Link success but no lights found.");

                // Polls no faster than every 30 seconds even when pollingSeconds is smaller.
                polling.Start(Math.Max(30, pollingSeconds));
            }
            catch (Exception e) { onException?.Invoke("SOLNOTECLifx.Link", e); }
            finally { onEnd?.Invoke(); }
        }

        private static bool isValidIP(string s)
        {
            IPAddress ip;
            return IPAddress.TryParse(s, out ip);
        }

        private bool listen()
        {
            onConsole?.Invoke("LIFX.listen");
            // A second Link reuses the open socket and queue rather than rebuilding them.
            if (isListening)
                return true;

            // Clears any half-open socket or queue before new ones are made.
            Disconnect();

            // The queue has its own thread, so the UDP receive callback never
            // runs discovery or state update work.
            queue = new PCQueue<LifxPacket>("LIFX", ThreadPriority.Normal, 100);
            queue.onDequeued = dequeued;

            // Bound to the broadcast address with port 0; sends go out on this same socket, so
            // replies come back here.
            rx = new SOLNOTECUdp(IPAddress.Broadcast.ToString(), 0, false, false, true, true);
            rx.onConsole   = onConsole;
            rx.onException = onException;
            rx.traceRx     = false;
            rx.onDataBytes = datagram;
            rx.Start();

            if (isListening)
                return true;

            onError?.Invoke("LIFX.listen Read socket not listening.");
            return false;
        }

        private void datagram(IPEndPoint from, byte[] data)
        {
            onConsole?.Invoke("LIFX.datagram from:" + from + " length:" + (data == null ? "null" : data.Length.ToString()));

            // Only schedules queue work; discovery/state processing does
            // not run on the UDP receive path.
            var packet = LifxPacket.parse(data, from);
            // Responses to other clients on the LAN carry their own source and are ignored.
            if (packet == null || packet.Source != source)
                return; // not ours, or not a valid LIFX packet

            queue?.TryEnqueue(packet);
        }

        private void Disconnect()
        {
            onConsole?.Invoke("LIFX.Disconnect");

            // rx is cleared before Stop, so a concurrent send sees null and returns instead of
            // using a closing socket.
            var socket = rx;
            rx = null;
            if (socket != null)
            {
                // Detached first so no datagram reaches a queue about to be disposed.
                socket.onDataBytes = null;
                socket.Stop();
                socket.Dispose();
            }

            queue?.Dispose();
            queue = null;
        }

        /// <summary>
        /// Force an immediate poll cycle outside the polling mechanism.
        /// </summary>
        public void Refresh()
        {
            onConsole?.Invoke("SOLNOTECLifx.Refresh");
            polling.PollNow();
        }

        private void Poll()
        {
            onConsole?.Invoke("LIFX.Poll");
            try
            {
                // Each poll also rediscovers, which picks up new bulbs and address changes.
                sendDiscovery();

                foreach (var light in Lights.Where(l => l.isLight))
                {
                    // Uses the count from before this poll's increment: with missedPolls 3, the
                    // fourth unanswered poll marks the bulb unavailable.
                    if (light.missedCount >= missedPolls && light.isAvailable)
                    {
                        light.isAvailable = false;
                        update(light);
                    }

                    // A bulb without product or state keeps being asked for both, and is not
                    // counted as missing meanwhile.
                    if (!light.isReady)
                        requestVersion(light);
                    else
                    {
                        // Count a miss preemptively; the state response resets it.
                        light.missedCount++;
                        light.send(LifxPacket.GetColor, null);
                    }
                }
            }
            catch (Exception e) { onException?.Invoke("LIFX.Poll", e); }
        }

        private void requestVersion(LifxLight light)
        {
            onConsole?.Invoke("LIFX.requestVersion " + light.ID);
            // Product is fetched once; firmware and color are asked for each time, because isReady
            // also needs state.
            if (!light.hasVersion)
                light.send(LifxPacket.GetVersion, null);
            light.send(LifxPacket.GetHostFirmware, null);
            light.send(LifxPacket.GetColor, null);
        }

        #endregion

        #region LIFX bridging

        internal void add(LifxLight light)
        {
            onConsole?.Invoke("SOLNOTECLifx.add " + light);

            // Tested and set under the lock before onAdd, so Link and publishLight on the queue
            // thread never both add one bulb, and later changes go out as updates.
            lock (lights)
            {
                if (light.isRegistered)
                    return;
                light.isRegistered = true;
            }
            onAdd?.Invoke(light);
        }

        internal void update(LifxLight light)
        {
            onConsole?.Invoke("SOLNOTECLifx.update " + light);
            onUpdate?.Invoke(light);
        }

        private void sendDiscovery()
        {
            onConsole?.Invoke("LIFX.sendDiscovery");
            var packet = new LifxPacket() { Type = LifxPacket.GetService, Source = source, isTagged = true };
            var bytes = packet.toBytes();

            // Directly targeted bulbs may live outside the interface broadcast routes.
            List<string> targets;
            lock (lights)
                targets = unicast.ToList();

            // Sent both to every interface broadcast target and to each unicast address.
            foreach (var target in SOLNOTECUdp.broadcastTargets(lanPort, onConsole, onException))
                send(bytes, target);

            foreach (var address in targets)
                send(bytes, new IPEndPoint(IPAddress.Parse(address), lanPort));
        }

        internal void send(LifxLight light, ushort type, byte[] payload, byte sequence)
        {
            IPAddress ip;
            // A light whose address is empty or unparsable cannot be sent to; the command is
            // dropped.
            if (!IPAddress.TryParse(light.Address, out ip))
            {
                onConsole?.Invoke("SOLNOTECLifx.send " + light.ID + " one shot: unresolved address.");
                return;
            }

            var packet = new LifxPacket()
            {
                Type     = type,
                Source   = source,
                Target   = light.ID,
                Sequence = sequence,
                Payload  = payload ?? new byte[0],
            };

            send(packet.toBytes(), new IPEndPoint(ip, light.Port));
        }

        /// <summary>
        /// Send an arbitrary packet to a LAN address. A discovered bulb is
        /// targeted; any other address gets a tagged packet.
        /// </summary>
        /// <param name="address">LAN address of the target.</param>
        /// <param name="type">LIFX message type.</param>
        /// <param name="payloadHex">Payload bytes as hex text; optional.</param>
        public void Command(string address, ushort type, string payloadHex = "")
        {
            onConsole?.Invoke("SOLNOTECLifx.Command " + address + " type:" + type + " payload:" + (payloadHex ?? ""));

            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip))
                return;

            // Odd-length hex loses its last digit; a non-hex pair throws FormatException, which
            // this method does not catch.
            var hex = (payloadHex ?? string.Empty).Replace(" ", string.Empty);
            var payload = new byte[hex.Length / 2];
            for (int i = 0; i < payload.Length; i++)
                payload[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);

            // A discovered bulb takes a directed packet; anything else is tagged.
            var light = Lights.FirstOrDefault(l => String.Compare(l.Address, address, true) == 0);
            var packet = new LifxPacket()
            {
                Type    = type,
                Source  = source,
                Target  = light == null ? string.Empty : light.ID,
                isTagged = light == null,
                Payload = payload
            };

            // Sent to the standard LAN port, not the port the bulb advertised.
            send(packet.toBytes(), new IPEndPoint(ip, lanPort));
        }

        private void send(byte[] bytes, IPEndPoint to)
        {
            // Offset 32 holds the message type in the header.
            onConsole?.Invoke("LIFX.send to:" + to + " length:" + bytes.Length + " type:" + LifxPacket.getU16(bytes, 32));
            try
            {
                var socket = rx;
                if (socket == null)
                    return;
                socket.Send(bytes, to);
            }
            catch (Exception e) { onException?.Invoke("SOLNOTECLifx.send " + to, e); }
        }

        #endregion

        #region UDP processing

        private void dequeued(LifxPacket packet)
        {
            onConsole?.Invoke("LIFX.dequeued " + packet);
            try
            {
                // Responses with an all-zero target carry no bulb serial and cannot be matched.
                if (packet.Target == string.Empty)
                    return;

                // Discovery responses are handled before the lookup, because they are what create
                // unknown lights.
                if (packet.Type == LifxPacket.StateService)
                {
                    process(packet);
                    return;
                }

                LifxLight light;
                lock (lights)
                    light = lifxLights.FirstOrDefault(l => l.ID == packet.Target);
                if (light == null)
                    return;     // unsolicited status from an unknown bulb

                switch (packet.Type)
                {
                    case LifxPacket.StateVersion:       // product and version known
                        // Product id sits at payload offset 4, after the vendor field.
                        light.updateProduct(LifxProduct.find((int)packet.u32(4)));
                        break;
                    case LifxPacket.StateHostFirmware:  // firmware version
                        // Offset 16 is read as minor and 18 as major.
                        light.updateVersion(packet.u16(18), packet.u16(16));
                        break;
                    case LifxPacket.LightState:         // hue, saturation, brightness, kelvin, power, label
                        // Only a full LightState proves the bulb is alive; a power-only reply does
                        // not reset the miss count.
                        light.missedCount = 0;
                        light.isAvailable = true;
                        light.updateTelemetry(packet);
                        break;
                    case LifxPacket.StateLightPower:    // power only
                        light.updateLightPower(packet);
                        break;
                    default:
                        // Unhandled types skip publishing, so clients are not notified for
                        // nothing.
                        return;
                }

                publishLight(light);
            }
            catch (Exception e) { onException?.Invoke("LIFX.dequeued", e); }
        }

        private void publishLight(LifxLight light)
        {
            onConsole?.Invoke("LIFX.publishLight ID:" + light.ID + " isReady:" + light.isReady);

            // Nothing is published before the first Link finishes, or for a bulb lacking product
            // or state, or for a non-light product.
            if (!isRunning || !light.isReady || !light.isLight)
                return;     // "lights" only

            if (!light.isRegistered)
                add(light);
            else
                update(light);
        }

        /// <summary>
        /// A discovery response carries the responder's unicast UDP port.
        /// </summary>
        private void process(LifxPacket packet)
        {
            var ip = packet.From?.Address.ToString() ?? string.Empty;
            // Payload byte 0 is the service, bytes 1–4 the port; u32 gives 0 when the payload is
            // short.
            var port = (int)packet.u32(1);

            onConsole?.Invoke("LIFX.process ID:" + packet.Target + " IP:" + ip + " " + (packet.Payload.Length == 0 ? 0 : packet.Payload[0]) + " Port:" + port);

            // A short payload or a service other than 1 is logged but creates no light.
            if (packet.Payload.Length < 5 || packet.Payload[0] != 1)
                return;     // only the UDP service (1) is addressable here

            LifxLight light;
            var added = false;

            lock (lights)
            {
                light = lifxLights.FirstOrDefault(l => l.ID == packet.Target);
                if (light == null)
                {
                    light = new LifxLight(this, packet.Target, ip) { onConsole = onConsole, onException = onException };
                    lifxLights.Add(light);
                    added = true;
                }
                else
                    light.Address = ip;     // DHCP may move a bulb; keep it current
            }

            // A zero port leaves the default 56700.
            if (port > 0)
                light.updatePort(port);

            // Only new lights are queried here; existing ones are queried by Poll.
            if (added)
                requestVersion(light);      // light is "added" on its version
        }

        #endregion
    }
}
