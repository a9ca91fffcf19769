using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Zusammenfassung für VvoIndex.
	/// </summary>
	public abstract class VvoIndex
	{
		/// <summary>
		/// Base type of the index sources: a constant, an enum-based selector or a reference to
		/// another variable.
		/// </summary>
		public VvoIndex()
		{
		}
	}
}
