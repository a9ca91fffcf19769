namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class PlicsMethods : DtmMethodsBase
	{
		/// <summary>
		/// Unit code of the PA additional value picked by PaAddValueSelect: the unit of secondary
		/// value 1 or 2, otherwise the unit of the primary value (DeviceUnit).
		/// </summary>
		public int PaAddValueUnit(DtmMethodArgument arg)
		{
			switch (arg.Variables.GetVariable("PaAddValueSelect").ValueInt)
			{
				case 1: return arg.Variables.GetVariable("PaSecondaryValue1Unit").ValueInt;
				case 2: return arg.Variables.GetVariable("PaSecondaryValue2Unit").ValueInt;
				default: return arg.Variables.GetVariable("DeviceUnit").ValueInt;
			}
		}
	}
}
