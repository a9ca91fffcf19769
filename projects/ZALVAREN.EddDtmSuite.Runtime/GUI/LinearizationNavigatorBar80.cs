/*
 * Drives a step-by-step linearization assistant. The constructor restores the tank shape from the
 * "LinTabX" variable and getFirstStep opens at "step1". Each getNextStep call then names the
 * successor of CurrentStep from LinearizationMode, StartWithNewTable, the tank's runtime type and
 * the active pressure application. getPageControl maps the current step name and LinearizationMode
 * to the page to show. Mode and flags are public fields read afresh on every call, so changing
 * them between steps changes the route from that point on.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  /// <summary>
  /// Summary description for LinearizationNavigatorBar80.
  /// </summary>
  public class LinearizationNavigatorBar80 : AssiNavigator
  {
    /// <summary>
    /// Typed as the nested enum here, unlike the int field in LinearizationNavigator.
    /// </summary>
    public LinearizationNavigatorBar80.LinTableMode
      LinearizationMode;

    /// <summary>
    /// Its runtime type picks the branch taken after "selection": Ly or St leads to "center",
    /// Sphere to "sphere", Segment to "segment".
    /// </summary>
    public TankDefinitionBase tank;
    public LinTabManagerBar Ltm;
    /// <summary>
    /// Read only at "volSelection". Its default false sends the online path straight from
    /// "volSelection" to "volTable".
    /// </summary>
    public bool   StartWithNewTable;

    public LinearizationNavigatorBar80(DtmMethodArgument assiData, string assistentType)
      : base(assiData, assistentType)
    {
      DtmMethodArgument arg = assiData;

      labelId            = "3911";
      downloadRequest    = DownloadRequestMode.yes;

      Ltm                = new LinTabManagerBar();
      // The default mode leads, in this class, to the tank geometry path through "selection".
      LinearizationMode  = LinTableMode.TankCalculation;

      string serLinCurve = "";
      serLinCurve        = arg.Variables.GetVariable("LinTabX").ValueStr;
      // Every path below leaves tank non-null. A curve that deserializes to something other than
      // TankDefinitionBase gets the same default as a missing curve, so "selection" then continues
      // to "center".
      if(serLinCurve.StartsWith("<"))
      {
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

      // Only "StartLinearizationBar80Assistent" yields a first step; any other type returns null.
      if(assistentType == "StartLinearizationBar80Assistent")
      {
        s          = new AssiStep("step1", 1, "");
        s.LastStep = false;
      }
      return s;
    }

    /// <summary>
    /// Every successor is numbered CurrentStep.No + 1 except "selection", which is always numbered
    /// 2. The method returns null for "final", for unknown names, and for "selection" when tank
    /// matches none of the four types.
    /// </summary>
    protected override AssiStep getNextStep(object assiData)
    {
      DtmMethodArgument arg = assiData as DtmMethodArgument;

      AssiStep s = null;

      switch(CurrentStep.Name)
      {
        case "step1": // SelectionPage
          // The TankCalculation and OfflineTable checks are separate ifs. Only OfflineTable is
          // chained to the later else-if branches, but the modes are exclusive, so at most one
          // branch assigns s.
          if(LinearizationMode == LinTableMode.TankCalculation)
          {
            // "measuredVariables" is inserted before the tank geometry path when
            // MeasuredVariablesVisible holds; otherwise the step jumps to "selection" with a fixed
            // step number of 2.
            if(MeasuredVariablesVisible(arg))
              s = new AssiStep("measuredVariables", CurrentStep.No + 1, "");
            else
             s          = new AssiStep("selection", 2, "");
          }
          if(LinearizationMode == LinTableMode.OfflineTable)
          {
            if(MeasuredVariablesVisible(arg))
              s        = new AssiStep("measuredVariables", CurrentStep.No + 1, "LinAssiTankTable");
            else
            s          = new AssiStep("tankTable", CurrentStep.No + 1, "LinAssiTankTable");
          }
          else if(LinearizationMode == LinTableMode.PercentTable)
            s          = new AssiStep("percTable", CurrentStep.No + 1, "");
          else if(LinearizationMode == LinTableMode.OnlineTable)
            s          = new AssiStep("volSelection", CurrentStep.No + 1, "");
          break;
        // Example for TankCalculation: step1(1), measuredVariables(2), selection(2), center(3).
        // Without the extra step it is step1(1), selection(2), center(3), so later numbers match
        // either way. For OfflineTable the extra step shifts tankTable from 2 to 3.
        case "measuredVariables":
          // This resumes the path the step1 branch would have taken without the extra step, so
          // both branches must stay in sync when either path changes.
          if(LinearizationMode == LinTableMode.TankCalculation)
            s = new AssiStep("selection", 2, "");
          else  if(LinearizationMode == LinTableMode.OfflineTable) 
          s        = new AssiStep("tankTable", CurrentStep.No + 1, "LinAssiTankTable");
         // PercentTable and OnlineTable leave s null here, but step1 never routes those modes to
         // "measuredVariables".
         break;
        case "tankTable":
          s          = new AssiStep("tankCorrection", CurrentStep.No + 1, "");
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
          // Here the online path names its correction step "volCorrection", and getPageControl
          // maps that name to the socket page.
          s            = new AssiStep("volCorrection", CurrentStep.No + 1, "");
          break;
        case "volCorrection":
          s            = new AssiStep("volTable", CurrentStep.No + 1, "");
          break;
        case "volTable":
          s            = new AssiStep("final", CurrentStep.No + 1, "");
          s.LastStep   = true;
          break;
        // An is-check on a null tank is false, so a null tank also leaves s null.
        case "selection":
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
          s = null;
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
      // These three names are checked before the mode switch, so each maps to the same page
      // whatever LinearizationMode holds.
      if(CurrentStep.Name == "step1")
        return new LinearizationAssistentPage1Bar80();
      else if(CurrentStep.Name == "final")
        return new LinAssiFinalBar80();
      else if(CurrentStep.Name == "measuredVariables")
        return new LinAssiMeasuredVariablesBar80();

      // In this class the geometry path belongs to TankCalculation and the table path to
      // OfflineTable, the reverse of the mapping in LinearizationNavigator.
      switch(LinearizationMode)
      {
        // No break is needed because every inner case, default included, returns.
        // TankCalculationPageBar80 serves selection, center, top, bottom, sphere, segment and
        // table.
        case LinTableMode.TankCalculation :
          switch(CurrentStep.Name)
          {
            case "emptyDistance"   : return new LinAssiSocketBar80();
            case "fadingOutRangeT" : return new LinAssiFadingOutRangeBar80();
            default                : return new TankCalculationPageBar80();
          }
        // Only three names have pages here. Any other OfflineTable step falls through to the final
        // null.
        case LinTableMode.OfflineTable :
          switch(CurrentStep.Name)
          {
            case "tankTable"       : return new LinAssiTankTableBar80();
            case "tankCorrection"  : return new LinAssiSocketBar80();
            case "fadingOutRangeP" : return new LinAssiFadingOutRangeBar80();
          }
          break;
        case LinTableMode.PercentTable :
          switch(CurrentStep.Name)
          {
            case "percTable"       : return new LinAssiPercentTableBar80();
            case "percAdjustment"  : return new LinAssiAdjustmentBar80();
            case "percScaling"     : return(new LinAssiScalingBar80());
          }
          break;
        case LinTableMode.OnlineTable :
          switch(CurrentStep.Name)
          {
            case "volSelection"    : return new LinAssiVolSelectionBar80();
            case "volScaling"      : return new LinAssiScalingBar80();
            case "volCorrection"   : return new LinAssiSocketBar80();
            case "volTable"        : return new LinAssiVolTableBar80();
          }
          break;
        default:
          break;
      }
      // Reached when the current mode has no page for the step name, e.g. "tankTable" while the
      // mode is PercentTable.
      return null;
    }

    /// <summary>
    /// True when active application 2 is used without a distance unit, or when active application 5
    /// is used. Since &amp;&amp; binds tighter than ||, 5 needs no unit check.
    /// </summary>
    private bool MeasuredVariablesVisible(DtmMethodArgument arg)
    {
      bool result = false;

      // A new helper is created on every call.
      P3BarFunctions f = new P3BarFunctions();
      int iAp          = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
      // Examples: iAp 2 with a distance unit gives false, iAp 2 without one gives true, iAp 5
      // gives true, and any other value gives false.
      if(iAp == 2 && !f.IsDistanceUnit(arg) || iAp == 5)
        result = true;

      return result;
    }

    /// <summary>
    /// getNextStep and getPageControl compare LinearizationMode against these members, and the
    /// numeric values equal the int casts used in LinearizationNavigator.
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
