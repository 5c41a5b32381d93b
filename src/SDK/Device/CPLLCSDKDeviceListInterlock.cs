/*
 * Wraps a button-list device whose list is an interlock list. The overridden factory builds that
 * list, and Current and setMode reach it by casting the base list. If the list is another type,
 * they fall back quietly to an empty string or no action.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Driver;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// SOLNOTEC SDK Device List Interlock Class
    /// </summary>
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number)
        {
        }

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke(string.Format("CPLLCSDKDeviceListInterlock:{0}:newList:item={1}, number={2}", Name, item, number));
            return new CPLLCSDKExtensionUIListInterlock(owner(), _device.coverType, 100, item, number);
        }

        public string Current
        {
            get
            {
                // Yields an empty string, never null, when the list is not an interlock list or
                // has no current value.
                return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;
            }
        }

        public void setMode(string mode)
        {
            // The log line is written even when the cast fails and the call does nothing.
            onConsole?.Invoke("CPLLCSDKDeviceListInterlock:"+Name+":setMode:"+ mode);
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
