namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// What a light shows: a colour (hue, saturation) or a white (kelvin).
    /// </summary>
    public enum SOLNOTECLightMode
    {
        hsv,
        cct
    }
}
