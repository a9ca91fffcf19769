namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Weight page of the static calibration mode: the same entries for a weight laid on the
	/// standing belt.
	/// </summary>
	public class CalibrationWeightStatic : CalibrationWeight
	{
		public CalibrationWeightStatic()
		{
			this.Name = "CalibrationWeightStatic";
		}
	}
}
