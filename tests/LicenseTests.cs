/*
 * Tests the debug switch, which watches for flag files in the application's base directory, and
 * the firmware version reader. The switch reports on its own timing rather than on the test's
 * thread, so each test captures console output and change notifications and then waits on them
 * with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SOLNOTEC.License;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class LicenseTests : IDisposable
    {
        private readonly StringWriter console = new StringWriter();
        private readonly TextWriter standardOutput = Console.Out;
        /// <summary>
        /// Holds each state the switch reports through onChanged, in order; changed() takes them
        /// one at a time.
        /// </summary>
        private readonly BlockingCollection<bool> changes = new BlockingCollection<bool>();

        public LicenseTests()
        {
            Console.SetOut(TextWriter.Synchronized(console));
        }

        /// <summary>
        /// Restores the console and deletes both flag files, so a flag left by a failing test
        /// cannot turn the switch on in the next one.
        /// </summary>
        public void Dispose()
        {
            Console.SetOut(standardOutput);
            File.Delete(flag("SOLNOTEC.Tests"));
            File.Delete(flag("main"));
        }

        private static string flag(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".debug");
        }

        /// <summary>
        /// onChanged is set in the initializer before Start runs, so every report the switch makes
        /// once started reaches the collection.
        /// </summary>
        private SOLNOTECDebugSwitch started(bool atStart)
        {
            var debug = new SOLNOTECDebugSwitch(typeof(LicenseTests).Assembly, "Test", atStart) { onChanged = changes.Add };
            debug.Start();
            return debug;
        }

        /// <summary>
        /// Waits up to 5 seconds for the next reported state and fails the test if none arrives.
        /// </summary>
        private bool changed()
        {
            bool on;
            Assert.True(changes.TryTake(out on, 5000), "no change within 5 seconds");
            return on;
        }

        [Fact]
        public void TheAssemblyFlagFileTurnsDebugOnAndOff()
        {
            using (var debug = started(false))
            {
                var shown = new BlockingCollection<string>();
                debug.Logger.displayMessage = shown.Add;
                Assert.False(debug.isOn);

                // An empty file is enough; its name is the test assembly's name, and the console
                // message names the switch and the assembly version.
                File.WriteAllText(flag("SOLNOTEC.Tests"), string.Empty);
                Assert.True(changed());
                Assert.Contains("Test v1.0.0.0: Debug File switch turned ON", console.ToString());
                debug.Log("hello");
                string message;
                Assert.True(shown.TryTake(out message, 5000));
                Assert.Equal("hello", message);

                File.Delete(flag("SOLNOTEC.Tests"));
                Assert.False(changed());
                Assert.False(debug.isOn);
            }
        }

        [Fact]
        public void TheMainFlagFileTurnsDebugOn()
        {
            using (var debug = started(false))
            {
                File.WriteAllText(flag("main"), string.Empty);
                Assert.True(changed());
                Assert.True(debug.isOn);
            }
        }

        [Fact]
        public void DebugAtStartStaysOnWithNoFlag()
        {
            using (var debug = started(true))
            {
                // Gives the switch 2.5 seconds to look for flags; with none present, a switch
                // started on must stay on and report nothing.
                Thread.Sleep(2500);
                Assert.True(debug.isOn);
                Assert.Empty(changes);
            }
        }

        [Fact]
        public void VersionReadsTheControlSystemFirmware()
        {
            Environment.SetEnvironmentVariable("CRESTRON_VERSION", "Firmware Version: v2.8001");

            // Only the number after "v" is returned. Minor parts compare as whole numbers, so 8001
            // is at least 7 but below 8002.
            Assert.Equal("2.8001", SOLNOTECHomeVersion.version());
            Assert.True(SOLNOTECHomeVersion.atLeast(2, 7));
            Assert.True(SOLNOTECHomeVersion.atLeast(2, 8001));
            Assert.False(SOLNOTECHomeVersion.atLeast(2, 8002));
            Assert.False(SOLNOTECHomeVersion.atLeast(3, 0));
        }
    }
}
