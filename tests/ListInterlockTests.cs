/*
 * Checks that the list interlock gives an empty Current before any mode is set, then the mode set
 * last.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Driver;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class ListInterlockTests : ICPLLCOwner
    {
        [Fact]
        public void CurrentIsTheModeSetLast()
        {
            // The test class itself is the owner handed to the interlock.
            var modes = new CPLLCSDKDeviceListInterlock(this, new SOLNOTECListButtonsDevice() { Name = "Modes", coverType = "list" }, "mode");
            Assert.Equal(string.Empty, modes.Current);

            modes.setMode("Day");
            modes.setMode("Night");

            Assert.Equal("Night", modes.Current);
        }
    }
}
