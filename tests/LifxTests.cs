using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.Support;
using Stubs.Lifx;
using Xunit;

// The bulbs all answer on the LAN port, and the flag files are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTEC.Tests
{
    /// <summary>
    /// The driver as a host uses it, against stand-in bulbs on the private LAN of stubs/lan.
    /// </summary>
    public class LifxTests : IDisposable
    {
        private const string colour = "D073D5000001", white = "D073D5000002";
        private readonly Stack<IDisposable> owned = new Stack<IDisposable>();

        public LifxTests()
        {
            var targets = SOLNOTECUdp.broadcastTargets(SOLNOTECLifx.lanPort, null, null);
            Assert.True(targets.Count == 1 && targets[0].Address.ToString() == "10.99.0.255",
                "The LIFX tests broadcast: run them inside stubs/lan, whose only LAN is 10.99.0.1/24.");
        }

        public void Dispose()
        {
            while (owned.Count > 0)
                owned.Pop().Dispose();
        }

        private LifxBulbs bulbs(string address = "0.0.0.0")
        {
            // Each spec is serial:product:firmware:label; product 123 comes out as a colour bulb
            // and 126 as a white-to-warm one.
            var b = new LifxBulbs(address, SOLNOTECLifx.lanPort, new[] { colour + ":123:3.70:Colour", white + ":126:3.70:White" });
            owned.Push(b);
            return b;
        }

        private SOLNOTECLifx linked(IEnumerable<string> addresses = null)
        {
            // One second of discovery keeps Link short, and Lights is already filled when Link
            // returns.
            var d = new SOLNOTECLifx() { discoverySeconds = 1 };
            owned.Push(d);
            d.Link(addresses);
            return d;
        }

        private static LifxLight light(SOLNOTECLifx d, string id)
        {
            // Single fails if the id matches no light or more than one.
            return d.Lights.Single(l => l.ID == id);
        }

        private static void eventually(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "the condition did not come true");
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void LinkFindsAColourAndAWhiteBulbByBroadcast()
        {
            bulbs();
            var added = new List<SOLNOTECLightDevice>();
            var d = new SOLNOTECLifx() { discoverySeconds = 1, onAdd = added.Add };
            owned.Push(d);
            d.Link();

            // onAdd fires once per bulb found, in reply order, hence the sort.
            Assert.Equal(new[] { colour, white }, added.Select(l => l.ID).OrderBy(id => id));
            var c = light(d, colour);
            Assert.Equal(new object[] { "LIFX Color US", "3.70", "Colour", "10.99.0.1", true, true, 1500.0, 9000.0 },
                new object[] { c.Model, c.FirmwareVersion, c.Name, c.Address, c.isAvailable, c.isColor, c.cct.min, c.cct.max });
            var w = light(d, white);
            Assert.Equal(new object[] { "LIFX White to Warm Intl", "3.70", "White", false, true, SOLNOTECLightMode.cct },
                new object[] { w.Model, w.FirmwareVersion, w.Name, w.isColor, w.isCCT, w.Mode });
        }

        [Fact]
        public void LinkReachesAnAddressedBulbAndSkipsAnInvalidAddress()
        {
            bulbs("127.0.0.1");
            int invalid = 0;
            var d = new SOLNOTECLifx() { discoverySeconds = 1, onInvalidIP = () => invalid++ };
            owned.Push(d);
            d.Link(new[] { "not-an-address", "127.0.0.1" });

            Assert.Equal(1, invalid);
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.1" }, d.Lights.Select(l => l.Address));
        }

        [Fact]
        public void LinkWithNoBulbCallsOnError()
        {
            string error = null;
            var d = new SOLNOTECLifx() { discoverySeconds = 1, onError = e => error = e };
            owned.Push(d);
            d.Link();

            Assert.Contains("no lights found", error);
            Assert.Empty(d.Lights);
        }

        [Fact]
        public void ControlCommandsChangeTheBulb()
        {
            var b = bulbs();
            var d = linked();
            var c = light(d, colour);
            var bc = b[colour];

            c.setOn();
            eventually(() => bc.Power == 65535);
            c.setOff();
            eventually(() => bc.Power == 0);
            c.setToggle();
            eventually(() => bc.Power == 65535);
            c.I = 0.5;
            c.setI();
            // Half of 65535 is 32767.5, which the driver sends as 32768.
            eventually(() => bc.Brightness == 32768);
            c.I = 0;
            c.setI();
            // Intensity zero turns the bulb off rather than only dimming it.
            eventually(() => bc.Power == 0);

            c.H = 120; c.S = 1; c.I = 1;
            c.setHSV();
            // Hue 120 of 360 degrees is a third of the 16-bit scale: 21845.
            eventually(() => bc.Hue == 21845 && bc.Saturation == 65535 && bc.Brightness == 65535 && bc.Power == 65535);
            c.T = 20000;
            c.setT();
            // 20000 K is clamped to the colour bulb's 9000 maximum, which is also written back to
            // T, and saturation is cleared.
            eventually(() => bc.Kelvin == 9000 && bc.Saturation == 0);
            Assert.Equal(9000, c.T);
            c.R = 0; c.G = 0; c.B = 255;
            c.setRGB();
            // Pure blue is hue 240, two thirds of the scale: 43690.
            eventually(() => bc.Hue == 43690 && bc.Saturation == 65535);

            var w = light(d, white);
            var bw = b[white];
            w.H = 120; w.S = 1; w.I = 0.5; w.T = 4000;
            w.setHSV();
            eventually(() => bw.Kelvin == 4000 && bw.Brightness == 32768 && bw.Power == 65535);
            // On a white bulb, setHSV leaves hue and saturation at zero and sends only brightness
            // and kelvin.
            Assert.Equal(0, bw.Hue + bw.Saturation);
        }

        [Fact]
        public void RefreshReportsTheBulbsNewLabelAndPower()
        {
            var b = bulbs();
            var d = linked();
            var seen = new List<string>();
            // onUpdate may run on the driver's own thread, so both sides lock the list.
            d.onUpdate = l => { lock (seen) seen.Add(l.ID + " " + l.Name + " " + l.isOn); };
            b[colour].Label = "Porch";
            b[colour].Power = 65535;

            d.Refresh();

            eventually(() => { lock (seen) return seen.Contains(colour + " Porch True"); });
        }

        [Fact]
        public void ABulbThatStopsAnsweringBecomesUnavailable()
        {
            var b = bulbs();
            var d = linked();
            SOLNOTECLightDevice lost = null;
            d.onUpdate = l => { if (!l.isAvailable) lost = l; };
            var c = light(d, colour);
            b[colour].Unplugged = true;

            // missedPolls unanswered polls leave the light available. The next Refresh marks it
            // unavailable before returning and reports that same object, while the answering white
            // bulb stays available.
            for (int i = 0; i < d.missedPolls; i++)
            {
                d.Refresh();
                Thread.Sleep(100);
            }
            Assert.True(c.isAvailable);
            d.Refresh();

            Assert.False(c.isAvailable);
            Assert.Same(c, lost);
            Assert.True(light(d, white).isAvailable);
        }

        [Fact]
        public void CommandReachesTheBulbs()
        {
            var b = bulbs();
            var d = linked();

            // An address of no known light gets a tagged packet, which every bulb takes.
            d.Command("127.0.0.1", LifxPacket.SetLightPower, "FFFF 0000 0000");

            // The first hex word of the payload, FFFF, is the power level both bulbs now show.
            eventually(() => b[colour].Power == 65535 && b[white].Power == 65535);
        }
    }
}
