namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Replies of a page's ServiceCallback.</summary>
	public static class ServiceCallbackResult
	{
		/// <summary>The message was handled (SpecialPage's default reply).</summary>
		public const string Ok = "1";
	}
}
