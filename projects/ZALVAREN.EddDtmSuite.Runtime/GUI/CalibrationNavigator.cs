/*
 * Drives the calibration assistants as a step sequence and keeps the values their pages share. The
 * entry step depends on the assistant type. The null calibration path runs stepNullGetCounts and
 * then stepNullCalInfoFinal. The other path runs stepCalInfo, then stepGetCounts, then a static or
 * a dynamic weight step chosen by WeighCalibrationMode, and ends with stepCalInfoFinal. For the
 * current step name, getPageControl creates a new page instance. Pages read and write the public
 * properties during the run; for example, the null count page stores TaraDifference and
 * CountAverage here.
 */
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
	/// <summary>
	/// Navigator for the calibration assistants
	/// </summary>
	public class CalibrationNavigator : AssiNavigator {
		/// <summary>
		/// The numeric values are kept as strings, starting at "0". The last two start empty and
		/// are only filled once a count collection succeeds.
		/// </summary>
		private string calibrationWeight = "0";
		private int calibrationWeightUnitId = 0;
		private string calibrationTime = "0";
		private string calibrationCounts = "0";
		private string calibrationSpeed = "0";
		private string calibrationLength = "0";
		private int calibrationLengthUnitId = 0;
		private string countAverage = "";
		private string taraDifference = "";

		public CalibrationNavigator (DtmMethodArgument assiData, string assistentType) : base (assiData, assistentType) {
			downloadRequest = DownloadRequestMode.no;
		}

		protected override AssiStep getFirstStep(object assiData) {
			DtmMethodArgument args = assiData as DtmMethodArgument;
			DtmMethodsBase functions =	DtmMethodsBase.GetFunctionsByNamespace (args.Context.FunctionNameSpace);

			AssiStep step = null;
			step = new AssiStep ("stepCalInfo",1);
			// Assistant types are compared by exact string. Any type other than
			// StartNullCalibrationAssistent takes the standard calibration path.
			if (assistentType == "StartNullCalibrationAssistent") {
				this.labelId = "alpha_sId_714";
				step = new AssiStep ("stepNullGetCounts",1);
			} else {
				this.labelId = "alpha_sId_759";
				step = new AssiStep ("stepCalInfo",1);
				// Only the standard path seeds these defaults. On the null path the units stay 0
				// and the numeric strings stay "0".
				calibrationLengthUnitId = 45;
				calibrationWeightUnitId = 61;
				calibrationTime = "1";
				calibrationCounts = "45";
				calibrationSpeed = "1";
			}
			return step;
		}

		protected override AssiStep getNextStep(object assiData) {
			DtmMethodArgument args = assiData as DtmMethodArgument;
			AssiStep step = null;

			
			// Each next step is numbered one above the current one. For example, stepCalInfo (1)
			// leads to stepGetCounts (2) and then to a weight step (3). A null return, from the
			// final steps or an unknown name, means there is no further step.
			switch (CurrentStep.Name) {
				case "stepCalInfo":
					// At this point both modes lead to the same count step; the mode only matters
					// after counting.
					if (args.Variables.GetVariable ("WeighCalibrationMode").ValueInt == 1) 
						step = new AssiStep ("stepGetCounts", CurrentStep.No + 1);
					else
						step = new AssiStep ("stepGetCounts", CurrentStep.No + 1);
					break;
				case "stepNullGetCounts":							
					step = new AssiStep ("stepNullCalInfoFinal", CurrentStep.No + 1);
					step.LastStep = true;
					break;	
				case "stepGetCounts":
					// A mode value of exactly 1 selects the static weight page. Any other value,
					// including an unset one, selects the dynamic page.
					if (args.Variables.GetVariable ("WeighCalibrationMode").ValueInt == 1) 
						step = new AssiStep ("stepCalGetWeightStatic", CurrentStep.No + 1);
					else 
						step = new AssiStep ("stepCalGetWeight", CurrentStep.No + 1);
					break;
				case "stepCalGetWeight":
				// Both weight variants end on the same final page, which is marked as the last
				// step.
				case "stepCalGetWeightStatic":
					step = new AssiStep ("stepCalInfoFinal", CurrentStep.No + 1);
					step.LastStep = true;
					break;
				case "stepCalInfoFinal":
					break;
				default:
					break;	
			}	
			return step;
		}	

		/// <summary>
		/// This is a fixed count and does not depend on the assistant type or the chosen mode.
		/// </summary>
		protected override int MaxSteps {
			get {				
				return 3;	
			}	
		}
		
		/// <summary>
		/// Creates a new control on every call, so state held by an earlier page instance is not
		/// reused. Unknown step names yield null.
		/// </summary>
		public override IPageInterface getPageControl () {
			switch (CurrentStep.Name) {
				case "stepCalInfo": 
					return new CalibrationInfo ();
				case "stepNullGetCounts": 
					return new CalibrationNullGetCounts();
				case "stepGetCounts": 
					return new CalibrationGetCounts();
				case "stepCalGetWeight": 
					return new CalibrationWeight();
				case "stepCalGetWeightStatic": 
					return new CalibrationWeightStatic();
				case "stepNullCalInfoFinal": 
					return new CalibrationNullInfo ();
				case "stepCalInfoFinal":
					return new CalibrationFinal();
			}
			return null;		
		}

		/// <summary>
		/// The properties below pass values through without validation, so pages are responsible
		/// for the format and the units of what they store.
		/// </summary>
		public string CalibrationWeight {
			get {
				return calibrationWeight;
			}
			set {
				calibrationWeight = value;
			}
		}

		public int CalibrationWeightUnitId {
			get {
				return calibrationWeightUnitId;
			}
			set {
				calibrationWeightUnitId = value;
			}
		}

		public string CalibrationTime {
			get {
				return calibrationTime;
			}
			set {
				calibrationTime = value;
			}
		}

		public string CalibrationCounts {
			get {
				return calibrationCounts;
			}
			set {
				calibrationCounts = value;
			}
		}

		public string CalibrationSpeed {
			get {
				return calibrationSpeed;
			}
			set {
				calibrationSpeed = value;
			}
		}

		public string CalibrationLength {
			get {
				return calibrationLength;
			}
			set {
				calibrationLength = value;
			}
		}

		public int CalibrationLengthUnitId {
			get {
				return calibrationLengthUnitId;
			}
			set {
				calibrationLengthUnitId = value;
			}
		}

		public string TaraDifference {
			get {
				return taraDifference;
			}
			set {
				taraDifference = value;
			}
		}

		public string CountAverage {
			get {
				return countAverage;
			}
			set {
				countAverage = value;
			}
		}

	}
}
