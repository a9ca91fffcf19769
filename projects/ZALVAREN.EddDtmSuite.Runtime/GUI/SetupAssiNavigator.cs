/*
 * Drives a device setup wizard by deciding which page follows the current one and how many steps
 * the run is expected to have. The constructor takes the text dictionary and context from the
 * method argument. It keeps a serialized copy of the instance variables when the device name and
 * serial number are loaded, and estimates the step count. getFirstStep starts at "deviceData".
 * getNextStep then walks the current step name through a fixed graph that depends on bus type,
 * medium type and visible functions, and marks "additional" as the last step. getPageControl maps
 * the current step name to a page and builds a progress text from the step number and step count.
 */
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  public class SetupAssiNavigator : AssiNavigator
  {
    #region <Properties>

    public enum Modes { internet, file, manual, expert }
    public enum RestoreModes { dtm, file, none }
    public SetupAssiNavigator.Modes Mode;
    public SetupAssiNavigator.RestoreModes RestoreMode;
    public string SerialNumber;
    public bool SaveSpecialParameters;
    public bool SaveFalseSignals;
    public string DevDataBackup;
    public string OnlineXmlData;
    public string FileXmlData;

    public string DtmSubDevTypeId;
    public string DeviceSubDevTypeId;
    public string DeviceName;
    public int DeviceVersion;

    private bool interfaceGasPhase = true;
    /// <summary>
    /// The initial 7 is overwritten with the computed count in the constructor.
    /// </summary>
    private int maxStep = 7;
    private string currentPageInfo = "";

    #endregion

    #region <Fields>

    TextProvider dictionary;
    DtmContext context;

    #endregion


    #region <Constructor>
    public SetupAssiNavigator(DtmMethodArgument assiData, string assistentType)
      : base(assiData, assistentType)
    {
      DtmMethodArgument deviceDtmMethodArgument = assiData;

      this.DevDataBackup = "";
      dictionary = deviceDtmMethodArgument.Dictionary;
      context = deviceDtmMethodArgument.Context;
      this.DtmSubDevTypeId = deviceDtmMethodArgument.Context.DeviceTypeId;
      this.DeviceSubDevTypeId = "";
      this.downloadRequest = DownloadRequestMode.no;

      // The backup is only taken when both variables report all data loaded; otherwise
      // DevDataBackup stays empty.
      if (deviceDtmMethodArgument.Variables.GetVariable("DeviceName").Status == InstanceDataStatusTypes.allDataLoaded
        && deviceDtmMethodArgument.Variables.GetVariable("Serialnumber").Status == InstanceDataStatusTypes.allDataLoaded)
        this.DevDataBackup = deviceDtmMethodArgument.Variables.Serialize();

      P3PulsFlexFunctions p3 = new P3PulsFlexFunctions();

      // find maximum step
      ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);
      ZalvarenSubDeviceId.BusTypes busType = id.BusType;

      int mediumType = deviceDtmMethodArgument.Variables.GetVariable("MediumType").ValueInt;
      // Starts from 5, subtracts one for open-channel flow or, otherwise, when false-signal
      // suppression is hidden, then adds one for HART with a visible second output. For example,
      // mediumType 0 with suppression visible on HART with output 2 gives 6, while mediumType 1 on
      // a non-HART device gives 4.
      maxStep = 5;

      if (mediumType == 1) // flow in open channel
        maxStep--;
      else if (p3.StoersignalausblendungActionP3Visible(deviceDtmMethodArgument) == false)
        maxStep--;

      if (p3.IsHart(deviceDtmMethodArgument) && p3.CurrentOutput2Visible(deviceDtmMethodArgument))
        maxStep++;

    }

    #endregion



    #region <AssiNavigator Members>

    protected override AssiStep getFirstStep(object assiData)
    {
      DtmMethodArgument dev = assiData as DtmMethodArgument;
      AssiStep firstStep = null;
      this.labelId = "";

      firstStep = new AssiStep("deviceData", 1, "");		// first step must be 1

      return firstStep;
    }


    protected override AssiStep getNextStep(object assiData)
    {
      DtmMethodArgument dev = assiData as DtmMethodArgument;
      P3PulsFlexFunctions p3 = new P3PulsFlexFunctions();

      AssiStep nextStep = null;
      // The bus type comes from the stored context's device type id, not from the argument passed
      // in.
      ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);
      ZalvarenSubDeviceId.BusTypes busType = id.BusType;
      int mediumType = dev.Variables.GetVariable("MediumType").ValueInt;

      // Every transition numbers the new step as the current number plus one, so No counts the
      // pages visited.
      switch (base.CurrentStep.Name)
      {
        case "intro":
          nextStep = new AssiStep("deviceData", base.CurrentStep.No + 1, "");
          break;

        case "deviceData":
          nextStep = new AssiStep("application", base.CurrentStep.No + 1, "");
          break;

        case "application":
          nextStep = new AssiStep("adjustmentInterface", base.CurrentStep.No + 1, "");

          // find maximum step
          maxStep = 5;

          if (mediumType == 1) // flow in open channel
            maxStep--;
          else if (p3.StoersignalausblendungActionP3Visible(dev) == false)
            maxStep--;

          if (p3.IsHart(dev) && p3.CurrentOutput2Visible(dev))
            maxStep++;

          break;

        case "adjustmentInterface":
         // Only the three HART variants, pb and ff are handled; any other bus type leaves nextStep
         // null.
         switch (busType)
          {
            case ZalvarenSubDeviceId.BusTypes.hart4L:
            case ZalvarenSubDeviceId.BusTypes.hart2L1:
            case ZalvarenSubDeviceId.BusTypes.hart2L2:
              // For HART the second output page comes first, then false-signal suppression, and if
              // neither is visible "additional" becomes the last step directly.
              if (p3.CurrentOutput2Visible(dev))
                nextStep = new AssiStep("output2", base.CurrentStep.No + 1, "");
              else if (p3.StoersignalausblendungActionP3Visible(dev))
                nextStep = new AssiStep("falseSignal", base.CurrentStep.No + 1, "");
              else
              {
                nextStep = new AssiStep("additional", base.CurrentStep.No + 1, "");
                nextStep.LastStep = true;
              }
              break;

            // Profibus always shows the PA output page; the false-signal decision is made when
            // leaving it.
            case ZalvarenSubDeviceId.BusTypes.pb:
              nextStep = new AssiStep("outputPA", base.CurrentStep.No + 1, "");
              break;

            case ZalvarenSubDeviceId.BusTypes.ff:
              if (p3.StoersignalausblendungActionP3Visible(dev))
                nextStep = new AssiStep("falseSignal", base.CurrentStep.No + 1, "");
              else
              {
                nextStep = new AssiStep("additional", base.CurrentStep.No + 1, "");
                nextStep.LastStep = true;
              }

              break;
          }

          break;

        // Both output pages converge here and apply the same false-signal check as the ff branch.
        case "output2":
        case "outputPA":
          if (p3.StoersignalausblendungActionP3Visible(dev))
            nextStep = new AssiStep("falseSignal", base.CurrentStep.No + 1, "");
          else
          {
            nextStep = new AssiStep("additional", base.CurrentStep.No + 1, "");
            nextStep.LastStep = true;
          }
          break;

        case "falseSignal":
          nextStep = new AssiStep("additional", base.CurrentStep.No + 1, "");
          nextStep.LastStep = true;
          break;

        // "final" follows the last step, and getPageControl returns no page for it.
        case "additional":
          nextStep = new AssiStep("final", base.CurrentStep.No + 1, "");
          break;

      }


      // Null is returned for "final" and for any step name not listed above.
      return nextStep;
    }


    protected override int MaxSteps
    {
      get { return maxStep; }
    }

    public override IPageInterface getPageControl()
    {
      // The progress text is set before the page is chosen, so it is updated even when no page is
      // returned; it is formatted from the current step number and maxStep.
      currentPageInfo = dictionary.Text("jdoe_sId_120104_144753", base.CurrentStep.No.ToString(), maxStep.ToString());

      switch (base.CurrentStep.Name)
      {
        case "deviceData": return new DeviceDataPage();
        case "application": return new ApplicationPage();
        case "adjustmentInterface": return new AdjustmentInterfacePage();
        case "linearisation": return new LinearisationPage();
        case "output": return new OutputPage();
        case "output2": return new Output2Page();
        case "outputPA": return new OutputPAPage();
        case "falseSignal": return new FalseSignalPage();
        case "additional": return new AdditionalPage();
        // "final" yields no page, the same result as an unknown step name.
        case "final": return null;
      }

      return null; // page not implemented or not useful
    }
    #endregion
    #region <additional properties and methods>

    /// <summary> Get the flag for the interface's gasphase </summary>
    public bool InterfaceGasPhase
    {
      get { return interfaceGasPhase; }
      set { interfaceGasPhase = value; }
    }

    /// <summary> Get the current step </summary>
    public int CurrentStep
    {
      // This hides the base CurrentStep and exposes only its number.
      get { return (base.CurrentStep.No); }
    }

    /// <summary> Get the current max. step </summary>
    public int MaxStep
    {
      get { return (maxStep); }
      // A value set here lasts until the next step out of "application", which recomputes maxStep.
      set { maxStep = value; }
    }

    /// <summary> Get the current page info </summary>
    public string CurrentPageInfo
    {
      get { return currentPageInfo; }
      set { currentPageInfo = value; }
    }

    #endregion
  }
}
