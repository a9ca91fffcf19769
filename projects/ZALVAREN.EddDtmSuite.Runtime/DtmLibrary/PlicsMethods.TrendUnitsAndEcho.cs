using System;

using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>Helpers of the plics functions for units, PA/FF output states, the device trend and linearisation.</summary>
	public partial class PlicsMethods : DtmMethodsBase
	{
		/// <summary>Quality text of a PA/FF output status held in the variable.</summary>
		public string GetFbOutState(DtmMethodArgument arg, string stateVariable)
		{
			InstanceVariable v = arg.Variables.GetVariable(stateVariable);
			return v == null ? "" : PaOutStatusQualityText(arg, v.ValueStr);
		}

		/// <summary>Substatus text of a PA/FF output status held in the variable.</summary>
		public string GetFbOutSubState(DtmMethodArgument arg, string stateVariable)
		{
			InstanceVariable v = arg.Variables.GetVariable(stateVariable);
			return v == null ? "" : PaOutStatusSubstatusText(arg, v.ValueStr);
		}

		/// <summary>
		/// Entry of the trend value selection for the stored trend parameters: the selection is
		/// the trend value (TrendValueSel) of measured value 1.
		/// </summary>
		public int GetDeviceTrendModeSelectionForParameter(int measValNr, int measValSelect, int valueSel, DtmContext context)
		{
			return valueSel;
		}

		/// <summary>Trend parameters for an entry of the trend value selection (see GetDeviceTrendModeSelectionForParameter).</summary>
		public void GetDeviceTrendModeParameterForSelection(int selection, ref int measValNr, ref int selectOption, ref int valueSel, DtmContext context)
		{
			measValNr = 1;
			selectOption = 0;
			valueSel = selection;
		}

		/// <summary>With the overfill approval (WHG) active only the linear characteristic is allowed.</summary>
		protected bool linearizationWithWhgAllowed(DtmMethodArgument arg)
		{
			InstanceVariable whg = arg.Variables.GetVariable("ApprovalWhg");
			return whg == null || whg.ValueInt != 1;
		}

		/// <summary>The tube diameter is shown in the device unit when that is a length, else in metres.</summary>
		[DtmFunction("Einheit des Rohrdurchmessers")]
		[UsedVariables("DeviceUnit")]
		[UsedFunctions("")]
		public int TubeDiameterUnit(DtmMethodArgument arg)
		{
			InstanceVariable unit = arg.Variables.GetVariable("DeviceUnit");
			if (unit != null && UnitConversionTable.IsSameClass(unit.ValueInt, (int)UnitList.HartInSIConstants.Length))
				return unit.ValueInt;
			return (int)UnitList.HartInSIConstants.Length;
		}

		/// <summary>
		/// Sets the scaling unit group from the scaling unit: the group whose unit list holds the
		/// unit (the last one wins); the derived value is not marked for writing.
		/// </summary>
		[DtmFunction("Einheitengruppe aus der Skalierungseinheit")]
		[UsedVariables("ScalingUnitSel,ScalingUnitGroupSel")]
		[UsedFunctions("SkalierungsMehListe")]
		public bool SetScalingUnitGroupSel(DtmMethodArgument arg)
		{
			InstanceVariable unit = arg.Variables.GetVariable("ScalingUnitSel");
			InstanceVariable group = arg.Variables.GetVariable("ScalingUnitGroupSel");
			if (unit == null || group == null) return false;
			int found = 0;
			for (int j = 0; j < 11; j++)
				foreach (SelctionListItem item in SkalierungsMehListe(arg, j, "scaled").Items)
					if (item.NumValue == unit.ValueInt) found = j;
			group.ValueInt = found;
			group.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			group.Modified = 0;
			return true;
		}

		/// <summary>
		/// Capacitive probes: a new device unit converts the physical adjustment values from the
		/// former unit (PostEditOldValue) into the new one where both are of one class.
		/// </summary>
		protected void postEditDeviceUnitCal(DtmMethodArgument arg)
		{
			int oldUnit = IntParse(arg.PostEditOldValue);
			int newUnit = arg.Variables.GetVariable("DeviceUnit").ValueInt;
			if (oldUnit == newUnit || !UnitConversionTable.IsSameClass(oldUnit, newUnit)) return;
			foreach (string name in new string[] { "AdjustMinPhysical", "AdjustMaxPhysical" })
			{
				InstanceVariable v = arg.Variables.GetVariable(name);
				if (v == null) continue;
				v.ValueDbl = UnitConversionTable.ConvertUnit(v.ValueDbl, oldUnit, newUnit);
				v.SetOfflineChanged();
			}
		}
		/// <summary>
		/// Values the device trend can record (TrendValueSel): the measured value, percent,
		/// linearised percent, scaled value, the current on HART devices and the flow on
		/// differential pressure devices.
		/// </summary>
		[DtmFunction("Messwertauswahl für den Gerätetrend")]
		[UsedFunctions("IsHart")]
		public SelectionList GTrendMesswertAuswahl(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem("0", "8", arg.Dictionary));
			list.Items.Add(new SelctionListItem("1", "9", arg.Dictionary));
			list.Items.Add(new SelctionListItem("2", "11", arg.Dictionary));
			list.Items.Add(new SelctionListItem("3", "10", arg.Dictionary));
			if (IsHart(arg))
				list.Items.Add(new SelctionListItem("4", "3502", arg.Dictionary));
			if (new ZalvarenSubDeviceId(arg.Context.DeviceTypeId).MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
				list.Items.Add(new SelctionListItem("17", "57", arg.Dictionary));
			return list;
		}

		/// <summary>Sample intervals of the device trend in seconds (TrendSamplerateSel).</summary>
		public SelectionList GTrendZeitrasterAuswahl(InstanceVariables variables)
		{
			SelectionList list = new SelectionList();
			foreach (int seconds in new int[] { 1, 10, 30, 60, 180, 600, 900, 3600 })
				list.Items.Add(new SelctionListItem(seconds, TrendRasterText(seconds)));
			return list;
		}

		/// <summary>Unit of a trend value selection: the device unit, percent, the scaling unit, mA or the flow unit.</summary>
		[UsedVariables("DeviceUnit,ScalingUnitSel,FlowUnit")]
		public int GetUnitForMeasValueType(DtmMethodArgument arg, int selection)
		{
			InstanceVariable v;
			switch (selection)
			{
				case 1:
				case 2: return UnitList.GetUnitCodeFromHart(57, arg.Context);
				case 3: v = arg.Variables.GetVariable("ScalingUnitSel"); break;
				case 4: return UnitList.GetUnitCodeFromHart(39, arg.Context);
				case 17: v = arg.Variables.GetVariable("FlowUnit"); break;
				default: v = arg.Variables.GetVariable("DeviceUnit"); break;
			}
			return v == null ? 0 : v.ValueInt;
		}

		/// <summary>
		/// Capacitive probes: the offset (Offset) that makes the live capacitance (SensorValue)
		/// show the wanted value OffsetDeviceVal, both in the device unit; online only.
		/// </summary>
		[UsedVariables("DeviceUnit,OffsetDeviceVal,Offset")]
		public static bool CapactitanceOffsetCalculation(DtmContext context, InstanceVariables deviceData, System.Xml.XmlElement dynInfo)
		{
			if (context.ConnectionState != DtmContext.ConnectionStates.Online) return false;
			System.Xml.XmlElement sensorValue = (System.Xml.XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"SensorValue\"]");
			if (sensorValue == null || sensorValue.GetAttribute("status") != "3") return false;
			int deviceUnit = deviceData.GetVariable("DeviceUnit").ValueInt;
			double live = UnitConversionTable.ConvertUnit(DoubleParse(sensorValue.GetAttribute("valueStr")), IntParse(sensorValue.GetAttribute("unitCode")), deviceUnit);
			deviceData.GetVariable("Offset").ValueDbl = deviceData.GetVariable("OffsetDeviceVal").ValueDbl - live;
			deviceData.GetVariable("Offset").SetOfflineChanged();
			return true;
		}

		/// <summary>The plics family offers echo curves (CommJobEchoP2).</summary>
		[DtmFunction(""), UsedFunctions(""), UsedVariables("")]
		public override bool EchoCurveAvailable(string subDeviceTypeId)
		{
			return true;
		}

		/// <summary>
		/// Request of the false signal action (generic page button "FalseSignalAction"): the selected
		/// action with its range; the actions to a distance (1, 2) run from 0 to the distance.
		/// </summary>
		[DtmFunction("xml-String für die Action-Function: FalseSignalAction aufbauen")]
		[UsedVariables("FalseSignalFunctionSel,FalseSignalFunctionRangeFrom,FalseSignalFunctionRangeTo,FalseSignalFunctionDistance")]
		public string FalseSignalActionStr(InstanceVariables devData)
		{
			RequestEchoCurves request = new RequestEchoCurves();
			request.FalseSignal = true;
			request.FalseSignalMode = devData.GetVariable("FalseSignalFunctionSel").ValueInt;
			if (request.FalseSignalMode == 1 || request.FalseSignalMode == 2)
				request.FalseSignalEnd = devData.GetVariable("FalseSignalFunctionDistance").ValueDbl;
			else
			{
				request.FalseSignalStart = devData.GetVariable("FalseSignalFunctionRangeFrom").ValueDbl;
				request.FalseSignalEnd = devData.GetVariable("FalseSignalFunctionRangeTo").ValueDbl;
			}
			return request.SerializeXml();
		}

		/// <summary>Yes/no question before the false signal action is sent to the device.</summary>
		public string FalseSignalQuestionText(InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
		{
			return dictionary.Text("180");
		}
	}
}
