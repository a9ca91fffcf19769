using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// The assistant MainView opens for setup, import, dielectric, address change and linearisation:
	/// picks the navigator of the assistant type, the base class runs its pages.
	/// </summary>
	public class GenericAssistent : Assistent2BaseControl
	{
		protected override bool addInitialization(int blockNo)
		{
			DtmMethodArgument arg = new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList);
			switch (assistentType)
			{
				case "StartSetupAssistent":
				case "StartSetupAssistentProTrac":
					// FMCW and Bar80 devices have setup assistants of their own.
					if (context.FunctionNameSpace == "P3FMCW")
						navigator = new SetupAssiNavigatorFmcw(arg, assistentType);
					else if (context.FunctionNameSpace == "P3Bar")
						navigator = new SetupAssiNavigatorBar80(arg, assistentType);
					else
						navigator = new SetupAssiNavigator(arg, assistentType);
					break;
				case "StartHwExchangeAssistent":
					navigator = new HwExNavigator(arg, assistentType);
					break;
				case "StartImportAssistent":
					navigator = new ImportAssiNavigator(arg, assistentType);
					break;
				case "StartDielectricAssistent":
					navigator = new DielectricCalculateNavigator(arg, assistentType);
					break;
				case "StartChangeAddressAssistent":
					navigator = new ChangeAddressNavigator(arg, assistentType);
					break;
				case "StartLinearizationAssistent":
					navigator = new LinearizationNavigator(arg, assistentType);
					break;
				case "StartLinearizationBar80Assistent":
					navigator = new LinearizationNavigatorBar80(arg, assistentType);
					break;
				default:
					return false;
			}
			navigator.Initialize(new DtmMethodArgument(deviceData, context, dictionary, 0, paramList));
			return true;
		}
	}
}
