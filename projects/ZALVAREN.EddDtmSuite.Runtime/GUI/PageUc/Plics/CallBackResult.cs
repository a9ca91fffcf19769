namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Numeric replies of a page's ServiceCallback.</summary>
	public enum CallBackResult
	{
		/// <summary>Ready message, handled by the calling site.</summary>
		EM_ReadyResult = 1
	}
}
