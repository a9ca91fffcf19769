/*
 * Walks a tank-definition assistant through named pages. getFirstStep starts at "selection".
 * getNextStep reads the current step name, and at selection the type of the definition passed in,
 * then builds the next AssiStep numbered one higher with its page name. The route runs either
 * center, top, bottom or through a single sphere or segment page, then optionally adjustment, and
 * ends at result, which is marked LastStep.
 */
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public class TankAssiNavigator : AssiNavigator
	{

		int maxSteps;
		TextProvider dictionary;
		/// <summary>
		/// Fixed in the constructor; when false the adjustment page is skipped and every route goes
		/// straight from its last edit page to result.
		/// </summary>
		bool showAdjustmentPage;


		public TankAssiNavigator(DtmMethodArgument assiData) : base(assiData)
		{
			this.showAdjustmentPage = true;
			
			this.dictionary = assiData.Dictionary;

			// The adjustment page is dropped only when a device type id other than empty or "0"
			// parses to a nonzero MeasType on platform "P3".
			if (assiData.Context != null)
				if (assiData.Context.DeviceTypeId != "" && assiData.Context.DeviceTypeId != "0") 
				{
					ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(assiData.Context.DeviceTypeId);
					if (zalvarenSubDeviceId.MeasType !=0 && zalvarenSubDeviceId.Plattform == "P3")
						this.showAdjustmentPage = false;

				}			
			this.maxSteps = 6;
		}

		protected override AssiStep getNextStep(object assiData)
		{
			LinCurveDefinition curve = assiData as LinCurveDefinition;

			AssiStep result = null;
			switch (CurrentStep.Name)
			{
				case "selection":
					// If the data is none of the definition types tested here, result stays null
					// and no next step is produced.
					if (assiData is TankDefinitionLy || assiData is TankDefinitionSt)
					{
						result = new AssiStep("center", CurrentStep.No + 1, "TankEditCenter");
						// MaxSteps counts the pages of the chosen route: selection, center, top,
						// bottom and result make 5, plus 1 for adjustment, giving 6.
						this.maxSteps = 5 + (this.showAdjustmentPage ? 1 : 0);
					}
					if (assiData is TankDefinitionSphere)
					{
						result = new AssiStep("sphere", CurrentStep.No + 1, "TankEditCenter");
						// Selection, sphere and result make 3, or 4 with adjustment; the segment
						// route below has the same count.
						this.maxSteps = 3 + (this.showAdjustmentPage ? 1 : 0);
					}
					if (assiData is TankDefinitionSegment)
					{
						result = new AssiStep("segment", CurrentStep.No + 1, "TankEditSegment");
						this.maxSteps = 3 + (this.showAdjustmentPage ? 1 : 0);
					}
					break;

				case "center":
					result = new AssiStep("top", CurrentStep.No + 1, "TankEditCap");					
					break;

				case "top":
					result = new AssiStep("bottom", CurrentStep.No + 1, "TankEditCap");					
					break;

				case "bottom":
				{
					if (this.showAdjustmentPage)
						result = new AssiStep("adjustment", CurrentStep.No + 1, "TankEditAdjustment");
					else
					{
						result = new AssiStep("result", CurrentStep.No + 1, "TankEditResult");
						result.LastStep = true;
					}
				}
					break;

				case "sphere":
				{
					if (this.showAdjustmentPage)
						result = new AssiStep("adjustment", CurrentStep.No + 1, "TankEditAdjustment");
					else
					{
						result = new AssiStep("result", CurrentStep.No + 1, "TankEditResult");
						result.LastStep = true;
					}
				}
					break;

				case "segment":
				{
					if (this.showAdjustmentPage)
						result = new AssiStep("adjustment", CurrentStep.No + 1, "TankEditAdjustment");
					else
					{
						result = new AssiStep("result", CurrentStep.No + 1, "TankEditResult");
						result.LastStep = true;
					}
				}
					break;


				case "adjustment" :
				{
					result = new AssiStep("result", CurrentStep.No + 1, "TankEditResult");	
					result.LastStep = true;					
				}
					break;
					               
				case "result" :
					result = null;
					break;

				default:
					result = null;
					break;
			}
			return result;

		}


		protected override AssiStep getFirstStep(object assiData)
		{
			// Reset to the five-page count until the selection step picks the real route.
			this.maxSteps = 5;
			return new AssiStep("selection", 1, "TankEditSelection");
		}

		protected override int MaxSteps
		{
			get
			{
				return this.maxSteps;
			}
		}

		public override IPageInterface getPageControl()
		{
			return null;
		}

	}
}
