// Stands in for the interfaces of the VvoCommWrapper type library (native COM communication
// wrapper) that the HART and Modbus coclasses of 022 implement: the default interface _vvoHartComm
// and the coclass interfaces vvoHartComm and vvoModbusComm. No caller uses their members.
namespace VvoCommWrapper
{
	public interface _vvoHartComm
	{
	}

	public interface vvoHartComm : _vvoHartComm
	{
	}

	public interface vvoModbusComm : _vvoModbusComm
	{
	}
}
