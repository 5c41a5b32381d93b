using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// A UDP socket on a local port that sends datagrams and hands each one received from its
    /// peer to onDataBytes; a broadcast peer address takes datagrams from any sender.
    /// </summary>
    public class SOLNOTECUdp : IDisposable
    {
        public Action<string> onConsole = null;
        public Action<string, Exception> onException = null;
        public Action<IPEndPoint, byte[]> onDataBytes = null;
        public bool traceRx = false;

        private readonly IPAddress peer;
        private readonly int port;
        private readonly bool traceTx, reuseAddress, broadcast, receive;
        private Socket socket = null;

        public SOLNOTECUdp(string address, int port, bool traceTx, bool reuseAddress, bool broadcast, bool receive)
        {
            peer = IPAddress.Parse(address);
            this.port = port;
            this.traceTx = traceTx;
            this.reuseAddress = reuseAddress;
            this.broadcast = broadcast;
            this.receive = receive;
        }

        public bool IsRunning
        {
            get { return socket != null; }
        }

        public void Start()
        {
            onConsole?.Invoke("SOLNOTECUdp.Start port:" + port);
            if (IsRunning)
                return;

            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, reuseAddress);
                s.EnableBroadcast = broadcast;
                s.Bind(new IPEndPoint(IPAddress.Any, port));
                socket = s;
                if (receive)
                    new Thread(() => receiveLoop(s)) { Name = "SOLNOTECUdp", IsBackground = true }.Start();
            }
            catch (Exception e)
            {
                s.Dispose();
                onException?.Invoke("SOLNOTECUdp.Start", e);
            }
        }

        public void Stop()
        {
            onConsole?.Invoke("SOLNOTECUdp.Stop");
            var s = socket;
            socket = null;
            s?.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }

        public void Send(byte[] bytes, IPEndPoint to)
        {
            var s = socket;
            if (s == null)
                return;
            if (traceTx)
                onConsole?.Invoke("SOLNOTECUdp.Send to:" + to + " " + BitConverter.ToString(bytes));
            s.SendTo(bytes, to);
        }

        private void receiveLoop(Socket s)
        {
            var buffer = new byte[65536];
            while (socket == s)
            {
                try
                {
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    int n = s.ReceiveFrom(buffer, ref sender);
                    var from = (IPEndPoint)sender;
                    if (!peer.Equals(IPAddress.Broadcast) && !peer.Equals(from.Address))
                        continue;

                    var data = new byte[n];
                    Array.Copy(buffer, data, n);
                    if (traceRx)
                        onConsole?.Invoke("SOLNOTECUdp.Receive from:" + from + " " + BitConverter.ToString(data));
                    onDataBytes?.Invoke(from, data);
                }
                catch (Exception e)
                {
                    // Stop closes the socket under the receive; that ends the loop quietly.
                    if (socket == s)
                        onException?.Invoke("SOLNOTECUdp.receive", e);
                }
            }
        }

        /// <summary>
        /// The IPv4 broadcast address of every interface that is up and not loopback, as
        /// endpoints on the port.
        /// </summary>
        public static List<IPEndPoint> broadcastTargets(int port, Action<string> onConsole, Action<string, Exception> onException)
        {
            var targets = new List<IPEndPoint>();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                try
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;
                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (unicast.Address.AddressFamily != AddressFamily.InterNetwork)
                            continue;
                        var address = unicast.Address.GetAddressBytes();
                        var mask = unicast.IPv4Mask.GetAddressBytes();
                        for (int i = 0; i < address.Length; i++)
                            address[i] |= (byte)~mask[i];
                        var target = new IPEndPoint(new IPAddress(address), port);
                        onConsole?.Invoke("SOLNOTECUdp.broadcastTargets " + nic.Name + " " + target);
                        targets.Add(target);
                    }
                }
                catch (Exception e) { onException?.Invoke("SOLNOTECUdp.broadcastTargets " + nic.Name, e); }
            }
            return targets;
        }
    }
}
