using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Import assistant: the kind of import, then the data file (read and checked against the
	/// device), then the final step that takes the file's data into the data set.
	/// </summary>
	public class ImportAssiNavigator : AssiNavigator
	{
		public DtmMethodsBase.ImportMode ImportSelection;
		public string ImportFileName = "";
		public InstanceVariables ImportData;
		public DtmMethodsBase.ImportDataOptions ImportOptions = new DtmMethodsBase.ImportDataOptions();

		public ImportAssiNavigator(DtmMethodArgument assiData, string assistentType)
			: base(assiData, assistentType)
		{
			labelId = "3319";	// "Daten Importieren"
		}

		protected override AssiStep getFirstStep(object assiData)
		{
			AssiStep firstStep = null;
			if (assistentType == "StartImportAssistent")
				firstStep = new AssiStep("selection", 1, "");
			return firstStep;
		}

		protected override AssiStep getNextStep(object assiData)
		{
			DtmMethodArgument arg = assiData as DtmMethodArgument;
			AssiStep nextStep = null;
			switch (CurrentStep.Name)
			{
				case "selection":
					nextStep = new AssiStep("file", CurrentStep.No + 1, "");
					break;
				case "file":
					// The file page imports the selective modes itself; the other modes are
					// imported here, into the assistant's data set.
					if (ImportSelection != DtmMethodsBase.ImportMode.SelectiveImportAll
						&& ImportSelection != DtmMethodsBase.ImportMode.SelectiveImportRelevant)
					{
						ImportOptions.ImportModeSelection = ImportSelection;
						// Restoring the device's own data takes its tag too (as DtmFilePage does).
						ImportOptions.ImportTag = ImportSelection == DtmMethodsBase.ImportMode.Restore;
						DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace).ImportData(ImportData, arg, ImportOptions);
					}
					nextStep = new AssiStep("final", CurrentStep.No + 1, "");
					nextStep.LastStep = true;
					break;
			}
			return nextStep;
		}

		protected override int MaxSteps
		{
			get { return 3; }
		}

		public override IPageInterface getPageControl()
		{
			switch (CurrentStep.Name)
			{
				case "selection":
					return new ImportControlSelections();
				case "file":
					return new ImportControlFileSelection();
				case "final":
					return new SetupFinal();
			}
			return null;
		}
	}
}
