using System;
using System.IO;
using System.Reflection;

namespace SOLNOTEC.License
{
	/// <summary>
	/// The flag files in the program's folder and the driver's version text. Nothing here checks
	/// or grants a licence.
	/// </summary>
	public static class SOLNOTECLicenseFiles
	{
		/// <summary>
		/// The name of the shared main flag.
		/// </summary>
		public const string disabledMainFlag = "main";

		/// <summary>
		/// "v" and the assembly's version; empty where that can't be read.
		/// </summary>
		public static string driverVersion(Assembly assembly)
		{
			Version version = assembly?.GetName().Version;
			return version == null ? string.Empty : "v" + version;
		}

		/// <summary>
		/// True while the flag file name + ".debug" stands in the program's folder.
		/// </summary>
		public static bool isDebug(string name)
		{
			return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".debug"));
		}
	}
}
