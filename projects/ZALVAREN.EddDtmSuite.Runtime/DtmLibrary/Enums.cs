namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	///<summary>
	///Delegate for ask some BOOLEAN Parameter
	///</summary>
    public delegate bool BoolFunction(DtmMethodArgument arg);

}
