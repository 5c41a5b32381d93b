using SOLNOTEC.SDK.Driver;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// SOLNOTEC SDK Extension UI Button List Class: a list of buttons on the owner's UI
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        protected readonly ICPLLCOwner owner;
        protected readonly string coverType;
        protected readonly int first;
        protected readonly string item;
        protected readonly int number;

        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string coverType, int first, string item, int number)
        {
            this.owner = owner;
            this.coverType = coverType;
            this.first = first;
            this.item = item;
            this.number = number;
        }
    }
}
