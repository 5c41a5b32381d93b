// Stand-in LIFX bulbs, as a program: LifxBulbs [--address A] [--port P] SERIAL:PRODUCT:MAJOR.MINOR:LABEL ...
// Answers on A:P (0.0.0.0:56700 by default) until it is stopped.
using System.Collections.Generic;
using System.Threading;
using Stubs.Lifx;

var address = "0.0.0.0";
var port = 56700;
var specs = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--address")
        address = args[++i];
    else if (args[i] == "--port")
        port = int.Parse(args[++i]);
    else
        specs.Add(args[i]);
}

using (var bulbs = new LifxBulbs(address, port, specs))
{
    foreach (var bulb in bulbs.Bulbs)
        System.Console.WriteLine("bulb on " + address + ":" + port + " " + bulb);
    Thread.Sleep(Timeout.Infinite);
}
