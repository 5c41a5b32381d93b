namespace SOLNOTEC.SDK.Driver
{
    /// <summary>
    /// The driver that owns SDK devices; the host hands it in.
    /// </summary>
    public interface ICPLLCOwner
    {
    }
}
