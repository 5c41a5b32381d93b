using System;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Driver;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// SOLNOTEC SDK Device Button List Class: a device shown as a UI list that the subclass builds
    /// </summary>
    public abstract class CPLLCSDKDeviceButtonList
    {
        public Action<string> onConsole = null;

        private readonly ICPLLCOwner _owner;
        protected readonly SOLNOTECListButtonsDevice _device;
        protected readonly CPLLCSDKExtensionUIButtonList _list;

        protected CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
        {
            _owner = owner;
            _device = device;
            _list = newList(item, number);
        }

        protected abstract CPLLCSDKExtensionUIButtonList newList(string item, int number);

        public ICPLLCOwner owner()
        {
            return _owner;
        }

        public string Name
        {
            get { return _device.Name; }
        }
    }
}
