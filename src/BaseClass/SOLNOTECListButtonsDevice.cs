namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A device shown as a list of buttons.
    /// </summary>
    public class SOLNOTECListButtonsDevice
    {
        public string Name { get; set; }
        public string coverType { get; set; }
    }
}
