namespace ZALVAREN.Comtest
{
	/// <summary>
	/// Plans and processes the transactions the communication classes (CommBase) send to VVO3.
	/// </summary>
	internal class TransactionManager
	{
	}
}
