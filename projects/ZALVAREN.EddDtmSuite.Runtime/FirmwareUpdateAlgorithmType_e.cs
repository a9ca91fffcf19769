/*
 * Lists the kinds of firmware update algorithm, with dtUnknown as the default zero value.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
	public enum FirmwareUpdateAlgorithmType_e
	{
		dtUnknown,
		dtConnect,
		dtPlattform1Sensor,
		dtPlattform2Sensor,
		dtWell5x,
		dtMET,
		dtPlicsradioC,
		dtPlicsradioRTD,
		dtEP,
		dtCOM558,
		dtViaControlfile
	};
}//ZALVAREN.EddDtmSuite.Runtime
