/*
 * Switches debug logging on and off from two file flags, one named after the assembly and one
 * shared main flag, plus an always-on choice made at construction. The logger starts when debug
 * turns on, and each change is reported through onChanged. Start must be called after construction
 * to create and start the flags; until then, only the atStart choice decides isOn.
 */
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System;
using System.Reflection;

namespace SOLNOTEC.License
{
	public class SOLNOTECDebugSwitch : IDisposable
	{
		public Action<bool> onChanged = null;
		public Action<string, Exception> onException = null;
		public Action<string> onConsole = null;

		private SOLNOTECLogger logger = new SOLNOTECLogger();
		public SOLNOTECLogger Logger => logger;
		private bool debugOn = false;
		public bool isOn => debugOn;
		private Assembly Assembly = null;
		private string Module = null;
		private bool Noisy = false;
		private string driverVer = "vUnknown";
		public string driverVersion => driverVer;
		private SOLNOTECFileFlag DebugFileAssembly, DebugFileMain;
		
		public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
		{
			Assembly = assembly;
			Module = module;
			// Noisy never changes after this, so a switch built with atStart true stays on
			// whatever the flag files say.
			Noisy = atStart;
			debugOn = atStart;
			if (isOn) setupLogger();
		}
		
		public void Dispose()
		{
			onConsole?.Invoke("Dispose");
			DebugFileAssembly?.Dispose();
			DebugFileMain?.Dispose();
			Logger?.Stop();
		}
		
		public void Start()
		{
			string assemblyName = Assembly.GetName().Name;
			driverVer = SOLNOTECLicenseFiles.driverVersion(Assembly);
			if (driverVer == string.Empty) driverVer = "vUnknown";
			onConsole?.Invoke("Start assembly " + assemblyName);
			if (Noisy) CrestronConsole.PrintLine(Module + " " + driverVersion + ": Debug File switch ON");

			DebugFileAssembly = new SOLNOTECFileFlag(SOLNOTECLicenseFiles.isDebug, assemblyName);
			DebugFileMain = new SOLNOTECFileFlag(SOLNOTECLicenseFiles.isDebug, SOLNOTECLicenseFiles.disabledMainFlag);
			SOLNOTECFileFlag[] files = new[] { DebugFileAssembly, DebugFileMain };
			foreach (SOLNOTECFileFlag f in files)
			{
				f.onException = onFlagException;
				f.onChanged = onInternalChanged;
				f.Start();
			}
		}
		
		private void queryFiles()
		{
			onConsole?.Invoke("queryFiles");
			// The null-conditional checks let this run before Start has created both flags.
			// Callers are notified only when the result differs from the current state.
			bool Debug = Noisy || (DebugFileAssembly?.isSet ?? false) || (DebugFileMain?.isSet ?? false);
			if (Debug == isOn) return;
			CrestronConsole.PrintLine(Module + " " + driverVersion + ": Debug File switch turned " + (Debug ? "ON" : "OFF"));
			debugOn = Debug;
			// The logger is started each time debug turns on but is not stopped when it turns off;
			// only Dispose stops it.
			if (Debug) setupLogger();
			onChanged?.Invoke(Debug);
		}

		private void setupLogger()
		{
			Logger.Start();
			// displayMessage is set only while it is empty, so a handler a caller assigned earlier
			// is kept.
			if (Logger.displayMessage == null) Logger.displayMessage = SendLogMessage;
		}

		public void Log(string message)
		{
			Logger.Log(message);
		}
		
		private void onFlagException(string error, Exception e)
		{
			onException?.Invoke(error, e);
		}
		
		private void onInternalChanged(bool isSet)
		{
			queryFiles();
		}
		
		private void SendLogMessage(string message)
		{
			CrestronConsole.PrintLine(Module + " " + message);
		}
	}
}
