/*
 * Runs a multi-page assistant that builds a linearization table. It picks each next step, and the
 * page shown for it, from LinearizationMode and, on the offline path, from the runtime type of the
 * tank definition. The constructor loads that tank from the serialized "LinTabX" variable when
 * possible and otherwise starts with a new TankDefinitionSt. getNextStep reads LinearizationMode
 * and StartWithNewTable only when leaving a step, so both must hold their final values before the
 * assistant moves on. getPageControl then maps the current step name to a page.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Tank;

using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  /// <summary>
  /// Summary description for LinearizationNavigator.
  /// </summary>
  public class LinearizationNavigator : AssiNavigator
  {
    /// <summary>
    /// Holds a LinTableMode value cast to int. The constructor sets it to TankCalculation. It is
    /// read when leaving step1 and every time a page is chosen for a mode-specific step.
    /// </summary>
    public int    LinearizationMode;
    /// <summary>
    /// Tank geometry being edited. It is non-null after construction, and its runtime type picks
    /// the branch taken after the "selection" step.
    /// </summary>
    public TankDefinitionBase tank;
    public LinTabManager Ltm;

    /// <summary>
    /// Online path only: when true the steps run volSelection, volScaling, volAdjustment, volTable;
    /// when false volSelection goes straight to volTable.
    /// </summary>
    public bool   StartWithNewTable;

    public LinearizationNavigator(DtmMethodArgument assiData, string assistentType)
      : base(assiData, assistentType)
    {
      DtmMethodArgument arg = assiData;

      labelId            = "3911";
      downloadRequest    = DownloadRequestMode.yes;

      Ltm                = new LinTabManager();
      LinearizationMode  = (int)LinTableMode.TankCalculation;

      string serLinCurve = "";
      serLinCurve        = arg.Variables.GetVariable("LinTabX").ValueStr;
      // Only a value starting with "<" is treated as a serialized curve; anything else, including
      // an empty string, gives a default tank.
      if(serLinCurve.StartsWith("<"))
      {
        // The "as" cast yields null when the deserialized object is not a TankDefinitionBase,
        // which the next check replaces with a default tank.
        tank             = LinCurveDefinition.DeSerialize(serLinCurve) as TankDefinitionBase;
        if(tank == null)
          tank           = new TankDefinitionSt();
      }
      else
        tank             = new TankDefinitionSt();          
    }

    protected override AssiStep getFirstStep(object assiData)
    {
      DtmMethodArgument arg = assiData as DtmMethodArgument;

      AssiStep s = null;

      // Any other assistant type gets a null first step.
      if(assistentType == "StartLinearizationAssistent")
      {
        s          = new AssiStep("step1", 1, "");
        s.LastStep = false;
      }
      return s;
    }

    protected override AssiStep getNextStep(object assiData)
    {
      DtmMethodArgument arg = assiData as DtmMethodArgument;

      AssiStep s = null;

      switch(CurrentStep.Name)
      {
        case "step1": // SelectionPage
          // OfflineTable uses the fixed number 2, while the other modes use CurrentStep.No + 1;
          // both give 2 because step1 is numbered 1. A mode value outside the four cases leaves s
          // null.
          if(LinearizationMode == (int)LinTableMode.OfflineTable)
            s          = new AssiStep("selection", 2, "");
          else if(LinearizationMode == (int)LinTableMode.TankCalculation)
            s          = new AssiStep("tankTable", CurrentStep.No + 1, "LinAssiTankTable");
          else if(LinearizationMode == (int)LinTableMode.PercentTable)
            s          = new AssiStep("percTable", CurrentStep.No + 1, "");
          else if(LinearizationMode == (int)LinTableMode.OnlineTable)
            s          = new AssiStep("volSelection", CurrentStep.No + 1, "");
          break;
        case "tankTable":
          s            = new AssiStep("tankCorrection", CurrentStep.No + 1, "");
          break;
        case "tankCorrection":
          s            = new AssiStep("fadingOutRangeP", CurrentStep.No + 1, "");
          break;
        case "fadingOutRangeP":
          s            = new AssiStep("final", CurrentStep.No + 1, "");
          s.LastStep   = true;
          break;
        case "percTable":
          s            = new AssiStep("percAdjustment", CurrentStep.No + 1, "");
          break;
        case "percAdjustment":
          s            = new AssiStep("percScaling", CurrentStep.No + 1, "");
          break;
        case "percScaling":
          s            = new AssiStep("final", CurrentStep.No + 1, "");
          s.LastStep   = true;
          break;
        case "volSelection":
          if(StartWithNewTable)
            s          = new AssiStep("volScaling", CurrentStep.No + 1, "");
          else
            s          = new AssiStep("volTable", CurrentStep.No + 1, "");
          break;
        case "volScaling":
          s            = new AssiStep("volAdjustment", CurrentStep.No + 1, "");
          break;
        case "volAdjustment":
          s            = new AssiStep("volTable", CurrentStep.No + 1, "");
          break;
        case "volTable":
          s            = new AssiStep("final", CurrentStep.No + 1, "");
          s.LastStep   = true;
          break;
        case "selection":
          // These are separate ifs, so a tank type matching none of them leaves s null. Trace for
          // TankDefinitionSt: step1 (1), selection (2), center (3), top (4), bottom (5), table
          // (6), emptyDistance (7), fadingOutRangeT (8), final (9). Sphere and segment skip
          // center, top and bottom.
          if(tank is TankDefinitionLy || tank is TankDefinitionSt)
            s          = new AssiStep("center", CurrentStep.No + 1, "TankEditCenter");
          if(tank is TankDefinitionSphere)
            s          = new AssiStep("sphere", CurrentStep.No + 1, "TankEditCenter");
          if(tank is TankDefinitionSegment)
            s          = new AssiStep("segment", CurrentStep.No + 1, "TankEditSegment");
          break;
        case "center":
          s            = new AssiStep("top", CurrentStep.No + 1, "TankEditCap");
          break;
        case "top":
          s            = new AssiStep("bottom", CurrentStep.No + 1, "TankEditCap");
          break;
        case "bottom":
          s            = new AssiStep("table", CurrentStep.No + 1, "");
          break;
        case "sphere":
          s            = new AssiStep("table", CurrentStep.No + 1, "");
          break;
        case "segment":
          s            = new AssiStep("table", CurrentStep.No + 1, "");
          break;
        case "table":
          s            = new AssiStep("emptyDistance", CurrentStep.No + 1, "");
          break;
        case "emptyDistance":
          s            = new AssiStep("fadingOutRangeT", CurrentStep.No + 1, "");
          break;
        case "fadingOutRangeT":
          s            = new AssiStep("final", CurrentStep.No + 1, "");
          s.LastStep   = true;
          break;
        case "final":
          // Returning null after "final" ends the step sequence.
          s = null;
          break;
        default:
          break;
      }
      return s;
    }

    protected override int MaxSteps
    {
      get{ return 1; }
    }

    public override IPageInterface getPageControl()
    {
      // The first and final pages do not depend on the mode, so they are checked before the mode
      // switch.
      if(CurrentStep.Name == "step1")
        return new LinearizationAssistentPage1();
      else if(CurrentStep.Name == "final")
        return new LinAssiFinal();

      switch(LinearizationMode)
      {
        // On the offline path only emptyDistance and fadingOutRangeT have their own pages;
        // selection, center, top, bottom, sphere, segment and table all show TankCalculationPage.
        case (int)LinTableMode.OfflineTable:
          switch(CurrentStep.Name)
          {
            case "emptyDistance":
              return new LinAssiEmptyDistance();
            case "fadingOutRangeT":
              return new LinAssiFadingOutRange();
            default:
              return new TankCalculationPage();
          }
        case (int)LinTableMode.TankCalculation:
          switch(CurrentStep.Name)
          {
            case "tankTable":
              return new LinAssiTankTable();
            case "tankCorrection":
              // The same LinAssiEmptyDistance page also serves the online volAdjustment step.
              return new LinAssiEmptyDistance();
            case "fadingOutRangeP":
              return new LinAssiFadingOutRange();
          }
          break;
        case (int)LinTableMode.PercentTable:
          switch(CurrentStep.Name)
          {
            case "percTable":
              return new LinAssiPercentTable();
            case "percAdjustment":
              return new LinAssiAdjustment();
            case "percScaling":
              return new LinAssiScaling();
          }
          break;
        case (int)LinTableMode.OnlineTable:
          switch(CurrentStep.Name)
          {
            case "volSelection":
              return new LinAssiVolSelection();
            case "volScaling":
              return new LinAssiScaling();
            case "volAdjustment":
              return new LinAssiEmptyDistance();
            case "volTable":
              return new LinAssiVolTable();
          }
          break;
        default:
          break;
      }
      // Reached when the step name is not on the current mode's path.
      return null;
    }

    /// <summary>
    /// Members are cast to int wherever they are compared with LinearizationMode.
    /// </summary>
    public enum LinTableMode
    {
      OfflineTable     = 0, 
      TankCalculation  = 1, 
      PercentTable     = 2,
      OnlineTable      = 3
    };
  }
}
