using System;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>NAMUR states, input selections, connection test, trend trigger unit and application list of the ProTrac functions.</summary>
    public partial class ProTracFunctions : PlicsMethods
    {
        /// <summary>NAMUR NE 107 state numbers: passive/ok, failure, function check (temporarily invalid), out of specification (warning), maintenance.</summary>
        public enum NamurStatus { AD = 0, EG = 1, Fs = 2, QS = 3, MS = 4 }

        /// <summary>Source of the process (belt) speed, InpProcessSpeed.</summary>
        public enum Speedsource { constant = 0, fix4mA = 1, max4mA = 2, diApproveFlow = 3 }

        /// <summary>Calibration of the weigh scale, WeighCalibrationMode.</summary>
        public enum WeighCalMode { period = 0, massFlow = 1 }

        /// <summary>The DTM talks to the device over HART.</summary>
        public bool IsConnectedViaHart(DtmMethodArgument arg)
        {
            return arg.Context.ConnectedViaFieldbus == DtmContext.FieldbusProtocols.Hart;
        }

        /// <summary>
        /// Unit of the trend trigger value (enTrgType): the process value in PvUnit, the current
        /// in mA, the PM high voltage in V, the gauge temperature in °C; counts have no unit.
        /// </summary>
        [DtmFunction("Unit Code für Trend-Trigger")]
        [UsedVariables("TrendBaseRecordSettings_TriggeredValue,PvUnit")]
        [UsedFunctions("UnitList.GetUnitCodeFromHart")]
        public int TrendTriggerUnitCode(DtmMethodArgument arg)
        {
            InstanceVariable trigger = arg.Variables.GetVariable("TrendBaseRecordSettings_TriggeredValue");
            int hart;
            switch (trigger == null ? -1 : trigger.ValueInt)
            {
                case (int)enTrgType.trgProcessValue:
                    InstanceVariable pv = arg.Variables.GetVariable("PvUnit");
                    return pv == null ? 0 : pv.ValueInt;
                case (int)enTrgType.trgCurrent: hart = 39; break;
                case (int)enTrgType.trgPMValue: hart = 58; break;
                case (int)enTrgType.trgGaugeTemp: hart = 32; break;
                default: hart = 251; break;
            }
            return UnitList.GetUnitCodeFromHart(hart, arg.Context);
        }

        /// <summary>
        /// Applications offered: by the device class (solid and fibre gauges everything but the
        /// weigh scale, mini gauges level, density and point level, weigh gauges the weigh scale)
        /// when byDeviceClass is set, the slave applications only when withSlaves is set, and never
        /// the excluded one or "undefined".
        /// </summary>
        [DtmFunction("Applikationen nach Gerätetyp und Nutzung")]
        [UsedFunctions("GetDeviceClass,ApplicationText")]
        public SelectionList ApplicationSelForTypeAndUsage(DtmMethodArgument arg, bool byDeviceClass, bool withSlaves, int excludeApplication)
        {
            ProtracDeviceClass devClass = byDeviceClass ? GetDeviceClass(arg.Context.DeviceTypeId) : ProtracDeviceClass.undefined;
            SelectionList list = new SelectionList();
            foreach (Applications app in Enum.GetValues(typeof(Applications)))
            {
                if (app == Applications.undefined || (int)app == excludeApplication) continue;
                bool slave = app == Applications.summationSlave || app == Applications.stdSlave || app == Applications.weighScaleSumSlave;
                if (slave && !withSlaves) continue;
                bool weigh = app == Applications.weighScale || app == Applications.weighScaleSumSlave;
                switch (devClass)
                {
                    case ProtracDeviceClass.soliAndFiber:
                        if (weigh) continue;
                        break;
                    case ProtracDeviceClass.mini:
                        if (app != Applications.level && app != Applications.density && app != Applications.pointLevel) continue;
                        break;
                    case ProtracDeviceClass.weigh:
                        if (!weigh) continue;
                        break;
                }
                list.Items.Add(new SelctionListItem((int)app, ApplicationText((int)app, arg)));
            }
            return list;
        }
    }
}
