using SOLNOTEC.SDK.Driver;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// SOLNOTEC SDK Extension UI List Interlock Class: a button list with one current mode
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string coverType, int first, string item, int number) : base(owner, coverType, first, item, number)
        {
        }

        /// <summary>
        /// The mode set last; null until then.
        /// </summary>
        public string Current { get; private set; }

        public void setMode(string mode)
        {
            Current = mode;
        }
    }
}
