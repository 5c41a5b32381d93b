namespace SOLNOTEC.Devices
{
	/// <summary>
	/// The kinds of LIFX product in the catalogue; a relay is not a light.
	/// </summary>
	public enum LifxKind
	{
		bulb,
		zones,
		matrix,
		relay
	}
}
