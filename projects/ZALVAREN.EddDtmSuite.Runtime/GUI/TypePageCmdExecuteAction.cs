namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Names of the commands a page hands to onAction; the business object switches on the name.
	/// </summary>
	public enum TypePageCmdExecuteAction
	{
		SetCommJobData
	}
}
