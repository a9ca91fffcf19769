/*
 * Builds the sensor diagnosis part of a device's generated documentation by appending labelled,
 * formatted values to an XML element supplied by the caller. It branches first on the context's
 * platform string, "P2" or "P3", and then on the measuring type decoded from the device type id.
 * P2 entries go straight into the caller's element. P3 entries are grouped into hidden "Page"
 * children, each holding a minimum, its time, a maximum and its time. One unit string is
 * overwritten as the code moves from one measured quantity to the next, so the order of the blocks
 * decides which unit each value shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
  /// <summary>
  /// This class adds additional pages to the documentation.
  /// </summary>
  public partial class SpecialPages
  {
    #region Diagnose Page Functions

    /// <summary>
    /// Writes the sensor diagnosis entries for block BlockNo into parentElement and returns
    /// nothing; its only effect is the elements it appends. It combines the partial class's
    /// devData, context, dictionary and paramList with BlockNo into one argument object, which the
    /// platform helper objects use for visibility and label decisions. Values and display names
    /// come through VariablesAccess. A platform string other than "P2" or "P3" adds nothing. Under
    /// P3, a measuring type outside barRel, puls, the pressure types and fmcw also adds nothing.
    /// </summary>
    private void DiagnoseSensor(String sPageName, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement parentElement, int BlockNo)
    {
      // Debug.WriteLine is conditional on the DEBUG symbol, so this trace line is dropped from
      // builds without it and has no effect on the output.
      System.Diagnostics.Debug.WriteLine("write DiagnoseSensor");
      // arg is used in two ways. Its Variables collection supplies each value's status and the
      // application type. It is also the parameter passed to every helper-function query that
      // decides whether a page is shown or which label it gets.
      DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
      // Maps numeric unit codes to unit text through the device type's selected unit table.
      // UnitString further down gets the same table selection, so both ways of resolving a code
      // read the same table.
      UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);

      // These are scratch strings reused by every block. Each block assigns valueStr and namestr
      // itself before its AddParameter call and relies on nothing left from an earlier block.
      String valueStr, namestr;
      String unitStr;
      // Fallback unit for the P2 peak temperature entries. It is the table text for code 32 unless
      // the proTrac branch just below replaces it with the device's own temperature unit setting.
      String tempUnitStr = unitList.Unit(32);
      string u;
      //P2 handling
      Parameter x;

      // Decodes the context's device type id. Only its MeasType is used, and it picks the content
      // in both platform branches.
      ZalvarenSubDeviceId subdevice = new ZalvarenSubDeviceId(context.DeviceTypeId);

      // For proTrac devices the temperature fallback is taken from the device's configured
      // compensation unit instead of the fixed table code.
      if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
      {
        unitStr = unitList.Unit(240);
        // The unit is the formatted display text of the TempCompUnit variable, the same text the
        // documentation shows for that variable. The P2 temperature peaks therefore follow the
        // unit currently set in the device.
        tempUnitStr = DocumentationUtil.FormattedVariableValue("TempCompUnit", context, devData, paramList.Items.GetItemByName("TempCompUnit"), dictionary);
      }
      //Handling of Plattform 2 
      if (context.Plattform == "P2")
      {
        // In P2 the measured-value peaks fall back to the formatted DeviceUnit text. This
        // assignment replaces whatever unitStr held before the platform check.
        unitStr = DocumentationUtil.FormattedVariableValue("DeviceUnit", context, devData, paramList.Items.GetItemByName("DeviceUnit"), dictionary);

        // u is reset to the fallback before each lookup. If PeakMeasValMin is missing from the
        // parameter list, the entry still gets the device unit rather than a unit left over from a
        // previous entry.
        u = unitStr;
        x = paramList.Items.GetItemByName("PeakMeasValMin");
        if (x != null)
        {
          // A parameter can carry its own unit. Unit code 0 means the free-text Unit property is
          // used; any other code is looked up in the unit table. For example, code 0 with Unit
          // text "ct/s" gives "ct/s". The last argument is 0 in the code query and "" in the text
          // query, matching the type each result is cast to.
          int code = (int)x.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
          if (code == 0)
            u = (string)x.GetPropertyValue("Unit", context, devData, null, "", 0, "");
          else
            u = DtmMethodsBase.UnitString(code, context.TypeData.UnitTableSelection);
        }
        // The value and the unit are joined with one space. A value "12.5" and unit "m" would give
        // "12.5 m". An empty unit would leave a trailing space.
        valueStr = VariablesAccess.GetValue("PeakMeasValMin");
        namestr = VariablesAccess.GetName("PeakMeasValMin");
        // The first argument is the entry id; namestr is the display label taken from the
        // variable's name.
        AddParameter("PeakMeasValMin", namestr, valueStr + " " + u, parentElement);

        // Time stamps of the peaks exist only for proTrac devices. Each time entry is written only
        // when its parameter appears in the parameter list.
        if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
        {
          x = paramList.Items.GetItemByName("PeakMeasValMinTime");
          if (x != null)
          {
            // The function object is resolved from the context's function namespace and cast to
            // ProTracFunctions. The cast therefore requires that proTrac devices register that
            // type for their namespace. PeakValTimeStr turns the raw value string of the time
            // variable into display text.
            ProTracFunctions functions = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // Only the parameter list is checked above. devData.GetVariable is dereferenced
            // directly, so the device data must also hold PeakMeasValMinTime whenever the
            // parameter exists.
            valueStr = functions.PeakValTimeStr(devData.GetVariable("PeakMeasValMinTime").ValueStr);
            namestr = VariablesAccess.GetName("PeakMeasValMinTime");
            AddParameter("PeakMeasValMinTime", namestr, valueStr, parentElement);
          }
        }

        // u is reset again because the minimum block may have replaced it with PeakMeasValMin's
        // own unit. Without the reset, the maximum would inherit that unit even if PeakMeasValMax
        // is missing from the list.
        u = unitStr;
        x = paramList.Items.GetItemByName("PeakMeasValMax");
        if (x != null)
        {
          // Same rule as for the minimum: code 0 selects the parameter's free-text unit, and any
          // other code is resolved through the selected unit table.
          int code = (int)x.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
          if (code == 0)
            u = (string)x.GetPropertyValue("Unit", context, devData, null, "", 0, "");
          else
            u = DtmMethodsBase.UnitString(code, context.TypeData.UnitTableSelection);
        }
        // Appended directly after the minimum and its optional time. The entries appear in the
        // order min value, min time, max value, max time.
        valueStr = VariablesAccess.GetValue("PeakMeasValMax");
        namestr = VariablesAccess.GetName("PeakMeasValMax");
        AddParameter("PeakMeasValMax", namestr, valueStr + " " + u, parentElement);

        if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
        {
          x = paramList.Items.GetItemByName("PeakMeasValMaxTime");
          if (x != null)
          {
            // Resolved again for the maximum's time stamp from the same namespace, so the same
            // ProTracFunctions requirement applies here.
            ProTracFunctions functions = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            valueStr = functions.PeakValTimeStr(devData.GetVariable("PeakMeasValMaxTime").ValueStr);
            namestr = VariablesAccess.GetName("PeakMeasValMaxTime");
            AddParameter("PeakMeasValMaxTime", namestr, valueStr, parentElement);
          }
        }
        
        // The guard checks only PeakTempValMin, yet it decides whether all four temperature
        // entries are written, including the maximum and both time stamps. Devices without that
        // variable get no temperature peaks.
        if (devData.GetVariable("PeakTempValMin") != null)
        {
          // Temperature entries fall back to tempUnitStr, not to the device unit. For proTrac
          // devices that is the TempCompUnit text, and otherwise it is table code 32.
          u = tempUnitStr;
          x = paramList.Items.GetItemByName("PeakTempValMin");
          if (x != null)
          {
            // Same lookup as for the measured-value peaks. A parameter-level unit code overrides
            // the temperature fallback whenever the parameter is present.
            int code = (int)x.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
            if (code == 0)
              u = (string)x.GetPropertyValue("Unit", context, devData, null, "", 0, "");
            else
              u = DtmMethodsBase.UnitString(code, context.TypeData.UnitTableSelection);
          }
          valueStr = VariablesAccess.GetValue("PeakTempValMin");
          namestr = VariablesAccess.GetName("PeakTempValMin");
          AddParameter("PeakTempValMin", namestr, valueStr + " " + u, parentElement);

          // The temperature time stamps follow the same proTrac-only rule as the measured-value
          // time stamps.
          if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
          {
            x = paramList.Items.GetItemByName("PeakTempValMinTime");
            if (x != null)
            {
              ProTracFunctions functions = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
              // The same requirement holds as for the other time stamps: PeakTempValMinTime must
              // exist in devData once its parameter is listed.
              valueStr = functions.PeakValTimeStr(devData.GetVariable("PeakTempValMinTime").ValueStr);
              namestr = VariablesAccess.GetName("PeakTempValMinTime");
              AddParameter("PeakTempValMinTime", namestr, valueStr, parentElement);
            }
          }

          // Reset to the temperature fallback so that the minimum's parameter-specific unit does
          // not carry over to the maximum.
          u = tempUnitStr;
          x = paramList.Items.GetItemByName("PeakTempValMax");
          if (x != null)
          {
            int code = (int)x.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
            if (code == 0)
              u = (string)x.GetPropertyValue("Unit", context, devData, null, "", 0, "");
            else
              u = DtmMethodsBase.UnitString(code, context.TypeData.UnitTableSelection);
          }
          valueStr = VariablesAccess.GetValue("PeakTempValMax");
          namestr = VariablesAccess.GetName("PeakTempValMax");
          // Appended only after the temperature minimum and its optional time, which keeps the
          // min-then-max order used for the measured values.
          AddParameter("PeakTempValMax", namestr, valueStr + " " + u, parentElement);

          if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
          {
            x = paramList.Items.GetItemByName("PeakTempValMaxTime");
            if (x != null)
            {
              ProTracFunctions functions = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
              // PeakValTimeStr formats this time stamp the same way as the other three, so all
              // time entries in the P2 branch share one format.
              valueStr = functions.PeakValTimeStr(devData.GetVariable("PeakTempValMaxTime").ValueStr);
              namestr = VariablesAccess.GetName("PeakTempValMaxTime");
              AddParameter("PeakTempValMaxTime", namestr, valueStr, parentElement);
            }
          }
        }
        // Factors specific to proTrac devices follow all peak entries. The first two are written
        // as bare values, and DeltaI gets a literal " %" suffix instead of a looked-up unit.
        if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
        {
          valueStr = VariablesAccess.GetValue("DecayCompensationFactor");
          namestr = VariablesAccess.GetName("DecayCompensationFactor");
          AddParameter("DecayCompensationFactor", namestr, valueStr, parentElement);

          valueStr = VariablesAccess.GetValue("StandardizationFactor");
          namestr = VariablesAccess.GetName("StandardizationFactor");
          AddParameter("StandardizationFactor", namestr, valueStr, parentElement);

          valueStr = VariablesAccess.GetValue("DeltaI");
          namestr = VariablesAccess.GetName("DeltaI");
          AddParameter("DeltaI", namestr, valueStr + " %", parentElement);

          // The application type is read as an integer from arg's variables. It picks which
          // correlation or switching-point entries follow, and any value other than 2, 3, 5 or 8
          // adds none.
          int applicationType = arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
          switch (applicationType)
          {
            // This case writes two entries; case 5 below writes only the second of them,
            // CorrelationCoeff.
            case 2: // APPLICATION_3100_MEASUREMENT_LEVEL_DENSITY,
              valueStr = VariablesAccess.GetValue("AdjDensityAbsCoeff");
              namestr = VariablesAccess.GetName("AdjDensityAbsCoeff");
              AddParameter("AdjDensityAbsCoeff", namestr, valueStr, parentElement);

              valueStr = VariablesAccess.GetValue("CorrelationCoeff");
              namestr = VariablesAccess.GetName("CorrelationCoeff");
              AddParameter("CorrelationCoeff", namestr, valueStr, parentElement);
              break;
            case 5: //APPLICATION_3300_MEASUREMENT_INTERFACE_LIMIT,
              valueStr = VariablesAccess.GetValue("CorrelationCoeff");
              namestr = VariablesAccess.GetName("CorrelationCoeff");
              AddParameter("CorrelationCoeff", namestr, valueStr, parentElement);
              break;
            // Cases 3 and 8 share one body through the empty case label and write the lower and
            // upper switching points.
            case 3: //APPLICATION_3100_MEASUREMENT_POINT_LEVEL,
            case 8: //APPLICATION_3100_MEASUREMENT_POINT_LEVEL_SWITCH_POINT_COMPENSATION,
              // The unit " ct/s" is appended as fixed text, not taken from the unit table or the
              // parameter, so a change of the device unit does not affect these two entries.
              valueStr = VariablesAccess.GetValue("PointLevelLowerSwitchingPoint") + " ct/s";
              namestr = VariablesAccess.GetName("PointLevelLowerSwitchingPoint");
              AddParameter("PointLevelLowerSwitchingPoint", namestr, valueStr, parentElement);

              valueStr = VariablesAccess.GetValue("PointLevelUpperSwitchingPoint") + " ct/s";
              namestr = VariablesAccess.GetName("PointLevelUpperSwitchingPoint");
              AddParameter("PointLevelUpperSwitchingPoint", namestr, valueStr, parentElement);
              break;
          }
          // This is the fourth lookup of the function object in this branch.
          // InpVaporCompVisible(arg) decides whether the two vapor compensation entries appear, so
          // they are written only when that helper reports them as visible for this device state.
          ProTracFunctions functions = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
          if (functions.InpVaporCompVisible(arg))
          {
            valueStr = VariablesAccess.GetValue("VaporGain");
            namestr = VariablesAccess.GetName("VaporGain");
            AddParameter("VaporGain", namestr, valueStr, parentElement);

            valueStr = VariablesAccess.GetValue("VaporCorrectionFactor");
            namestr = VariablesAccess.GetName("VaporCorrectionFactor");
            AddParameter("VaporCorrectionFactor", namestr, valueStr, parentElement);
          }

        }
      }
      else if (context.Plattform == "P3") //P3
      {
        // The P3 helper is cast to P3Functions from arg's function namespace. That type must be
        // registered for every P3 device reaching this line, whatever its measuring type.
        P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
        // The name of the device-unit variable is supplied by the helper rather than fixed here.
        // unitStr becomes that variable's formatted text and is the starting unit for the first
        // page of each measuring type.
        string strParNameDeviceUnit = functions.GetParNameDeviceUnit();
        unitStr = DocumentationUtil.FormattedVariableValue(strParNameDeviceUnit, context, devData, paramList.Items.GetItemByName(strParNameDeviceUnit), dictionary);

        // Holds the status of the variable just read. Status invalidModified replaces the value
        // text with "---". The unit is still appended, so an invalid distance shows as "--- " plus
        // the unit. GetVariable's result is dereferenced without a check, so each listed variable
        // must exist.
        InstanceVariables.InstanceDataStatusTypes unitStatus;
        // Relative-pressure devices get level distance, level reliability and electronic
        // temperature pages. Interface applications also get interface distance and interface
        // reliability pages, while other applications get a dielectricity page instead.
        if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel)
        {
          // Each P3 page is a new "Page" element. GUIVisible is set from false.ToString(), which
          // yields the text "False". PageName identifies the page, and Label is dictionary text
          // for a text id.
          SXmlElement parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxLevelDistance", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_120210_144441"), parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelDistance_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MinValue");
          // The status comes from arg.Variables, while the value and name come from
          // VariablesAccess. Both must refer to the same device data for the "---" substitution to
          // match the value it hides.
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MinValue", namestr, valueStr + " " + unitStr, parent);

          // The time variable is taken as a count of seconds added to the base DateTime built
          // here. For example, 90061 seconds gives one day, one hour, one minute and one second
          // past that base. "G" is the current culture's general date and long time pattern, and
          // no time-zone conversion is applied.
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelDistance_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MinValueTime");
          // The status check runs after the conversion, so a time value is converted even when it
          // is then replaced by "---".
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // Time entries get no unit; only the formatted date text or "---" is stored.
          AddParameter("UserMinMaxLevelDistance_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelDistance_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MaxValue", namestr, valueStr + " " + unitStr, parent);

          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelDistance_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MaxValueTime", namestr, valueStr, parent);

          // The page is attached to the caller's element only after its four entries are added.
          // Pages appear in parentElement in the order of these AddElement calls.
          parentElement.AddElement(parent);

          // Interface distance is documented only for interface applications. This page still uses
          // the device unit, because unitStr is not changed until the reliability page below.
          // Moving this block after that page would change its unit.
          if (functions.IsInterfaceApp(arg))
          {
            parent = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
            Documentation.AddAttribute("PageName", "UserMinMaxInterfaceDistance", parent);
            Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_120210_144454"), parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxInterfaceDistance_MinValue");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceDistance_MinValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceDistance_MinValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            // Same pattern as the level distance: "---" on invalidModified status, then a space
            // and the current unitStr.
            AddParameter("UserMinMaxInterfaceDistance_MinValue", namestr, valueStr + " " + unitStr, parent);
            // Converted with the same base and "G" format as every other P3 time entry.
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxInterfaceDistance_MinValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceDistance_MinValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceDistance_MinValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceDistance_MinValueTime", namestr, valueStr, parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxInterfaceDistance_MaxValue");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceDistance_MaxValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceDistance_MaxValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceDistance_MaxValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxInterfaceDistance_MaxValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceDistance_MaxValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceDistance_MaxValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceDistance_MaxValueTime", namestr, valueStr, parent);

            // Attached right after the level distance page, so for interface applications the two
            // distance pages are adjacent.
            parentElement.AddElement(parent);
          }

          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxLevelReliability", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_120210_151759"), parent);
          // From here on unitStr holds the reliability unit, resolved from the code in
          // Level_ReliabilityValue_Unit. Nothing restores the device unit, so a page moved below
          // this line would show the reliability unit unless it sets its own.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("Level_ReliabilityValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelReliability_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // Both reliability values share the unit just resolved; the time entries carry none.
          AddParameter("UserMinMaxLevelReliability_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelReliability_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelReliability_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelReliability_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MaxValueTime", namestr, valueStr, parent);

          parentElement.AddElement(parent);

          // The interface reliability page has its own unit code and is written only for interface
          // applications. It mirrors the earlier gate on the interface distance page.
          if (functions.IsInterfaceApp(arg))
          {
            parent = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
            Documentation.AddAttribute("PageName", "UserMinMaxInterfaceReliability", parent);
            Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_120210_151849"), parent);
            // Overwrites the level reliability unit. The electronic temperature page below sets
            // its own unit again, so this value does not leak into it.
            unitStr = unitList.Unit(VariablesAccess.GetIntValue("Interface_ReliabilityValue_Unit"));

            valueStr = VariablesAccess.GetValue("UserMinMaxInterfaceReliability_MinValue");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceReliability_MinValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceReliability_MinValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceReliability_MinValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxInterfaceReliability_MinValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceReliability_MinValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceReliability_MinValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceReliability_MinValueTime", namestr, valueStr, parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxInterfaceReliability_MaxValue");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceReliability_MaxValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceReliability_MaxValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceReliability_MaxValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxInterfaceReliability_MaxValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxInterfaceReliability_MaxValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxInterfaceReliability_MaxValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxInterfaceReliability_MaxValueTime", namestr, valueStr, parent);

            parentElement.AddElement(parent);
          }


          // The electronic temperature page is written for every relative-pressure device, whether
          // or not it is an interface application.
          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxElectronicTemperature", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev2_sId_372"), parent);
          // The temperature unit comes from the code in ElectronicTemperatureValue_Unit, resolved
          // through the same unit table as the other codes.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("ElectronicTemperatureValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValueTime", namestr, valueStr, parent);

          parentElement.AddElement(parent);

          // The negated test makes this page the counterpart of the two interface pages. Each
          // relative-pressure device gets either the interface pair or the dielectricity page,
          // never both.
          if (!functions.IsInterfaceApp(arg))
          {
            parent = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
            Documentation.AddAttribute("PageName", "UserMinMaxDielectricity", parent);
            Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_120210_151628"), parent);
            // The dielectricity unit is resolved from its own code variable and is used only by
            // the two value entries on this page.
            unitStr = unitList.Unit(VariablesAccess.GetIntValue("DielectricityValue_Unit"));

            valueStr = VariablesAccess.GetValue("UserMinMaxDielectricity_MinValue");
            namestr = VariablesAccess.GetName("UserMinMaxDielectricity_MinValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxDielectricity_MinValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxDielectricity_MinValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxDielectricity_MinValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxDielectricity_MinValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxDielectricity_MinValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxDielectricity_MinValueTime", namestr, valueStr, parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxDielectricity_MaxValue");
            namestr = VariablesAccess.GetName("UserMinMaxDielectricity_MaxValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxDielectricity_MaxValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxDielectricity_MaxValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxDielectricity_MaxValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxDielectricity_MaxValueTime");
            unitStatus = arg.Variables.GetVariable("UserMinMaxDielectricity_MaxValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxDielectricity_MaxValueTime", namestr, valueStr, parent);
            // The last page added in the relative-pressure branch.
            parentElement.AddElement(parent);
          }
        }
        else if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
        {
          // Pulse devices get one page for the measured-value peaks, in the device unit. A second
          // page for electronic temperature peaks is added only when the device data holds that
          // variable.
          SXmlElement parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "Peak_MinPhysicalValue", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_140210_092723"), parent);

          valueStr = VariablesAccess.GetValue("Peak_MinPhysicalValue");
          namestr = VariablesAccess.GetName("Peak_MinPhysicalValue");
          unitStatus = arg.Variables.GetVariable("Peak_MinPhysicalValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // The entry is filed under the id PeakMeasValMin, the same id the P2 branch uses. Its
          // label, value and status come from Peak_MinPhysicalValue.
          AddParameter("PeakMeasValMin", namestr, valueStr + " " + unitStr, parent);
          // The time variable carries a "_s" suffix but is converted the same way: seconds added
          // to the base date and formatted with "G".
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("Peak_TimeMinPhysicalValue_s")).ToString("G");
          namestr = VariablesAccess.GetName("Peak_TimeMinPhysicalValue_s");
          unitStatus = arg.Variables.GetVariable("Peak_TimeMinPhysicalValue_s").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("Peak_TimeMinPhysicalValue_s", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("Peak_MaxPhysicalValue");
          namestr = VariablesAccess.GetName("Peak_MaxPhysicalValue");
          unitStatus = arg.Variables.GetVariable("Peak_MaxPhysicalValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // The id PeakMeasValMax likewise reuses the P2 entry id, with value and label from
          // Peak_MaxPhysicalValue.
          AddParameter("PeakMeasValMax", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("Peak_TimeMaxPhysicalValue_s")).ToString("G");
          namestr = VariablesAccess.GetName("Peak_TimeMaxPhysicalValue_s");
          unitStatus = arg.Variables.GetVariable("Peak_TimeMaxPhysicalValue_s").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("Peak_TimeMaxPhysicalValue_s", namestr, valueStr, parent);
          // The physical-value page is attached before the optional temperature page, so it comes
          // first whenever both exist.
          parentElement.AddElement(parent);
          // Only Peak_MinElectronicTemperature is checked, yet all four temperature entries depend
          // on this check, along with the status lookups through arg.Variables.
          if (devData.GetVariable("Peak_MinElectronicTemperature") != null)
          {
            parent = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
            Documentation.AddAttribute("PageName", "Peak_MinElectronicTemperature", parent);
            Documentation.AddAttribute("Label", dictionary.Text("dev2_sId_372"), parent);
            // This branch reads the unit code from ElectronicTemperature_Unit, while the other P3
            // branches read ElectronicTemperatureValue_Unit.
            unitStr = unitList.Unit(VariablesAccess.GetIntValue("ElectronicTemperature_Unit"));

            valueStr = VariablesAccess.GetValue("Peak_MinElectronicTemperature");
            namestr = VariablesAccess.GetName("Peak_MinElectronicTemperature");
            unitStatus = arg.Variables.GetVariable("Peak_MinElectronicTemperature").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            // Both temperature values use the unit resolved just above, replacing the device unit
            // for the rest of this branch.
            AddParameter("Peak_MinElectronicTemperature", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("Peak_TimeMinElectronicTemperature")).ToString("G");
            namestr = VariablesAccess.GetName("Peak_TimeMinElectronicTemperature");
            unitStatus = arg.Variables.GetVariable("Peak_TimeMinElectronicTemperature").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("Peak_TimeMinElectronicTemperature", namestr, valueStr, parent);

            valueStr = VariablesAccess.GetValue("Peak_MaxElectronicTemperature");
            namestr = VariablesAccess.GetName("Peak_MaxElectronicTemperature");
            unitStatus = arg.Variables.GetVariable("Peak_MaxElectronicTemperature").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("Peak_MaxElectronicTemperature", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("Peak_TimeMaxElectronicTemperature")).ToString("G");
            namestr = VariablesAccess.GetName("Peak_TimeMaxElectronicTemperature");
            unitStatus = arg.Variables.GetVariable("Peak_TimeMaxElectronicTemperature").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("Peak_TimeMaxElectronicTemperature", namestr, valueStr, parent);

            // Attached only inside the guard, so a pulse device without the variable ends with the
            // single physical-value page.
            parentElement.AddElement(parent);
          }
        }
        else if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif ||
                 subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs ||
                 subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
        {
          // The pressure types use a P3BarFunctions helper from the same namespace lookup. Here
          // the page label and the four entry labels come from text ids chosen by that helper, not
          // from the variable names.
          P3BarFunctions pFunctions = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
          SXmlElement parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "Pressure", parent);
          // SetLabelIdPeak(arg) returns a text id, which the dictionary turns into the page label,
          // so the label can vary with the device state held in arg.
          Documentation.AddAttribute("Label", dictionary.Text(pFunctions.SetLabelIdPeak(arg)), parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxValuePhysical_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxValuePhysical_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxValuePhysical_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // The value entry is labelled with dictionary text for the id from
          // SetMinMaxMinPhysLabelId(arg). It still shows the device unit resolved from the
          // helper-named unit variable.
          AddParameter("UserMinMaxValuePhysical_MinValue", dictionary.Text(pFunctions.SetMinMaxMinPhysLabelId(arg)), valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxValuePhysical_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxValuePhysical_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxValuePhysical_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // The time label comes from its own helper method, so value and time labels are chosen
          // independently.
          AddParameter("UserMinMaxValuePhysical_MinValueTime", dictionary.Text(pFunctions.SetMinMaxMinTimeLabelId(arg)), valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxValuePhysical_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxValuePhysical_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxValuePhysical_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxValuePhysical_MaxValue", dictionary.Text(pFunctions.SetMinMaxMaxPhysLabelId(arg)), valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxValuePhysical_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxValuePhysical_MaxValueTime"); ;
          unitStatus = arg.Variables.GetVariable("UserMinMaxValuePhysical_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxValuePhysical_MaxValueTime", dictionary.Text(pFunctions.SetMinMaxMaxTimeLabelId(arg)), valueStr, parent);

          // The physical peaks page comes first for pressure devices, followed by the optional
          // static pressure page and then the two temperature pages.
          parentElement.AddElement(parent);
          // The static pressure page appears only when the helper reports it as visible. Its
          // values still use the device unit, because unitStr is first changed for the electronic
          // temperature page below.
          if (pFunctions.ServiceMinMaxStaticPressureVisible(arg))
          {
            parent = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
            Documentation.AddAttribute("PageName", "StaticPressure", parent);
            Documentation.AddAttribute("Label", arg.Dictionary.Text("dev1_sId_130611_144323"), parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxSensorStaticPressureValue_MinValue");
            namestr = VariablesAccess.GetName("UserMinMaxSensorStaticPressureValue_MinValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxSensorStaticPressureValue_MinValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            // The static pressure values carry the device unit from the helper-named unit
            // variable.
            AddParameter("UserMinMaxSensorStaticPressureValue_MinValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxSensorStaticPressureValue_MinValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxSensorStaticPressureValue_MinValueTime"); ;
            unitStatus = arg.Variables.GetVariable("UserMinMaxSensorStaticPressureValue_MinValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxSensorStaticPressureValue_MinValueTime", namestr, valueStr, parent);

            valueStr = VariablesAccess.GetValue("UserMinMaxSensorStaticPressureValue_MaxValue");
            namestr = VariablesAccess.GetName("UserMinMaxSensorStaticPressureValue_MaxValue");
            unitStatus = arg.Variables.GetVariable("UserMinMaxSensorStaticPressureValue_MaxValue").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxSensorStaticPressureValue_MaxValue", namestr, valueStr + " " + unitStr, parent);
            valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxSensorStaticPressureValue_MaxValueTime")).ToString("G");
            namestr = VariablesAccess.GetName("UserMinMaxSensorStaticPressureValue_MaxValueTime"); ;
            unitStatus = arg.Variables.GetVariable("UserMinMaxSensorStaticPressureValue_MaxValueTime").Status;
            if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
              valueStr = "---";
            AddParameter("UserMinMaxSensorStaticPressureValue_MaxValueTime", namestr, valueStr, parent);
            // Attached only inside the visibility check, so invisible static pressure leaves no
            // empty page behind.
            parentElement.AddElement(parent);
          }
          // The electronic temperature page is written for every pressure device and sets its own
          // unit before adding any entries.
          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "ElectronicTemperature", parent);
          Documentation.AddAttribute("Label", arg.Dictionary.Text("dev2_sId_372"), parent);
          // From this point unitStr holds the electronic temperature unit, and the sensor
          // temperature page below replaces it again.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("ElectronicTemperatureValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValueTime", namestr, valueStr, parent);

          parentElement.AddElement(parent);

          // Sensor temperature is the last pressure page, with its unit from
          // SensorTemperatureValue_Unit.
          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "SensorTemperature", parent);
          Documentation.AddAttribute("Label", arg.Dictionary.Text("dev1_sId_130610_165617"), parent);
          // Resolved through the same unit table as the other codes. It is used only for the two
          // sensor temperature value entries.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("SensorTemperatureValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxSensorTemperatureValue_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxSensorTemperatureValue_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxSensorTemperatureValue_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxSensorTemperatureValue_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxSensorTemperatureValue_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxSensorTemperatureValue_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxSensorTemperatureValue_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxSensorTemperatureValue_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxSensorTemperatureValue_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxSensorTemperatureValue_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxSensorTemperatureValue_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxSensorTemperatureValue_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxSensorTemperatureValue_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxSensorTemperatureValue_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxSensorTemperatureValue_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxSensorTemperatureValue_MaxValueTime", namestr, valueStr, parent);

          // Attached last, which ends the pressure branch with the sensor temperature page.
          parentElement.AddElement(parent);
        }
        else if (subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw) //VPNF_WTSH_STEP;
        {
          // fmcw devices get three pages in a fixed order: level distance in the device unit,
          // level reliability and electronic temperature. There is no interface or dielectricity
          // variant. The distance page label uses the same text id as the pulse physical-value
          // page.
          SXmlElement parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxLevelDistance", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_140210_092723"), parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelDistance_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          // Values carry the device unit, which is still unchanged at this point in the branch.
          AddParameter("UserMinMaxLevelDistance_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelDistance_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelDistance_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelDistance_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelDistance_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelDistance_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelDistance_MaxValueTime", namestr, valueStr, parent);
          // The distance page is attached before unitStr is switched below, so its entries keep
          // the device unit.
          parentElement.AddElement(parent);

          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxLevelReliability", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev1_sId_140210_092645"), parent);
          // Switches unitStr to the reliability unit. The device unit is not used again in this
          // branch.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("Level_ReliabilityValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelReliability_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelReliability_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxLevelReliability_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxLevelReliability_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxLevelReliability_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxLevelReliability_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxLevelReliability_MaxValueTime", namestr, valueStr, parent);

          // The reliability page comes second, between the distance and temperature pages.
          parentElement.AddElement(parent);

          parent = new SXmlElement("Page");
          Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
          Documentation.AddAttribute("PageName", "UserMinMaxElectronicTemperature", parent);
          Documentation.AddAttribute("Label", dictionary.Text("dev2_sId_372"), parent);
          // The electronic temperature unit code is read from the same variable the
          // relative-pressure and pressure branches use.
          unitStr = unitList.Unit(VariablesAccess.GetIntValue("ElectronicTemperatureValue_Unit"));

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MinValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MinValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MinValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MinValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MinValueTime", namestr, valueStr, parent);

          valueStr = VariablesAccess.GetValue("UserMinMaxElectronicTemperature_MaxValue");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValue");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValue").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValue", namestr, valueStr + " " + unitStr, parent);
          valueStr = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue("UserMinMaxElectronicTemperature_MaxValueTime")).ToString("G");
          namestr = VariablesAccess.GetName("UserMinMaxElectronicTemperature_MaxValueTime");
          unitStatus = arg.Variables.GetVariable("UserMinMaxElectronicTemperature_MaxValueTime").Status;
          if (unitStatus == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            valueStr = "---";
          AddParameter("UserMinMaxElectronicTemperature_MaxValueTime", namestr, valueStr, parent);

          // Attached last. Each of the three fmcw pages is added unconditionally once this branch
          // is taken.
          parentElement.AddElement(parent);
        }
      }
    }

    #endregion Diagnose Page Functions
  }

}
