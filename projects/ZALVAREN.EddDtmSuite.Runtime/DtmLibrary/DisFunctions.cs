/*
 * Supplies the device-specific callbacks the DTM runtime uses to build the measured-value, trend
 * and diagnosis pages, the selection lists, the post-edit and post-read hooks, and the import
 * checks for one device family. Most decisions branch first on IsDeviceWithHartCommunication and
 * then on the PlicscomPageIdSel view id, which DisplayValue2Visible to DisplayValue4Visible
 * compare with DisplayViewSelection to decide how many displayed-value rows exist. The page lists
 * attach GetMvItemData delegates that later look up DynVal elements by name in the dynamic XML.
 * For each displayed value, its selection picks one of the HartPvState to HartQvState entries or
 * Loopstatus, and DiagnoseText turns the state number into text. The class keeps no fields of its
 * own; all shared state is in arg.Variables, which the post-edit and post-read hooks rewrite and
 * then mark offline-changed or loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;


using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
  /// <summary>
  /// Sensor-Functions which can be used by metScanPR DTMs
  /// </summary>
  public class DisFunctions : DtmMethodsBase
  {
    #region consts

    /// <summary>
    /// Display value selection
    /// </summary>
    public enum DisplayValueSelection
    {
      /// <summary>
      /// These numbers are compared directly with the raw ValueInt of the DisplayedValueNSel
      /// variables, so renumbering changes which selection is recognised. Scaled is 3 and PV to QV
      /// are 11 to 14, so the values are not contiguous.
      /// </summary>
      SensorValue = 0,
      Scaled = 3,
      PV = 11,
      SV = 12,
      TV = 13,
      QV = 14
    }

    /// <summary>
    /// Display view selection
    /// </summary>
    public enum DisplayViewSelection
    {
      /// <summary>
      /// View ids are compared with &gt;= in DisplayValue2Visible to DisplayValue4Visible and
      /// IsHartVariableUsed, so the numeric order carries meaning. For example, Values3 (10004)
      /// shows displayed values 1 to 3, and both ValueUnitTag and ValueUnitTagGraph show value 1
      /// only.
      /// </summary>
      ValueUnitTag = 10001,
      ValueUnitTagGraph = 10002,
      Values2 = 10003,
      Values3 = 10004,
      Values4 = 10005
    }

    /// <summary>
    /// This enum indicates if the device is communicating with HART or COMMON_PRACTICE
    /// </summary>
    public enum HartCommunicationConfig
    {
      /// <summary>
      /// A HartCommunication value of 820 counts as HART in IsDeviceWithHartCommunication, and
      /// CheckImportData compares the imported string with "820". Every other value, 821 included,
      /// takes the non-HART branch.
      /// </summary>
      HART = 820,
      Current = 821
    }
    
    /// <summary>
    /// Master Mode selection for HART communication
    /// </summary>
    public enum HartMasterModeSelection
    {
      /// <summary>
      /// These numbers match what PostReadHartMasterMode writes into HartMasterModeSel from bit 1
      /// of HartMasterMode: 1 when the bit is set and 0 when it is clear.
      /// </summary>
      Primary = 1,
      Secondary = 0
    }

    /// <summary>
    /// Unit number reserved for the user-defined unit. GetUnitList binds it to the UserDefinedUnit
    /// text, ScalingUnitList gives it a fixed dictionary label, and UserDefinedUnitSelected and its
    /// negation test ScalingUnitSel against it.
    /// </summary>
    public const int UserDefinedUnitNo = 245;

    #endregion

    #region DTM-Conifg

    /// <summary>
    /// Constructor
    /// </summary>
    public DisFunctions()
      : base()
    {
    }

    /// <summary>
    /// Sichtbarkeit der P1-Page
    /// </summary>
    /// <param name="context">Subdevice context</param>
    /// <returns>true if the P1-Page of the DTM is visible; else false</returns>
    public override bool ConfigPageVisible(DtmContext context)
    {
      // The page is reported visible for every context; the context argument is not read.
      return true;
    }

    /// <summary>
    /// List of change counter part names incl. separator character (;
    /// </summary>
    /// <returns></returns>
    public override string GetChangeCounterList(DtmMethodArgument arg)
    {
      // The four part names come back as one comma-separated string, whatever the argument holds.
      return "ChangeCounterSb,ChangeCounterEb,ChangeCounterFb,ChangeCounterAb";
    }

    /// <summary>
    /// Header text for columns 2 in sensor group page parameter table
    /// </summary>
    /// <param name="arg">function arguments</param>
    /// <returns>text </returns>
    public override string SgHeaderTextCol2(DtmMethodArgument arg)
    {
      return "";
    }

    #endregion

    #region Messwertanzeige

    /// <summary>
    /// Liste der Messwerte die im Navigationsbereich angezeigt werden
    /// </summary>
    /// <returns></returns>
    [DtmFunction("Liste der Messwerte die im Navigationsbereich angezeigt werden")]
    [UsedVariables("")]
    public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
    {
      MetScanPrMethods functions = GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

      // In HART mode the list starts with DisplayedValue1 and adds values 2 to 4 only as far as
      // the selected view allows. Without HART it holds the fixed pair SensorValue and
      // ScaledValue.
      MvItemInfoList mvList = new MvItemInfoList();

      if (IsDeviceWithHartCommunication(arg))
      {
        // The item name is also the DynVal name that GetMvItemDataSensorValue reads. With "Sel"
        // appended, it names the selection variable that chooses the state entry, here
        // DisplayedValue1Sel.
        mvList.Items.Add(new MvItemInfo("DisplayedValue1", arg.Dictionary.Text("dev1_sId_120206_081830"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));

        if (DisplayValue2Visible(arg))
        {
          mvList.Items.Add(new MvItemInfo("DisplayedValue2", arg.Dictionary.Text("Dev2_sId_120418_125019"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }

        if (DisplayValue3Visible(arg))
        {
          mvList.Items.Add(new MvItemInfo("DisplayedValue3", arg.Dictionary.Text("Dev2_sId_130925_155243"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }

        if (DisplayValue4Visible(arg))
        {
          mvList.Items.Add(new MvItemInfo("DisplayedValue4", arg.Dictionary.Text("Dev2_sId_130925_155404"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }
      }
      else
      {
        // For these two names, GetMvItemDataSensorValue looks for SensorValueSel and
        // ScaledValueSel. When either is absent, the state falls back to Loopstatus.
        mvList.Items.Add(new MvItemInfo("SensorValue", arg.Dictionary.Text("18"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        mvList.Items.Add(new MvItemInfo("ScaledValue", arg.Dictionary.Text("10"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
      }

      return mvList;
    }

    /// <summary>
    /// Liste der Messwerte die im Trend angezeigt werden
    /// </summary>
    /// <returns></returns>
    [DtmFunction("Liste der Messwerte die im Trend angezeigt werden")]
    [UsedVariables("")]
    public override MvItemInfoList MeasValueTrendList(DtmMethodArgument arg)
    {
      // The trend reuses the navigation list unchanged, so any item added to MeasValueList also
      // appears in the trend.
      return MeasValueList(arg);
    }

    /// <summary>
    /// Liste der Messwerte die auf der Messwert-Page angezeigt werden
    /// </summary>
    /// <returns></returns>
    [DtmFunction("Liste der Messwerte die auf der Messwert-Page angezeigt werden")]
    [UsedVariables("")]
    public override MvItemInfoList MeasValuePageList(DtmMethodArgument arg)
    {
      MetScanPrMethods functions = GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

      MvItemInfoList mvList = new MvItemInfoList();
      mvList.Blocks = new MvItemInfoListCollection();

      // All rows sit in one block that carries GetMvItemDataDeviceState as its own delegate, while
      // each row brings GetMvItemDataSensorValue.
      MvItemInfoList paramList = new MvItemInfoList("Values", arg.Dictionary.Text("2001"), MvItemInfoList.ViewTypeSelection.parammeterList,
        new GetMvItemData(GetMvItemDataDeviceState));
      mvList.Blocks.Add(paramList);

      // The rows follow the same rules as MeasValueList, so a change to which displayed values
      // appear has to be made in both methods.
      if (IsDeviceWithHartCommunication(arg))
      {
        paramList.Items.Add(new MvItemInfo("DisplayedValue1", arg.Dictionary.Text("dev1_sId_120206_081830"),
          MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));

        if (DisplayValue2Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue2", arg.Dictionary.Text("Dev2_sId_120418_125019"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }

        if (DisplayValue3Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue3", arg.Dictionary.Text("Dev2_sId_130925_155243"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }

        if (DisplayValue4Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue4", arg.Dictionary.Text("Dev2_sId_130925_155404"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        }
      }
      else
      {
        paramList.Items.Add(new MvItemInfo("SensorValue", arg.Dictionary.Text("18"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
        paramList.Items.Add(new MvItemInfo("ScaledValue", arg.Dictionary.Text("10"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataSensorValue)));
      }

      return mvList;
    }

    /// <summary>
    /// Returns the display value for a displayed value item e.g. "12,56"
    /// </summary>
    /// <param name="dynInfo"></param>
    /// <param name="itemName"></param>
    /// <param name="arg"></param>
    /// <returns></returns>
    public DynamicItemData GetMvItemDataSensorValue(
        System.Xml.XmlElement dynInfo,
        string itemName,
        DtmMethodArgument arg)
    {
      DynamicValueParameter dynValItemData = new DynamicValueParameter();

      // Looks up the DynVal element whose name attribute equals itemName. Its attributes are read
      // without a null check, so the dynamic XML has to contain an entry for every item name given
      // to this delegate.
      XmlElement dynValue = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + itemName + "\"]");

      dynValItemData.UnitText = dynValue.GetAttribute("unitStr");
      dynValItemData.ValueText = dynValue.GetAttribute("valueStrFm");

      // Default state source, kept when there is no itemName+"Sel" variable or when its selection
      // is not PV to QV, for example SensorValue 0 or Scaled 3.
      string stateStatus = "Loopstatus";
      InstanceVariable var = arg.Variables.GetVariable(itemName + "Sel");
      if (var != null)
      {
        // The four tests compare against distinct values, so at most one of them matches. For
        // example, DisplayedValue2Sel = 12 (SV) takes the state from HartSvState, while 3 keeps
        // Loopstatus.
        int sensorValueSel = var.ValueInt;

        if ((int)DisFunctions.DisplayValueSelection.PV == sensorValueSel)
        {
          stateStatus = "HartPvState";
        }

        if ((int)DisFunctions.DisplayValueSelection.SV == sensorValueSel)
        {
          stateStatus = "HartSvState";
        }

        if ((int)DisFunctions.DisplayValueSelection.TV == sensorValueSel)
        {
          stateStatus = "HartTvState";
        }

        if ((int)DisFunctions.DisplayValueSelection.QV == sensorValueSel)
        {
          stateStatus = "HartQvState";
        }
      }

      // When the chosen state entry is missing, StateIcon and StateInfo keep whatever defaults
      // DynamicValueParameter gives them, while value and unit are still filled.
      XmlElement stateValue = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + stateStatus + "\"]");
      if (stateValue != null)
      {
        int state = DtmMethodsBase.IntParse(stateValue.GetAttribute("valueStr"));

        // A warning appears only when the status attribute is exactly "3", the entry is not
        // disabled, and the state is nonzero. Any other status, a disabled entry or state 0 clears
        // both icon and text.
        if (stateValue.GetAttribute("status") != "3"
            || stateValue.GetAttribute("enabled") == "0")
        {
          dynValItemData.StateIcon = DynamicValueParameter.StateIconSelection.NoIcon;
          dynValItemData.StateInfo = "";
        }
        else if (state == 0)
        {
          dynValItemData.StateIcon = DynamicValueParameter.StateIconSelection.NoIcon;
          dynValItemData.StateInfo = "";
        }
        else
        {
          dynValItemData.StateIcon = DynamicValueParameter.StateIconSelection.Warning;
          // Builds text key 149, a colon, then DiagnoseText(state). For example, state 8 yields
          // key 149's text followed by ": " and the text for key 28799.
          dynValItemData.StateInfo = arg.Dictionary.Text("149") + ": " + DiagnoseText(arg, state);
        }
      }

      return dynValItemData;
    }

    /// <summary>
    /// Alle Messwerte
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Als Anzeigewert genutzte HART Variable")]
    [UsedVariables("DisplayedValue1Sel,DisplayedValue2Sel,DisplayedValue3Sel,DisplayedValue4Sel")]
    public bool IsHartVariableUsed(DtmMethodArgument arg, DisplayValueSelection hartValue)
    {
      // Without HART communication no displayed value is checked, so the method returns false
      // without reading PlicscomPageIdSel or any selection variable.
      if (IsDeviceWithHartCommunication(arg))
      {
        for (int i = 1; i <= 4; i++)
        {
          // PlicscomPageIdSel counts views from 10001 upward; display value 1 always takes part and
          // display value i above 1 only once the view id is at least 10001 + i. With Values3
          // (10004), values 1 to 3 are checked and value 4 is not.
          if ((i == 1 || arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= 10001 + i)
            && arg.Variables.GetVariable("DisplayedValue" + i.ToString() + "Sel").ValueInt == (int) hartValue)
          {
            // Returns on the first displayed value whose selection equals hartValue. For example,
            // DisplayedValue1Sel = 11 with hartValue PV is true in every view, because value 1
            // does not depend on the view id.
            return true;
          }
        }
      }
      return false;
    }

    #endregion

    #region Diagnosis Displaying

    /// <summary>
    /// Liste der Diagnosewerte die auf der Diagnose-Page angezeigt werden (momentan nur für MET gültig!)
    /// </summary>
    /// <returns></returns>
    [DtmFunction("Liste der Diagnosewerte die auf der Diagnose-Page angezeigt werden (momentan nur für MET gültig!)")]
    [UsedVariables("")]
    public override MvItemInfoList DiagValuePageList(DtmMethodArgument arg)
    {
      MetScanPrMethods functions = GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

      // HART devices get three blocks: the state block with the displayed values, the Inputs
      // parameter block, and the InputsStatistics table. Non-HART devices get the state block
      // alone, as a diagPage view.
      MvItemInfoList mvList = new MvItemInfoList();
      mvList.Blocks = new MvItemInfoListCollection();

      // device state
      if (IsDeviceWithHartCommunication(arg))
      {
        MvItemInfoList paramList = new MvItemInfoList("ZalvarenState", arg.Dictionary.Text("3606"), MvItemInfoList.ViewTypeSelection.parammeterList,
          new GetMvItemData(GetMvItemDataDeviceState));
        mvList.Blocks.Add(paramList);

        // These rows use GetMvItemDataDisplayValue, which fills only a state text, whereas the
        // measured-value pages use GetMvItemDataSensorValue with value, unit and icon.
        paramList.Items.Add(new MvItemInfo("DisplayedValue1", arg.Dictionary.Text("dev1_sId_120206_081830"),
          MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataDisplayValue)));

        if (DisplayValue2Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue2", arg.Dictionary.Text("Dev2_sId_120418_125019"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataDisplayValue)));
        }

        if (DisplayValue3Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue3", arg.Dictionary.Text("Dev2_sId_130925_155243"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataDisplayValue)));
        }

        if (DisplayValue4Visible(arg))
        {
          paramList.Items.Add(new MvItemInfo("DisplayedValue4", arg.Dictionary.Text("Dev2_sId_130925_155404"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataDisplayValue)));
        }

        // The Inputs block itself has no delegate; its rows bring GetMvItemDataParameter, except
        // SensorState, which is a label without a data delegate.
        paramList = new MvItemInfoList("Inputs", arg.Dictionary.Text("4342"), MvItemInfoList.ViewTypeSelection.parammeterList, null);
        mvList.Blocks.Add(paramList);

        paramList.Items.Add(new MvItemInfo("SensorType", arg.Dictionary.Text("3303"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("SensorTag", arg.Dictionary.Text("2902"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("SensorSnr", arg.Dictionary.Text("1099"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("SensorState", arg.Dictionary.Text("3623"), MvItemInfo.ContolTypeSelection.label));
        // Each of the eight HartDeviceState_N rows shows one bit of the SensorState value.
        // GetMvItemDataParameter reads N from character 16 of the name, so these names must keep
        // exactly this form.
        paramList.Items.Add(new MvItemInfo("HartDeviceState_0", arg.Dictionary.Text("3632"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_1", arg.Dictionary.Text("3631"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_2", arg.Dictionary.Text("3630"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_3", arg.Dictionary.Text("3629"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_4", arg.Dictionary.Text("3628"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_5", arg.Dictionary.Text("3627"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_6", arg.Dictionary.Text("3626"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));
        paramList.Items.Add(new MvItemInfo("HartDeviceState_7", arg.Dictionary.Text("3625"), MvItemInfo.ContolTypeSelection.textBox, new GetMvItemData(GetMvItemDataParameter)));

        // Three columns, each 70 wide. GetMvItemInputStatistics always adds four rows (PV, SV, TV,
        // QV) of three cells each, so headers, widths and row cells must stay the same length and
        // order.
        paramList = new MvTableItemInfo("InputsStatistics", arg.Dictionary.Text("6461"), MvItemInfoList.ViewTypeSelection.diagTable,
          new string[] { arg.Dictionary.Text("Dev2_sId_131001_152625"), arg.Dictionary.Text("3516"), 
            arg.Dictionary.Text("6451") }, new int[] { 70, 70, 70 },
          new GetMvItemData(GetMvItemInputStatistics));
        mvList.Blocks.Add(paramList);
      }
      else
      {
        // The non-HART state block uses the diagPage view, not parammeterList, and has no
        // displayed-value rows under it.
        MvItemInfoList paramList = new MvItemInfoList("ZalvarenState", arg.Dictionary.Text("3606"), MvItemInfoList.ViewTypeSelection.diagPage,
          new GetMvItemData(GetMvItemDataDeviceState));
        mvList.Blocks.Add(paramList);
      }

      return mvList;
    }

    public DynamicItemData GetMvItemDataDeviceState(XmlElement dynInfo, string itemName, DtmMethodArgument arg)
    {
      DiagnosisItemDataDiagPage dynValItemData = new DiagnosisItemDataDiagPage();

      DisFunctions functions = (DisFunctions)GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

      // Always reads the DeviceState entry, whatever itemName is, so every block using this
      // delegate shows the same overall state.
      XmlElement dynValue = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"DeviceState\"]");
      string symbolTooltip = "";
      if (dynValue != null)
      {
        // An empty valueStr shows "---" in all three texts and hides the symbol; SymbolTooltip is
        // not set on this path.
        if (dynValue.GetAttribute("valueStr") == "")
        {
          dynValItemData.ShortMessageText = "---";
          dynValItemData.ErrorText = "---";
          dynValItemData.PageMessageText = "---";
          dynValItemData.Symbol = StatusIconId.unvisible;
        }
        else
        {
          // int.Parse raises on a non-numeric valueStr; only the empty case is caught by the check
          // above.
          int state = int.Parse(dynValue.GetAttribute("valueStr"));

          dynValItemData.ErrorText = dynValue.GetAttribute("valueStrFm");
          symbolTooltip = dynValue.GetAttribute("valueStrFm");
          // GetNamurStatusIconIndex maps 0 to ok, the numbers in GetDeviceStateClass's S list to
          // temporarily invalid, and every other number to error.
          dynValItemData.Symbol = GetNamurStatusIconIndex(arg, state.ToString());
          if (state == 0)
          {
            // State 0 keeps the formatted text as ErrorText but sends an empty tooltip, and
            // DiagnoseText(0) makes the page text empty as well.
            symbolTooltip = "";
          }
          dynValItemData.PageMessageText = DiagnoseText(arg, state);
          dynValItemData.SymbolTooltip = symbolTooltip;
        }
      }

      return dynValItemData;
    }

    private string DiagnoseText(DtmMethodArgument arg, int state)
    {
      // Maps a state number to a dictionary text. 0 gives an empty string, and any number not
      // listed here, for example 99 or a negative one, falls back to key dev2_sId_135.
      switch (state)
      {
        case 0:
          return "";
        case 3:
          return arg.Dictionary.Text("dev1_sId_140305_113534");
        case 8:
          return arg.Dictionary.Text("28799");
        case 13:
          return arg.Dictionary.Text("28813");
        case 14:
          return arg.Dictionary.Text("dev1_sId_120131_090024");
        case 15:
          return arg.Dictionary.Text("dev1_sId_140305_113745");
        case 21:
          return arg.Dictionary.Text("28021");
        case 22:
          return arg.Dictionary.Text("28022");
        case 30:
          return arg.Dictionary.Text("28830");
        case 34:
          return arg.Dictionary.Text("28034");
        case 35:
          return arg.Dictionary.Text("dev1_sId_140305_113850");
        case 36:
          return arg.Dictionary.Text("28036");
        case 37:
          return arg.Dictionary.Text("dev1_sId_140305_114649");
        case 40:
          return arg.Dictionary.Text("dev1_sId_140305_114724");
        case 53:
          return arg.Dictionary.Text("28853");

      }
      return arg.Dictionary.Text("dev2_sId_135");
    }

    public DynamicItemData GetMvItemDataDisplayValue(XmlElement dynInfo, string itemName, DtmMethodArgument arg)
    {
      DiagnosisItemDataDiagParameter dynValItemData = new DiagnosisItemDataDiagParameter();

      // The selection variable is read without a null check; in the shown code this delegate is
      // attached only to DisplayedValue1 to DisplayedValue4, in DiagValuePageList.
      int sensorValueSel = arg.Variables.GetVariable(itemName + "Sel").ValueInt;
      string stateStatus = "Loopstatus";

      // Same mapping as in GetMvItemDataSensorValue: 11, 12, 13 and 14 pick HartPvState,
      // HartSvState, HartTvState and HartQvState, and any other selection keeps Loopstatus.
      if ((int)DisFunctions.DisplayValueSelection.PV == sensorValueSel)
      {
        stateStatus = "HartPvState";
      }

      if ((int)DisFunctions.DisplayValueSelection.SV == sensorValueSel)
      {
        stateStatus = "HartSvState";
      }

      if ((int)DisFunctions.DisplayValueSelection.TV == sensorValueSel)
      {
        stateStatus = "HartTvState";
      }

      if ((int)DisFunctions.DisplayValueSelection.QV == sensorValueSel)
      {
        stateStatus = "HartQvState";
      }
      
      XmlElement value;
      value = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + stateStatus + "\"]");

      // A missing state entry leaves Text at the default of DiagnosisItemDataDiagParameter.
      if (value != null)
      {
        int deviceState = DtmMethodsBase.IntParse(value.GetAttribute("valueStr"));

        // A status other than "3" or a disabled entry shows "---". State 0 shows the text for key
        // 5, and a nonzero state shows key 149, a colon and DiagnoseText. For example, state 14
        // gives key 149's text, then ": " and the text for dev1_sId_120131_090024.
        if (value.GetAttribute("status") != "3"
            || value.GetAttribute("enabled") == "0")
        {
          dynValItemData.Text = "---";
        }
        else if (deviceState == 0)
        {
          dynValItemData.Text = arg.Dictionary.Text("5");
        }
        else
        {
          dynValItemData.Text = arg.Dictionary.Text("149") + ": " + DiagnoseText(arg, deviceState);
        }
      }

      return dynValItemData;
    }

    public DynamicItemData GetMvItemDataParameter(XmlElement dynInfo, string itemName, DtmMethodArgument arg)
    {
      DiagnosisItemDataDiagParameter dynValItemData = new DiagnosisItemDataDiagParameter();

      switch (itemName)
      {
        case "HartDeviceState_0":
        case "HartDeviceState_1":
        case "HartDeviceState_2":
        case "HartDeviceState_3":
        case "HartDeviceState_4":
        case "HartDeviceState_5":
        case "HartDeviceState_6":
        case "HartDeviceState_7":
          {
            // All eight bit rows read the same SensorState entry and differ only in the bit they
            // test.
            XmlElement value = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + "SensorState" + "\"]");
            if (value != null)
            {
              // Both "---" and an empty formatted value display as "---" without being parsed.
              if (value.GetAttribute("valueStrFm") == "---" || value.GetAttribute("valueStrFm") == "")
              {
                dynValItemData.Text = "---";
              }
              else
              {
                // The state number is parsed from the formatted text valueStrFm, not from the raw
                // valueStr.
                int state = DtmMethodsBase.IntParse(value.GetAttribute("valueStrFm"));

                // Character 16 of "HartDeviceState_N" is the digit N, so N runs from 0 to 7. For
                // example, HartDeviceState_5 gives bitValue 32, and a state of 37 (binary 100101)
                // shows "1", while HartDeviceState_1 on the same state shows "0".
                int bitNo = DtmMethodsBase.IntParse(itemName.Substring(16, 1));
                int bitValue = (1 << bitNo);

                dynValItemData.Text = ((state & bitValue) == 0) ? "0" : "1";
              }
            }
            break;
          }
        default:
          {
            // For SensorType, SensorTag and SensorSnr the formatted value is shown, with a space
            // and the unit appended when unitStr is not empty; for example "12.5" with unit "mA"
            // becomes "12.5 mA". A missing entry leaves Text at its default.
            XmlElement value = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + itemName + "\"]");

            if (value != null)
            {
              dynValItemData.Text = value.GetAttribute("valueStrFm");
              if (value.GetAttribute("unitStr") != "")
              {
                dynValItemData.Text = value.GetAttribute("valueStrFm") + " " + value.GetAttribute("unitStr");
              }
            }
            break;
          }
      }

      return dynValItemData;
    }

    public DynamicItemData GetMvItemInputStatistics(
        XmlElement dynInfo,
        string itemName,
        DtmMethodArgument arg)
    {
      DiagnosisItemDataDiagTable dynValItemData = new DiagnosisItemDataDiagTable();

      // Index 0 is left empty so that varNr 1 to 4 maps directly to PV, SV, TV and QV.
      string[] variableNames = new string[] {"", "PV", "SV", "TV", "QV"};

      // get sensor type (build-in or hart)
      for (int varNr = 1; varNr <= 4; varNr++)
      {
        // Reads CommStatistics1 to CommStatistics4 by name and ignores itemName, so the table
        // always has exactly four rows.
        XmlElement commStatisticsValue = (XmlElement)dynInfo.SelectSingleNode(
          String.Format("DynVal[@name=\"CommStatistics{0}\"]", varNr));
        if (commStatisticsValue != null)
        {
          string commStatisticsValueText = commStatisticsValue.GetAttribute("valueStr");

          // valueStr is split on '/'. The first part goes to the second column and the third part
          // to the third column; the second part is not shown. For example, "120/3/5" gives the
          // row PV, 120, 5.
          string[] hartCommParams = commStatisticsValueText.Split(new char[] { '/' });
          // With fewer than three parts both data cells are "---". An empty valueStr splits into
          // one empty part, so it also takes this branch.
          if (hartCommParams.Length >= 3)
          {
            dynValItemData.AddRow(new string[] {variableNames[varNr], hartCommParams[0], hartCommParams[2]});
          }
          else
          {
            // HART communication, but no PV,SV,TV,QV selected
            dynValItemData.AddRow(new string[] {variableNames[varNr], "---", "---"});
          }
        }
        else
        {
          // the current device doesn't support hart communication (or HART BUS selected), but DIS Block options (e.g. 10001)
          dynValItemData.AddRow(new string[] {variableNames[varNr], "---", "---"});
        }
      }

      return dynValItemData;
    }

    public int CalculateDeviceState(DtmMethodArgument arg)
    {
      // Starts from Loopstatus and then folds in each HART state whose variable is fully loaded;
      // states that are not loaded are ignored.
      int discreteState = arg.Variables.GetVariable("Loopstatus").ValueInt;
      string[] varNames = { "HartPvState", "HartSvState", "HartQvState", "HartTvState" };
      foreach (string varName in varNames)
      {
        InstanceVariable stateVar = arg.Variables.GetVariable(varName);
        if (stateVar.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
        {
          // A loaded HART state replaces the current value when it is positive and smaller, or
          // when the current value is 0. For non-negative values the result is therefore the
          // smallest nonzero state. Example: Loopstatus 0, HartPvState 21 and HartSvState 8 give
          // 21 and then 8; with Loopstatus 30 and every HART state 0, the result stays 30.
          if ((stateVar.ValueInt < discreteState && stateVar.ValueInt > 0) || discreteState == 0)
          {
            discreteState = stateVar.ValueInt;
          }
        }
      }
      return discreteState;
    }

    /// <summary>
    /// Zuordnung Gerätestatus-Nummer zu Klasse F,S,...
    /// </summary>
    /// <param name="state">Gerätestatuswert</param>
    ///<returns>Statusklasse F,S,...</returns>
    [DtmFunction("Zuordnung Gerätestatus-Nummer zu Klasse F,S,...")]
    [UsedVariables("")]
    public string GetDeviceStateClass(int state)
    {
      // 0 gives an empty class, the five numbers in state_s give "S", and every other number,
      // negative ones included, gives "F". For example, 21 gives "S" and 8 gives "F".
      string state_class = "F";
      int[] state_s = { 13, 21, 22, 30, 53 };
      if (state == 0)
      {
        state_class = "";
      }
      else
      {
        foreach (int st in state_s)
        {
          if (st == state)
          {
            state_class = "S";
            break;
          }
        }
      }
      return state_class;
    }

    /// <summary>
    /// Zuordnung Gerätestatus-Nummer zu Namur-Status-Icon
    /// </summary>
    /// <param name="statusNumber">Gerätestatuswert</param>
    /// <returns>Namur-Status-Icon</returns>
    [DtmFunction("Zuordnung Gerätestatus-Nummer zu Namur-Status-Icon")]
    [UsedVariables("")]
    public override DtmMethodsBase.StatusIconId GetNamurStatusIconIndex(DtmMethodArgument arg, string statusNumber)
    {
      try
      {
        // A statusNumber that int.Parse cannot read, for example an empty or non-numeric string or
        // one out of int range, lands in the catch and shows as ok, the same as state 0.
        int stateNumber = int.Parse(statusNumber);
        switch (GetDeviceStateClass(stateNumber))
        {
          case "S":
            return StatusIconId.temporarilyInvalid;
          case "F":
            return StatusIconId.error;
          default:
            return StatusIconId.ok;
        }
      }
      catch
      {
        return StatusIconId.ok;
      }
    }

    #endregion

    #region Trend

    /// <summary>
    /// Diese Methode gibt zurück, ob der Trend als normalen P3 oder im Devicestyle dargestellt werden soll
    /// </summary>
    /// <param name="subDeviceTypeId"></param>
    /// <returns></returns>
    public override bool DtmTrendAvailable(string subDeviceTypeId)
    {
      // True for every sub device type id; the argument is not read.
      return true;
    }

    /// <summary>
    /// Trend / Messwertspeicher wird als P3-Trend angezeigt
    /// </summary>
    [UsedVariables("")]
    [UsedFunctions("")]
    [DtmFunction("Trend / Messwertspeicher wird als P3-Trend angezeigt")]
    public override bool ShowAsP3Trend()
    {
      return true;
    }

    #endregion

    #region Hat Methode

    /// <summary>
    /// FDT Application-ID MainOperation sichtbar (=Inbetriebnahme und Wartung)
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedFunctions("")]
    [DtmFunction("FDT Application-ID MainOperation sichtbar (=Inbetriebnahme und Wartung)")]
    [UsedVariables("")]
    public override bool MainOperationVisible(DtmMethodArgument arg)
    {
      return true;
    }

    #endregion
    
    #region HW-TAUSCH

    [DtmFunction("")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public override bool HardwareExchangeSupported(DtmContext context)
    {
      return true;
    }

    #endregion

    #region HART        

    /// <summary>
    /// Gerät mit HART Kommunikation
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Gerät mit HART Kommunikation")]
    [UsedFunctions("")]
    [UsedVariables("HartCommunication")]
    public bool IsDeviceWithHartCommunication(DtmMethodArgument arg)
    {
      // Every HART-dependent list, page and visibility check in this class goes through this test.
      // The HartCommunication variable has to exist, because ValueInt is read from it directly.
      return arg.Variables.GetVariable("HartCommunication").ValueInt == (int)HartCommunicationConfig.HART;
    }

    /// <summary>
    /// Liefert die verfuegbaren Master Modes
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Master Mode HART Kommunikation")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public SelectionList HartMasterModeList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // The stored numbers come from HartMasterModeSelection, so the first entry stores 1 and the
      // second stores 0.
      selectionList.Items.Add(new SelctionListItem((int)HartMasterModeSelection.Primary, arg.Dictionary.Text("Dev2_sId_130925_162244")));
      selectionList.Items.Add(new SelctionListItem((int)HartMasterModeSelection.Secondary, arg.Dictionary.Text("Dev2_sId_130925_162334")));

      return selectionList;
    }

    /// <summary>
    /// Addressbereich HART Kommunikation
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Addressbereich HART Kommunikation")]
    [UsedVariables("")]
    [DDExportableList]
    public override SelectionList HartAddressList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // Offers addresses 0 to 63 inclusive, 64 entries, each labelled with its own number.
      for (int i = 0; i <= 63; i++)
        selectionList.Items.Add(new SelctionListItem(i, i.ToString()));

      return selectionList;
    }

    /// <summary>
    /// Reports support for every argument; nothing in arg is read.
    /// </summary>
    [DtmFunction("Gerät unterstützt HART7 Adressbereich")]
    [UsedVariables("")]
    public bool Hart7AddressRangeSupport(DtmMethodArgument arg)
    {
      // komischer Baustein, immer TRUE
      return true;
    }
    
    /// <summary>
    /// Skalierungsgrößen
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Addressbereich HART Kommunikation")]
    [DDExportableList]
    [UsedVariables("")]
    public SelectionList ScalingPreselectionList(DtmMethodArgument arg)
    {
      // The numbers are what ScalingPreselection stores and what ScalingUnitList switches on
      // through ScalingCategory. The list order only sets the display order; the numbers carry the
      // meaning.
      SelectionList selectionList = new SelectionList();

      // die bindenden Werte sind nur die hohen von DN, die niedrigen sind noch wirkungslos
      selectionList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("78")));                // Durchfluß
      selectionList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("10144")));             // Distanz
      selectionList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("2611")));              // Druck
      selectionList.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("57")));                // Niveau
      selectionList.Items.Add(new SelctionListItem(11, arg.Dictionary.Text("dev1_sId_53")));    // Temperatur
      selectionList.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("2610")));              // Geschwindigkeit / Impedanz
      selectionList.Items.Add(new SelctionListItem(6, arg.Dictionary.Text("19")));                // Geschwindigkeit Kanal
      selectionList.Items.Add(new SelctionListItem(10, arg.Dictionary.Text("2914")));             // Durchflussmenge
      selectionList.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("dev1_sId_130128_134710")));             // benutzerdefiniert

      return selectionList;
    }

    #endregion

    /// <summary>
    /// Einheiten passend zur gewählten Skalierungsgröße
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("")]
    [UsedVariables("ScalingPreselection")]
    [UsedFunctions("CheckSiLimited")]
    public SelectionList ScalingUnitList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // Starting value; any preselection without a matching case below ends with the one-entry
      // list {0} through the default branch.
      int[] unitNos = new int[] { 0 };
      switch (arg.Variables.GetVariable("ScalingPreselection").ValueInt)
      {
        case (int)ScalingCategory.VolumeFlow:
          // Only this category includes UserDefinedUnitNo. The order of each array is the order
          // offered to the user, and PostEditScalingPreselection selects its first entry when the
          // category changes.
          unitNos = new int[] {
                39, 57, 251, 240, 241, 242, 38, 153, 156, DisFunctions.UserDefinedUnitNo
                };
          break;
        case (int)ScalingCategory.Level:
          unitNos = new int[] {
				        61, 62, 63, 60, 64, 65, 125
			      };
          break;
        case (int)ScalingCategory.Velocity:
          unitNos = new int[] {
                41, 236, 43, 113, 40, 112, 46, 42, 111, 124, 110
                };
          break;
        case (int)ScalingCategory.Pressure:
          unitNos = new int[] {
				      49, 48, 45, 47, 44 
			      };
          break;
        case (int)ScalingCategory.Distance:
          unitNos = new int[] {
				        8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13			
                };
          break;
        case (int)ScalingCategory.Temperature:
          unitNos = new int[] {
				      24, 17, 138, 25, 28, 131, 19, 29, 22, 16, 136, 235, 23, 26, 15, 130, 27, 132, 133, 134, 135, 137, 18, 30, 31
			      };
          break;
        case (int)ScalingCategory.Current:
          unitNos = new int[] {
				        32, 33, 35
			      };
          break;
        case (int)ScalingCategory.MassFlow:
          unitNos = new int[] {
                92, 96, 91, 95, 97, 94, 93, 98, 99, 101, 103, 102, 105, 106, 104, 90
                };
          break;
        case (int)ScalingCategory.Energy:
          unitNos = new int[] { 
                        70, 71, 72, 73, 74, 75, 76, 80, 81, 82, 84, 85, 86, 87, 88, 77, 78, 79
                        };
          break;
        default:
          unitNos = new int[] { 0 };
          break;
      }

      // remove unit 255 if the SI setting is limited
      unitNos = CheckSiLimited(unitNos, arg);
      
      // GetUnitList supplies names for the HART unit numbers. Unit 245 is labelled with dictionary
      // key 6359 here, not with the UserDefinedUnit text bound to it in that table.
      UnitList unitList = GetUnitList(arg);
      for (int i = 0; i < unitNos.Length; i++)
      {
        if (unitNos[i] == DisFunctions.UserDefinedUnitNo)
        {
          selectionList.Items.Add(new SelctionListItem(unitNos[i].ToString(), arg.Dictionary.Text("6359")));
        }
        else
        {
          selectionList.Items.Add(new SelctionListItem(unitNos[i].ToString(), unitList.Unit(unitNos[i])));
        }
      }

      return selectionList;
    }

    /// <summary>
    /// Returns true, if the User defined Unit is selected
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("")]
    [UsedVariables("ScalingPreselection")]
    [UsedFunctions("")]
    public bool UserDefinedUnitSelected(DtmMethodArgument arg)
    {
      // NoUserDefinedUnitSelected returns the exact negation of this test on ScalingUnitSel.
      return arg.Variables.GetVariable("ScalingUnitSel").ValueInt == DisFunctions.UserDefinedUnitNo;
    }

    /// <summary>
    /// Returns false, if the User defined Unit is selected
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedVariables("ScalingPreselection")]
    [UsedFunctions("")]
    [DtmFunction("")]
    public bool NoUserDefinedUnitSelected(DtmMethodArgument arg)
    {
      return arg.Variables.GetVariable("ScalingUnitSel").ValueInt != DisFunctions.UserDefinedUnitNo;
    }

    [DtmFunction("")]
    [UsedVariables("ScalingPreselection,ScalingUnitSel")]
    [UsedFunctions("UserDefinedUnitSelected,ScalingUnitList")]
    public void PostEditScalingPreselection(DtmMethodArgument arg)
    {
      // Rebuilds the unit list for the new preselection and moves ScalingUnitSel to its first
      // entry, so no unit from the previous category stays selected. For example, with a list
      // starting at 61, ScalingUnitSel becomes 61 and is marked offline-changed; if it is already
      // 61, nothing is written.
      SelectionList selList = ScalingUnitList(arg);
      // Items[0] needs at least one entry in the list that remains after CheckSiLimited.
      int firstUnit = selList.Items[0].NumValue;
      if (arg.Variables.GetVariable("ScalingUnitSel").ValueInt != firstUnit)
      {
        arg.Variables.GetVariable("ScalingUnitSel").ValueInt = firstUnit;
        arg.Variables.GetVariable("ScalingUnitSel").SetOfflineChanged();
      }
    }

    /// <summary>
    /// Bezeichnung des Messwertes o. Hart-Lernmodus
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedFunctions("IsDeviceWithHartCommunication")]
    [UsedVariables("")]
    [DtmFunction("")]
    public string DisplayedValue1LabelId(DtmMethodArgument arg)
    {
      // Returns a dictionary key, not a text. HART devices get the same key that labels
      // DisplayedValue1 on the pages above.
      if (IsDeviceWithHartCommunication(arg))
      { 
        return "dev1_sId_120206_081830";
      }
      else
      {
        return "6082";
      }
    }

    /// <summary>
    /// Output Language
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("")]
    [UsedVariables("FirmwareVersion")]
    public SelectionList DisplayLanguage(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // Each entry pairs the string stored in the selection with a dictionary text, and the list
      // order is the display order.
      selectionList.Items.Add(new SelctionListItem("49", arg.Dictionary.Text("2617"))); // Englisch
      selectionList.Items.Add(new SelctionListItem("44", arg.Dictionary.Text("2618"))); // Deutsch
      selectionList.Items.Add(new SelctionListItem("33", arg.Dictionary.Text("2619"))); // Französisch
      selectionList.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620"))); // Spanisch
      selectionList.Items.Add(new SelctionListItem("35", arg.Dictionary.Text("dev1_sId_120206_080650"))); // Italienisch

      selectionList.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("2615"))); // Niederländisch
      selectionList.Items.Add(new SelctionListItem("39", arg.Dictionary.Text("2621"))); // Russisch
      selectionList.Items.Add(new SelctionListItem("31", arg.Dictionary.Text("2622"))); // Chinesisch

      selectionList.Items.Add(new SelctionListItem("48", arg.Dictionary.Text("dev1_sId_130417_115348"))); // Portugiesisch
      selectionList.Items.Add(new SelctionListItem("42", arg.Dictionary.Text("dev1_sId_130417_115356")));
      selectionList.Items.Add(new SelctionListItem("90", arg.Dictionary.Text("dev1_sId_130417_115252")));
      return selectionList;
    }

    /// <summary>
    /// Anzeigewert Liste
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedVariables("FirmwareVersion,FbSensorType,FbType")]
    [DtmFunction("")]
    public SelectionList DisplayValueList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // SensorValue and Scaled are always offered. PV to QV are offered only with HART
      // communication, and these are the selections that the state lookups map to HART state
      // entries.
      selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.SensorValue, arg.Dictionary.Text("18")));

      selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.Scaled, arg.Dictionary.Text("10")));

      if (IsDeviceWithHartCommunication(arg))
      {
        selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.PV, arg.Dictionary.Text("dev1_sId_120116_162819")));
        selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.SV, arg.Dictionary.Text("dev1_sId_120116_162908")));
        selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.TV, arg.Dictionary.Text("dev1_sId_120116_162943")));
        selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.QV, arg.Dictionary.Text("dev1_sId_120116_163009")));
      }

      return selectionList;
    }

    /// <summary>
    /// Erste Zeile, Anzeigewert Liste
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedVariables("FirmwareVersion,FbSensorType,FbType")]
    [DtmFunction("")]
    public SelectionList DisplayValue1List(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.SensorValue, arg.Dictionary.Text("18")));

      selectionList.Items.Add(new SelctionListItem((int) DisplayValueSelection.Scaled, arg.Dictionary.Text("10")));

      // Also withholds PV to QV while the view is ValueUnitTagGraph (10002).
      // PostEditPlicscomPageIdSel clears such a selection when that view is chosen, so the two
      // rules have to stay aligned.
      if (IsDeviceWithHartCommunication(arg) && arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt != (int)DisFunctions.DisplayViewSelection.ValueUnitTagGraph)
      {
        selectionList.Items.Add(new SelctionListItem((int)DisplayValueSelection.PV, arg.Dictionary.Text("dev1_sId_120116_162819")));
        selectionList.Items.Add(new SelctionListItem((int)DisplayValueSelection.SV, arg.Dictionary.Text("dev1_sId_120116_162908")));
        selectionList.Items.Add(new SelctionListItem((int)DisplayValueSelection.TV, arg.Dictionary.Text("dev1_sId_120116_162943")));
        selectionList.Items.Add(new SelctionListItem((int)DisplayValueSelection.QV, arg.Dictionary.Text("dev1_sId_120116_163009")));
      }

      return selectionList;
    }

    [DtmFunction("")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public void PostEditPlicscomPageIdSel(DtmMethodArgument arg)
    {
      // if graph is selected an Hart were chosen, then reset Sensorvalue to Primary Variable.
      if (arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt == (int) DisFunctions.DisplayViewSelection.ValueUnitTagGraph)
      {
        // Only DisplayedValue1Sel is reset, and its new value is 0 (SensorValue); Scaled (3) and
        // SensorValue remain as they are. For example, view 10002 with DisplayedValue1Sel 13 (TV)
        // sets the selection to 0 and marks it offline-changed.
        switch (arg.Variables.GetVariable("DisplayedValue1Sel").ValueInt)
        {
          case (int)DisplayValueSelection.PV:
          case (int)DisplayValueSelection.SV:
          case (int)DisplayValueSelection.TV:
          case (int)DisplayValueSelection.QV:
            arg.Variables.GetVariable("DisplayedValue1Sel").ValueInt = 0;
            arg.Variables.GetVariable("DisplayedValue1Sel").SetOfflineChanged();
            break;
        }
      }
    }

    [UsedFunctions("IsDeviceWithHartCommunication")]
    [DtmFunction("")]
    [UsedVariables("DisplayedValue1Sel")]
    public SelectionList DisplayView(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // HART devices get all five views with the graph view first. Other devices get only the
      // graph view and ValueUnitTag, and for them DisplayValue2Visible to DisplayValue4Visible
      // return false in any case.
      if (IsDeviceWithHartCommunication(arg))
      {
        int displayValue1Sel = arg.Variables.GetVariable("DisplayedValue1Sel").ValueInt;

        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.ValueUnitTagGraph, arg.Dictionary.Text("Dev2_sId_131121_095222")));
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.ValueUnitTag, arg.Dictionary.Text("Dev2_sId_131121_095300")));
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.Values2, arg.Dictionary.Text("Dev2_sId_131121_095316")));
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.Values3, arg.Dictionary.Text("Dev2_sId_131121_095331")));
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.Values4, arg.Dictionary.Text("Dev2_sId_131121_095345")));
      }
      else
      {
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.ValueUnitTagGraph, arg.Dictionary.Text("Dev2_sId_131121_095222")));
        selectionList.Items.Add(new SelctionListItem((int)DisFunctions.DisplayViewSelection.ValueUnitTag, arg.Dictionary.Text("Dev2_sId_131121_095300")));
      }

      return selectionList;
    }

    /// <summary>
    /// returns true, if diplayValue2 can be edited
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("DisplayValueX ist auswählbar")]
    [UsedVariables("PlicscomPageIdSel")]
    [UsedFunctions("IsDeviceWithHartCommunication")]
    public bool DisplayValue2Visible(DtmMethodArgument arg)
    {
      // Compares the raw view id with >=, so Values2 (10003) and every higher view show value 2,
      // while ValueUnitTag and ValueUnitTagGraph do not.
      if (IsDeviceWithHartCommunication(arg))
      {
        return arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= (int)DisFunctions.DisplayViewSelection.Values2;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// returns true, if diplayValue3 can be edited
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [UsedVariables("PlicscomPageIdSel")]
    [UsedFunctions("IsDeviceWithHartCommunication")]
    [DtmFunction("DisplayValueX ist auswählbar")]
    public bool DisplayValue3Visible(DtmMethodArgument arg)
    {
      if (IsDeviceWithHartCommunication(arg))
      {
        // Value 3 appears from Values3 (10004) upward, which means only in Values3 and Values4.
        return arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= (int)DisFunctions.DisplayViewSelection.Values3;
      }
      else
      {
        return false;
      }
    }
    
		/// <summary>
    /// returns true, if diplayValue4 can be edited
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[DtmFunction("DisplayValueX ist auswählbar")]
    [UsedFunctions("IsDeviceWithHartCommunication")]
    [UsedVariables("PlicscomPageIdSel")]
    public bool DisplayValue4Visible(DtmMethodArgument arg)
		{
      if (IsDeviceWithHartCommunication(arg))
      {
        // Value 4 appears only in Values4 (10005), the highest view id in DisplayViewSelection.
        return arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= (int)DisFunctions.DisplayViewSelection.Values4;
      }
      else
      {
				return false;
			}
		}

    #region Global Functions

		/// <summary>
		/// UnitList passend zum Gerätetyp
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[DtmFunction("UnitList passend zum Gerätetyp")]
    [UsedFunctions("")]
    [UsedVariables("UserDefinedUnit")]
    public override UnitList GetUnitList(DtmMethodArgument arg)
    {
      // Builds a fresh HART unit table on each call and attaches the current UserDefinedUnit
      // string to unit 245, so an edit of that variable shows up on the next call.
      UnitList unitList = new UnitList(UnitList.Table.HART);
      unitList.SetUserDefinedUnit(DisFunctions.UserDefinedUnitNo, arg.Variables.GetVariable("UserDefinedUnit").ValueStr);

      return unitList;
    }

    /// <summary>
    /// Wiederholversuche auf dem HART Bus
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Wiederholversuche auf dem HART Bus")]
    [DDExportableList]
    [UsedVariables("")]
    public override SelectionList HartRetryList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // Offers retry counts 2 to 20 inclusive, 19 entries, each labelled with its own number.
      for (int i = 2; i <= 20; i++)
        selectionList.Items.Add(new SelctionListItem(i, i.ToString()));

      return selectionList;
    }

    /// <summary>
    /// Hintergrundbeluechtung Liste
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("Hintergrundbeleuchtung")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public SelectionList BacklightList(DtmMethodArgument arg)
    {
      SelectionList selectionList = new SelectionList();

      // Only the two stored values 0 and 100 are offered.
      selectionList.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("31164")));
      selectionList.Items.Add(new SelctionListItem(100, arg.Dictionary.Text("31310")));

      return selectionList;
    }

    [DtmFunction("")]
    [UsedFunctions("")]
    [UsedVariables("SensorAddressSel2,SensorAddressSel3,SensorAddressSel4,SensorAddressSel")]
    public void PostEditSensorAddressSel(DtmMethodArgument arg)
    {
      // Copies SensorAddressSel as a string into SensorAddressSel2, SensorAddressSel3 and
      // SensorAddressSel4, then marks those three offline-changed. One edit thus sets the same
      // address in all four variables; the source variable is not marked here.
      arg.Variables.GetVariable("SensorAddressSel2").ValueStr = arg.Variables.GetVariable("SensorAddressSel").ValueStr;
      arg.Variables.GetVariable("SensorAddressSel3").ValueStr = arg.Variables.GetVariable("SensorAddressSel").ValueStr;
      arg.Variables.GetVariable("SensorAddressSel4").ValueStr = arg.Variables.GetVariable("SensorAddressSel").ValueStr;

      arg.Variables.GetVariable("SensorAddressSel2").SetOfflineChanged();
      arg.Variables.GetVariable("SensorAddressSel3").SetOfflineChanged();
      arg.Variables.GetVariable("SensorAddressSel4").SetOfflineChanged();
    }

    [DtmFunction("")]
    [UsedFunctions("")]
    [UsedVariables("HardwareVersion1,HardwareVersion2,HardwareVersion3,HardwareVersionAscii")]
    public void PostReadHardwareVersion(DtmMethodArgument arg)
    {
      // Joins the three parts with dots; for example 1, 2 and 0 give "1.2.0". Setting the status
      // to allDataLoaded makes the derived string count as read.
      string hardwareVersion = arg.Variables.GetVariable("HardwareVersion1").ValueStr;
      hardwareVersion += "." + arg.Variables.GetVariable("HardwareVersion2").ValueStr;
      hardwareVersion += "." + arg.Variables.GetVariable("HardwareVersion3").ValueStr;
      arg.Variables.GetVariable("HardwareVersionAscii").ValueStr = hardwareVersion;
      arg.Variables.GetVariable("HardwareVersionAscii").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }

    [UsedFunctions("")]
    [DtmFunction("")]
    [UsedVariables("")]
    public void PostReadHartMasterMode(DtmMethodArgument arg)
    {
      InstanceVariable masterModeVariable;
      masterModeVariable = arg.Variables.GetVariable("HartMasterModeSel");

      int newMasterModeNumber;

      // Only bit 1 (value 2) of the read HartMasterMode counts. For example, 3 or 2 give 1
      // (Primary), and 1 or 0 give 0 (Secondary).
      if ((arg.Variables.GetVariable("HartMasterMode").ValueInt & 2) == 0)
      {
        newMasterModeNumber = 0;
      }
      else
      {
        newMasterModeNumber = 1;
      }

      masterModeVariable.ValueInt = newMasterModeNumber;

      // The derived selection is marked allDataLoaded and not offline-changed, so it is treated as
      // read from the device and not as an edit.
      arg.Variables.GetVariable("HartMasterModeSel").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }

    /// <summary>
    /// Master Reset implementation
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    [DtmFunction("")]
    [UsedVariables("")]
    public SelectionList ResetSelection(DtmMethodArgument arg)
    {
      SelectionList resetList = new SelectionList();


      // Offers reset ids 1 and 28; ResetQuestionText also handles id 6, which this list does not
      // offer.
      resetList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("dev2_sId_239")));

      resetList.Items.Add(new SelctionListItem(28, arg.Dictionary.Text("dev2_sId_238")));

      return resetList;
    }

    /// <summary>
    /// Master Reset question
    /// </summary>
    /// <param name="resetInfo"></param>
    /// <param name="devData"></param>
    /// <param name="dictionary"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public override string ResetQuestionText(string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
    {
      XmlDocument xmlDoc = new XmlDocument();
      // resetInfo is parsed as XML whose root element carries an id attribute, as
      // ResetInformationXml produces. int.Parse raises when the id is missing or not numeric.
      xmlDoc.LoadXml(resetInfo);

      int selectedReset = int.Parse(xmlDoc.DocumentElement.GetAttribute("id"));
      string questionText = "";

      // Ids 1 and 28 share question key 3390 and id 6 uses key 180; any other id returns an empty
      // string.
      switch (selectedReset)
      {
        case 1:
          questionText = dictionary.Text("3390");
          break;
        case 6:
          questionText = dictionary.Text("180");
          break;
        case 28:
          questionText = dictionary.Text("3390");
          break;
      }

      return questionText;
    }

    /// <summary>
    /// Master Reset info xml
    /// </summary>
    /// <param name="resetType"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public override string ResetInformationXml(string resetType, DtmContext context)
    {
      // int.Parse raises on a non-numeric resetType before any XML is built. The string is
      // inserted unchanged; for example "28" gives <reset id="28" blockNr="1" blockSel="0"/>.
      int resetNumber = int.Parse(resetType);
      return string.Format("<reset id=\"{0}\" blockNr=\"1\" blockSel=\"0\"/>", resetType);
    }

    public override string GetScanRange(DtmMethodArgument arg)
    {
      // The default "0;15" applies when either HartScanAddrStart or HartScanAddrEnd is missing.
      // Otherwise the two string values are joined with a semicolon; for example 0 and 63 give
      // "0;63".
      string hartScanRange = "0;15";

      InstanceVariable hartScanAddrStartVar = arg.Variables.GetVariable("HartScanAddrStart");
      InstanceVariable hartScanAddrEndVar = arg.Variables.GetVariable("HartScanAddrEnd");
      if (hartScanAddrStartVar != null && hartScanAddrEndVar != null)
      {
        hartScanRange = hartScanAddrStartVar.ValueStr + ";" + hartScanAddrEndVar.ValueStr;
      }

      return hartScanRange;
    }

    public override bool CheckImportData(
      DtmMethodArgument arg,
      ImportMode mode,
      InstanceVariables importData,
      ref ImportCheckItem[] result)
    {
      // Builds one check row per compared item. Returns false when the device type number or the
      // HART mode differs; a firmware difference only adds a warning and leaves the result
      // unchanged.
      bool bSubDevCompatible = true;

      System.Collections.ArrayList compMessages = new System.Collections.ArrayList();

      // Both sub device ids are parsed from their SubDeviceType strings, and only their
      // DeviceTypeNo is compared below.
      ZalvarenSubDeviceId importSubDeviceType =
        new ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);

      ZalvarenSubDeviceId currentSubDeviceType =
        new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);

      ImportCheckItem compMessage;

      // The tag and serial number rows are informational: no IsRelevant flag or compatibility
      // state is set on them here.
      compMessage = new ImportCheckItem();
      compMessage.Label = arg.Dictionary.Text("3922");
      compMessage.CurrentValue = arg.Variables.GetVariable("DeviceTag").ValueStr;
      compMessage.ImportValue = getImportValue("DeviceTag", importData, arg);
      compMessages.Add(compMessage);

      compMessage = new ImportCheckItem();
      compMessage.Label = arg.Dictionary.Text("1099");
      compMessage.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;
      compMessage.ImportValue = getImportValue("Serialnumber", importData, arg);
      compMessages.Add(compMessage);

      compMessage = new ImportCheckItem();
      compMessage.Label = arg.Dictionary.Text("28");
      compMessage.CurrentValue = arg.Variables.GetVariable("DeviceName").ValueStr;
      compMessage.ImportValue = getImportValue("DeviceName", importData, arg);
      compMessage.IsRelevant = true;
      // A different device type number marks this row NotCompatible and makes the whole method
      // return false.
      if (importSubDeviceType.DeviceTypeNo != currentSubDeviceType.DeviceTypeNo)
      {
        compMessage.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
        bSubDevCompatible = false;
      }
      compMessages.Add(compMessage);

      compMessage = new ImportCheckItem();
      compMessage.Label = arg.Dictionary.Text("Dev2_sId_130925_144311");
      compMessage.CurrentValue = arg.Variables.GetVariable("HartCommunication").ValueInt == (int)HartCommunicationConfig.HART ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2");
      // The import side is tested as the raw string "820" and the current side as an integer. Both
      // are then turned into the same dictionary texts (key 1 for HART, key 2 otherwise), so the
      // next test compares texts.
      compMessage.ImportValue = getImportValue("HartCommunication", importData, arg) == "820" ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2");
      compMessage.IsRelevant = true;
      if (compMessage.CurrentValue != compMessage.ImportValue)
      {
        compMessage.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
        bSubDevCompatible = false;
      }
      compMessages.Add(compMessage);

      compMessage = new ImportCheckItem();
      compMessage.Label = arg.Dictionary.Text("2223"); // Software-Revision
      // The current firmware is formatted through DeviceVersionInfo. The warning is raised only
      // when it differs from the imported value and the current FirmwareVersion variable is fully
      // loaded.
      DeviceVersionInfo fwVersion = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
      compMessage.CurrentValue = fwVersion.ToString();
      compMessage.ImportValue = getImportValue("FirmwareVersion", importData, arg);
      compMessage.IsRelevant = true;
      if (compMessage.CurrentValue != compMessage.ImportValue
        && arg.Variables.GetVariable("FirmwareVersion").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
      {
        compMessage.Message = arg.Dictionary.Text("dev3_sId_22");
        compMessage.MessageType = 1;
        compMessage.Compatibility = ImportCheckItem.CompatibilityState.Warning;
      }
      compMessages.Add(compMessage);

      // The collected rows are copied into a new array assigned to the ref parameter, which
      // replaces what the caller passed in.
      result = new ImportCheckItem[compMessages.Count];
      compMessages.CopyTo(result);

      return bSubDevCompatible;
    }

    public override bool ImportData(
      InstanceVariables import,
      DtmMethodArgument arg,
      ImportDataOptions options)
    {
      // The firmware version is read once and then used in CheckVersion for every parameter.
      int firmwareVersion = arg.Variables.GetVariable("FirmwareVersion").ValueInt;

      int hardwareVersion = 8;
      if (arg.Variables.GetVariable("CommunicationHardwareSel") != null)
      {
        hardwareVersion = arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt;
      }

      System.Collections.ArrayList readOnlyVariables = new System.Collections.ArrayList();

      System.Collections.ArrayList cannotImportVariables = new System.Collections.ArrayList();
      // ResetSel is skipped in every import, so the reset selection keeps its current value.
      cannotImportVariables.Add("ResetSel"); // do not import reset value

      Parameter paramInstance;
      InstanceVariable normalVariable;
      string paramContext;
      // Each imported variable passes the filters below; any failing filter skips it with
      // continue, and only variables that pass all of them are copied.
      foreach (InstanceVariable variable in import.Variables)
      {
        paramInstance = arg.ParameterList.Items.GetItemByName(variable.ID);
        if (paramInstance == null)
        {
          // Variable can't be imported, not available in the actual device
          continue; // continue foreach
        }

        normalVariable = arg.Variables.GetVariable(variable.ID);
        if (normalVariable == null)
        {
          // Dynamic variables can't be imported
          continue; // continue foreach
        }

        // This tests the status of the imported variable, not of the current one.
        if (variable.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
        {
          // Upload compatible Variables can't be imported
          continue; // continue foreach
        }

        // The device tag is copied only when options.ImportTag is set.
        if (!options.ImportTag && variable.ID == "DeviceTag")
        {
          // Deny import of Device Tag
          continue; // continue foreach
        }

        if (paramInstance.CheckVersion(firmwareVersion) == false)
        {
          // Parameter not available in current firmware => Parameter Visibilty = Not Available!
          continue; // continue foreach            
        }

        if (cannotImportVariables.Contains(normalVariable.ID))
        {
          continue; // continue foreach
        }

        // A read-only parameter, or one with an empty TransactionName that has a FileNo property,
        // is skipped unless its id is in readOnlyVariables.
        if ((bool)paramInstance.GetPropertyValue("ReadOnly", false)
            || (((string)paramInstance.GetPropertyValue("TransactionName", "")) == ""
                && paramInstance.PropertyList.GetItemByName("FileNo") != null))
        {
          if (!readOnlyVariables.Contains(normalVariable.ID))
          {
            continue; // continue foreach
          }
        }

        paramContext = (string)paramInstance.GetPropertyValue("ParameterContext", "");

        // import shelf parameters (no matter what context the import or current parameter has)
          normalVariable.ValueStr = variable.ValueStr;
          // The value is copied as a string and marked offline-changed, the same way the post-edit
          // hooks mark their changes.
          normalVariable.SetOfflineChanged();

          if (normalVariable is InstanceVariableArray)
          {
            // copy the inner array variables too
            ((InstanceVariableArray)normalVariable).ImportFrom((InstanceVariableArray)variable, true);
          }
      }
      
      // Returns true regardless of how many variables were copied or skipped.
      return true;
    }


    [UsedFunctions("")]
    [DtmFunction("")]
    [UsedVariables("")]
    public bool DeviceLocked(DtmMethodArgument arg)
    {
      // In synchronized mode the connection check is left out; otherwise the device must also be
      // connected. Locked means communication is possible and the device is not unlocked.
      if (arg.Context.SynchronizedModeActive)
      {
        return 
          arg.Context.CommunicationPossible 
          && !arg.Context.DeviceUnLocked;
      }
      else
      {
        return 
          arg.Context.CommunicationPossible 
          && !arg.Context.DeviceUnLocked 
          && arg.Context.OnlineInfo.IsDeviceConnected;
      }
    }

    [UsedFunctions("")]
    [DtmFunction("")]
    [UsedVariables("")]
    public bool DeviceNotLocked(DtmMethodArgument arg)
    {
        // Mirrors DeviceLocked but requires DeviceUnLocked instead of excluding it. Both methods
        // are false when communication is not possible, or, outside synchronized mode, when the
        // device is not connected, so they are not exact negations of each other.
        if (arg.Context.SynchronizedModeActive)
        {
            return 
              arg.Context.CommunicationPossible 
              && arg.Context.DeviceUnLocked;
        }
        else
        {
            return 
                arg.Context.CommunicationPossible 
                && arg.Context.DeviceUnLocked 
                && arg.Context.OnlineInfo.IsDeviceConnected;
        }
    }

    #endregion
  }
}
