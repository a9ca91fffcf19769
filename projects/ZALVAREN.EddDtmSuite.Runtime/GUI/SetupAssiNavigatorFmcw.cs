/*
 * Runs a step-by-step setup wizard for a device whose bus type comes from the context's device
 * type id. The constructor stores a serialized copy of the device variables when both the device
 * name and the serial number are fully loaded, and sets the step total by bus type. getNextStep
 * picks each next step from the current step's name and, after adjustment, from the bus type.
 * getPageControl maps the current step name to a page and first refreshes CurrentPageInfo with
 * step-number-of-total text.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
public class SetupAssiNavigatorFmcw : AssiNavigator
  {

     #region properties

    /*
     * Setup-Assistant  Mode
     */
    public enum Modes { internet, file, manual, expert };

    public Modes Mode;

    /*
     * Enum for RestoreMode
     */
    public enum RestoreModes { dtm, file, none };

    /*
     * Restore Mode
     */
    public RestoreModes RestoreMode = RestoreModes.dtm;

    /*
     * Serialnumber of connected Device 
     */
    public string SerialNumber;
    /*
     * Flag, if special parameters should not be sent to Device
     */
    public bool SaveSpecialParameters = false;
    /*
     * Flag, if the false signals should not be sent to Device
     */
    public bool SaveFalseSignals = false;
    /*
     * Variables DataObject-Serialization
     */
    public string DevDataBackup;
    public string OnlineXmlData;
    public string FileXmlData;
    public string DtmSubDevTypeId;
    public string DeviceSubDevTypeId;
    public string DeviceName;
    public int DeviceVersion = 0;

    /* Steuert die Anzeige von Einheiten für den Gasanteil beim Schnellstartassi */
    private bool interfaceGasPhase = true;

    ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary;
    private DtmContext context;

    /// <summary>
    /// Step total used in the page info text and returned by MaxSteps; the constructor sets it
    /// again, so the initializer here has no effect.
    /// </summary>
    private int      maxStep = 4;
    private string   currentPageInfo = "";

     #endregion properties

     #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public SetupAssiNavigatorFmcw( DtmMethodArgument assiData, string assistentType ) 
      : base( assiData, assistentType )
    {
      DtmMethodArgument dma = assiData;

      /*
       * Variables DataObject-Serialization
       */
      DevDataBackup = "";

      dictionary = dma.Dictionary;
      context = dma.Context;
      DtmSubDevTypeId = dma.Context.DeviceTypeId;
      DeviceSubDevTypeId = "";

      downloadRequest = DownloadRequestMode.no;

      // Serializes only when both variables report allDataLoaded; in every other case
      // DevDataBackup stays the empty string set above.
      if( (dma.Variables.GetVariable( "DeviceName" ).Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded) && (dma.Variables.GetVariable( "Serialnumber" ).Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded) )
        DevDataBackup = dma.Variables.Serialize();

      P3PulsFlexFunctions flex = new P3PulsFlexFunctions();
      ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId( context.DeviceTypeId );
      ZalvarenSubDeviceId.BusTypes bus = subId.BusType;

      // Matches the page path: on hart and ff, deviceData (1), application (2), adjustment (3) and
      // additional (4) give 4 steps. On pb, outputPA is added at 4 and additional moves to 5, so
      // the total is 5.
      maxStep = 4;
      if( bus == ZalvarenSubDeviceId.BusTypes.pb )
        maxStep++;
    }

    #endregion Constructor





    #region public methods

    protected override AssiStep getFirstStep( Object assiData )
    {
      DtmMethodArgument dma = assiData as DtmMethodArgument;
      AssiStep step = null;
      labelId = "";

      // Always starts at deviceData with number 1, so the "intro" case in getNextStep is not
      // reached from this start.
      step = new AssiStep( "deviceData", 1, "" );
      return step;
    }

    protected override AssiStep getNextStep( Object assiData )
    {
      DtmMethodArgument dma = assiData as DtmMethodArgument;
      P3PulsFlexFunctions flex = new P3PulsFlexFunctions();
      AssiStep step = null;
      ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId( context.DeviceTypeId );
      ZalvarenSubDeviceId.BusTypes bus = subId.BusType;

      // Each new step is numbered one above the current step. A step name with no case leaves step
      // null.
      switch( base.CurrentStep.Name )
      {
        case "intro":
          step = new AssiStep( "deviceData", base.CurrentStep.No + 1, "" );
          break;

        case "deviceData":
          step = new AssiStep( "application", base.CurrentStep.No + 1, "" );
          break;

        case "application":
          step = new AssiStep( "adjustment", base.CurrentStep.No + 1, "" );
          break;

        case "adjustment":
          // A bus type not listed here leaves step null after adjustment.
          switch( bus )
          {
            case ZalvarenSubDeviceId.BusTypes.hart4L:
            case ZalvarenSubDeviceId.BusTypes.hart2L1:
            case ZalvarenSubDeviceId.BusTypes.hart2L2:
              step = new AssiStep( "additional", base.CurrentStep.No + 1, "" );
              // Marks additional as the last step on the hart and ff paths. On pb it is marked
              // last after outputPA.
              step.LastStep = true;
              break;
            case ZalvarenSubDeviceId.BusTypes.pb:
              step = new AssiStep( "outputPA", base.CurrentStep.No + 1, "" );
              break;
            case ZalvarenSubDeviceId.BusTypes.ff:
              step = new AssiStep( "additional", base.CurrentStep.No + 1, "" );
              step.LastStep = true;
              break;
          }
          break;

        case "outputPA":
          step = new AssiStep( "additional", base.CurrentStep.No + 1, "" );
          step.LastStep = true;
          break;

        case "additional":
          // "final" has no page in getPageControl, so a page request for it returns null.
          step = new AssiStep( "final", base.CurrentStep.No + 1, "" );
          break;
      }
      return step;
    }

    #endregion public methods

     #region protected methods

    protected override int MaxSteps
    {
      get
      {
        return maxStep;
      }
    }

    /// <summary>
    /// determine actual page by current step.
    /// </summary>
    /// <returns></returns>
    public override IPageInterface getPageControl()
    {
      // Filled from the current step number and maxStep. For example, on pb the adjustment step
      // gives 3 and 5.
      currentPageInfo = dictionary.Text( "author_sId_120104_144753", base.CurrentStep.No.ToString(), maxStep.ToString() );

      // Step names without a page, such as "intro" and "final", fall to default and return null.
      switch( base.CurrentStep.Name )
      {
        case "deviceData":
          return new DeviceDataPageFmcw();

        case "application":
          return new ApplicationPageFmcw();

        case "adjustment":
          return new AdjustmentPageFmcw();

        case "outputPA":
          return new OutputPAPageFmcw();

        case "additional":
          return new AdditionalPageFmcw();

        default:
          return null;
      }
    }


    #endregion protected methods


    public bool InterfaceGasPhase { get { return interfaceGasPhase; } set { this.interfaceGasPhase = value; } }
    /// <summary>
    /// Returns only the number of the base step. Inside this class, base.CurrentStep is used
    /// wherever the step name is needed.
    /// </summary>
    public int CurrentStep { get { return base.CurrentStep.No; } }
    /// <summary>
    /// The setter can change the total after construction, and that changes both the page info text
    /// and MaxSteps.
    /// </summary>
    public int MaxStep { get { return maxStep; } set { maxStep = value; } }
    public string CurrentPageInfo { get { return currentPageInfo; } set { currentPageInfo = value; } }

  }
}
