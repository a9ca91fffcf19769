namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>Status attribute of a dynamic value (DynVal status).</summary>
	public enum ValueStates
	{
		/// <summary>Read from the device (InstanceDataStatusTypes.allDataLoaded).</summary>
		New = 3
	}
}
