namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Summary description for IFunctionCall.
	/// </summary>
	public interface IFunctionCall
	{
		/// <summary>
		/// Calls the function with the given name and argument; defaultReturn is the value to hand
		/// back when the call gives no result of its own.
		/// </summary>
		object InvokeFunction(string name, object dtmMethodArgument, object defaultReturn);
	}
}
