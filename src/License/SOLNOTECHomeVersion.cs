/*
 * Reads the control system's version through the console "version" command and caches the parsed
 * text along with its major and minor numbers. The version and atLeast queries both load it under
 * one lock.
 */
using System;
using System.Text.RegularExpressions;
using Crestron.SimplSharp;

namespace SOLNOTEC.License
{
	public static class SOLNOTECHomeVersion
	{
		public static Action<string> onConsole = null;
		public static Action<string, Exception> onException = null;
		
		private static readonly object esync = new object();
		private static string hFirmware = string.Empty;
		private static int hMajor = 0, hMinor = 0;
		private static int query = 0;

		public static string version()
		{
			onConsole?.Invoke("SOLNOTECHomeVersion.version");
			lock (esync)
			{
				loadVersion();
				return hFirmware;
			}
		}

		public static bool atLeast(int major, int minor, bool unknown = false)
		{
			onConsole?.Invoke($"SOLNOTECHomeVersion.atLeast t{major}.{minor}");
			lock (esync)
			{
				loadVersion();
				// While the version is still unknown, callers get back the default they passed
				// instead of a comparison.
				if (hFirmware == string.Empty) return unknown;
				return hMajor > major || (hMajor == major && hMinor >= minor);
			}
		}

		private static void loadVersion()
		{
			// Querying stops after three attempts, counting those that failed to match or threw.
			// Once a parse succeeds, hFirmware is set and no further queries run.
			if (hFirmware != string.Empty || query >= 3) return;
			query++;
			onConsole?.Invoke($"SOLNOTECHomeVersion.query #{query}");
			try
			{
				string data = string.Empty;
				bool answered = CrestronConsole.SendControlSystemCommand("version", ref data);
				Match m = matchFirmware(data);
				onConsole?.Invoke($"SOLNOTECHomeVersion.query answered {answered}/{m.Success}");
				if (!m.Success) return;
				hMajor = int.Parse(m.Groups[2].Value);
				hMinor = int.Parse(m.Groups[3].Value);
				hFirmware = m.Groups[1].Value;
			}
			catch (Exception e) { onException?.Invoke("loadVersion", e); }
		}
		
		private static Match matchFirmware(string data)
		{
			onConsole?.Invoke("SOLNOTECHomeVersion.matchFirmware");
			Match m = Match.Empty;
			string[] prefixes = new[] { "Firmware Version:", "App Type:" };
			foreach (string prefix in prefixes)
			{
				// For "Firmware Version: v1.503", group 1 is "1.503", major is 1 and minor is 503.
				// The "App Type:" prefix is tried only if the first prefix finds no match.
				m = Regex.Match(data ?? string.Empty, Regex.Escape(prefix) + @"\s*[a-z]?((\d+)\.(\d+))");
				if (m.Success) break;
			}
			return m;
		}
	}
}
