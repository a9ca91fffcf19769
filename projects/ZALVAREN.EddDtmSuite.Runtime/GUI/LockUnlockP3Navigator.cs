using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Lock/unlock assistant of P3 devices: started as "StartLockP3Assistent",
	/// "StartSilLockP3Assistent", "StartUnlockP3Assistent" or "StartLockedForVerifyP3Assistent",
	/// it runs the lock/unlock pages of the assistant type without "P3"; the P3 verification
	/// steps follow from the context's platform.
	/// </summary>
	public class LockUnlockP3Navigator : LockUnlockNavigator
	{
		public LockUnlockP3Navigator(DtmMethodArgument assiData, string assistentType)
			: base(assiData, assistentType.Replace("P3Assistent", "Assistent"))
		{
		}
	}
}
