namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Flow units of the flume constants: l/s, m³/h, ft³/s, US gal/min and million US gal/day.
	/// </summary>
	public enum FlowUnit
	{
		LpS,
		CMpH,
		CFpS,
		GpM,
		MGpD
	}

	/// <summary>
	/// Height unit system of the flow units offered.
	/// </summary>
	public enum HeightUnit
	{
		m,
		ft
	}
}
