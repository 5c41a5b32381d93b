// The example host. A Crestron control system program hosts this driver library; that host
// can't be had here, so this program does its part and no more: it creates the real classes,
// joins them, and takes typed commands on standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Driver;

namespace Example
{
    public class Program : ICPLLCOwner
    {
        private readonly SOLNOTECDebugSwitch debug = new SOLNOTECDebugSwitch(Assembly.GetExecutingAssembly(), "Example", false);
        private readonly SOLNOTECLifx driver = new SOLNOTECLifx();
        private readonly CPLLCSDKDeviceListInterlock modes;

        public static void Main()
        {
            new Program().run();
        }

        private Program()
        {
            debug.onChanged = on => driver.setConsole(on ? debug.Log : (Action<string>)null);
            debug.Start();
            driver.onAdd = light => Console.WriteLine("added " + light);
            driver.onUpdate = light => Console.WriteLine("updated " + light);
            driver.onError = error => Console.WriteLine("error " + error);
            driver.onInvalidIP = () => Console.WriteLine("invalid IP address");
            driver.onBegin = () => Console.WriteLine("begin");
            driver.onEnd = () => Console.WriteLine("end");
            modes = new CPLLCSDKDeviceListInterlock(this, new SOLNOTECListButtonsDevice() { Name = "Modes", coverType = "list" }, "mode");
        }

        private void run()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words.Length > 0)
                        command(words, line.Trim());
                }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }
            driver.Dispose();
            debug.Dispose();
        }

        private void command(string[] words, string line)
        {
            switch (words[0])
            {
                case "link": driver.Link(words.Skip(1)); return;
                case "refresh": driver.Refresh(); return;
                case "lights":
                    foreach (var l in driver.Lights)
                        Console.WriteLine(l);
                    return;
                case "command": driver.Command(words[1], ushort.Parse(words[2]), words.Length > 3 ? words[3] : string.Empty); return;
                case "version": Console.WriteLine(SOLNOTECHomeVersion.version()); return;
                case "atleast": Console.WriteLine(SOLNOTECHomeVersion.atLeast(int.Parse(words[1]), int.Parse(words[2]))); return;
                case "log": debug.Log(line.Substring(3).Trim()); return;
                case "mode":
                    modes.setMode(words[1]);
                    Console.WriteLine(modes.Current);
                    return;
            }

            if (!"on off toggle level hue sat hsv kelvin white rgb".Split(' ').Contains(words[0]))
            {
                Console.WriteLine("unknown command " + words[0]);
                return;
            }
            var light = driver.Lights.FirstOrDefault(x => words.Length > 1 && string.Equals(x.ID, words[1], StringComparison.OrdinalIgnoreCase));
            if (light == null)
            {
                Console.WriteLine("no such light " + (words.Length > 1 ? words[1] : string.Empty));
                return;
            }
            switch (words[0])
            {
                case "on": light.setOn(); break;
                case "off": light.setOff(); break;
                case "toggle": light.setToggle(); break;
                case "level": light.I = number(words[2]); light.setI(); break;
                case "hue": light.H = number(words[2]); light.setH(); break;
                case "sat": light.S = number(words[2]); light.setS(); break;
                case "hsv": light.H = number(words[2]); light.S = number(words[3]); light.I = number(words[4]); light.setHSV(); break;
                case "kelvin": light.T = int.Parse(words[2]); light.setT(); break;
                case "white": light.T = int.Parse(words[2]); light.I = number(words[3]); light.setTV(); break;
                case "rgb": light.R = int.Parse(words[2]); light.G = int.Parse(words[3]); light.B = int.Parse(words[4]); light.setRGB(); break;
            }
            Console.WriteLine(light);
        }

        private static double number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
