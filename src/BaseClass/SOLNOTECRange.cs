namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A range of user values, such as a light's kelvin range.
    /// </summary>
    public class SOLNOTECRange
    {
        public double min;
        public double max;
    }
}
