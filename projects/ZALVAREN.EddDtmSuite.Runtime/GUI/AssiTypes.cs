namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Assistant types the lock/unlock assistant is started with (the menu function names).
	/// </summary>
	public static class AssiTypes
	{
		public const string StartLockAssistent = "StartLockAssistent";
		public const string StartSilLockAssistent = "StartSilLockAssistent";
		public const string StartUnlockAssistent = "StartUnlockAssistent";
		public const string StartLockedForVerifyAssistent = "StartLockedForVerifyAssistent";
	}
}
