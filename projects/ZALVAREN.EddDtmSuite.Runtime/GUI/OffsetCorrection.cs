/*
 * Runs a five-step offset-correction assistant and holds the values its pages share: the distance
 * the user enters, the old and new offset, and whether the calibration changed. Step3 is skipped
 * when the context platform is "P3". Stepping back is blocked from the moment the assistant moves
 * from step4 to the last step.
 */
using System.Windows.Forms;
using System.Timers;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  /// <summary>
  /// Summary description for OffsetCorrection.
  /// </summary>
  public class OffsetCorrection : AssiNavigator
  {    
    private DtmMethodArgument      arg;
    private string    userInputDistance;
    private string    userOffset;
    private string    oldOffset;
    /// <summary>
    /// Starts false, so the calibration counts as unchanged until a page sets it.
    /// </summary>
    private bool      calibrationChanged = false;   

    public OffsetCorrection(DtmMethodArgument assiData, string assistentType)
          : base(assiData)
    {
      arg                = assiData;
      this.assistentType = assistentType;
      picturePanelHeight = 200;
      labelId            = "editorA_sId_415";
      // The distance starts at "0"; both offset strings stay null until a page sets them.
      userInputDistance  = "0";
      downloadRequest    = DownloadRequestMode.no;
    }

    protected override AssiStep getFirstStep(object assiData)
    {
      DtmMethodArgument arg = assiData as DtmMethodArgument;

      AssiStep s = null;

      s = new AssiStep("step1", 1, "");

      return s;
    }

    protected override AssiStep getNextStep(object assiData)
    {
      DtmMethodArgument arg = assiData as DtmMethodArgument;

      AssiStep s = null;

      switch(CurrentStep.Name)
      {
        case "step1":
          s = new AssiStep("step2", CurrentStep.No + 1, "");
          break;
        case "step2":
          // On "P3", step3 is skipped, so step4 gets number 3 instead of 4 (step2 has No 2, plus
          // 1).
          if(arg.Context.Plattform == "P3")
            s          = new AssiStep("step4", CurrentStep.No + 1, "");
          else
            s          = new AssiStep("step3", CurrentStep.No + 1, "");
          break;
        case "step3":
          setPrevStep(2);
          s            = new AssiStep("step4", CurrentStep.No + 1, "");
          break;
        case "step4":
          // Set when moving to the last page, so step5 cannot go back. Leaving step5 clears it
          // again and returns null, which ends the sequence.
          BlockStepBack = true;
          s = new AssiStep("step5", CurrentStep.No + 1, "");
          s.LastStep = true;
          break;
        case "step5":
          BlockStepBack = false;
          break;
        default:
          break;
      }
      return s;
    }

    protected override int MaxSteps
    {
      get{return 1;}
    }

    public override IPageInterface getPageControl()
    {
      switch(CurrentStep.Name)
      {
        case "step1":
          return new OffsetCorrectionPage1();
        case "step2":
          return new OffsetCorrectionPage2();
        case "step3":
          return new OffsetCorrectionPage3();
        case "step4":
          return new OffsetCorrectionPage4();
        case "step5":
          return new OffsetCorrectionPage5();
        // Any unknown step name falls back to a generic page.
        default:
          return new genericPage();
      }
    }

    public string UserInputDistance
    {
      get{return userInputDistance;}
      set{userInputDistance = value;}
    }

    public string OldOffset
    {
      get{return oldOffset;}
      set{oldOffset = value;}
    }

    public string UserOffset
    {
      get{return userOffset;}
      set{userOffset = value;}
    }

    public bool CalibrationChanged
    {
      get{return calibrationChanged;}
      set{calibrationChanged = value;}
    }
  }
}
