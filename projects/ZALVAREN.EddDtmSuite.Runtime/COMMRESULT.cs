namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Values of CommServiceResult.Success; 1 means the communication job succeeded.
	/// </summary>
	public enum COMMRESULT
	{
		COMM_OK = 1
	}
}
