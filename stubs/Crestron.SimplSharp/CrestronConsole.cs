// Stand-in for the Crestron control system's console (Crestron.SimplSharp), which can't be had
// off the control system. It holds only the members this project calls.
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// There is no control system here: the reply to a command is the setting CRESTRON_ and
        /// the command in upper case ("version": CRESTRON_VERSION). False with an empty response
        /// where that is not set.
        /// </summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            response = Environment.GetEnvironmentVariable("CRESTRON_" + command.ToUpperInvariant()) ?? string.Empty;
            return response != string.Empty;
        }
    }
}
