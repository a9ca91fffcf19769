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
	}
}
