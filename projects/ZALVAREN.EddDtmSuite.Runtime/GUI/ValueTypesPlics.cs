namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Measured values a Plics device offers as trend or echo storage trigger, by their number in
	/// the trigger selection lists (0: distance).
	/// </summary>
	public enum ValueTypesPlics
	{
		paramDistance = 0
	}
}
