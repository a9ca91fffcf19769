/*
 * Builds the diagnosis-window layout, the header and application texts, decimal-place counts for
 * unit settings, the scaling-unit group selection and the value-label text IDs for this device
 * class. Almost every method first builds a ZalvarenSubDeviceId from arg.Context.DeviceTypeId and
 * branches on its bus type: the three HART variants go one way, and pb and ff go the other. Unit
 * formatting runs in two steps. A FormatInfo… wrapper reads a unit-code variable and, for pb and
 * ff, translates it through the PB_FF UnitList into a HART code. It then passes that code to
 * FormatInfo together with a maximum decimal count. All device state is read from and written to
 * arg.Variables, so results depend on the instance variables current at call time.
 */
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class P3BarFunctions : P3Functions
    {
        /// <summary>
        /// Assembles the diagnosis window as an ordered list of blocks, each holding rows. A status
        /// block always comes first. A measured-values block for the bus type follows. The
        /// remaining blocks are the same for every bus: additional values, pressure, optional
        /// static pressure, electronics temperature and sensor temperature. Visibility helpers
        /// decide which optional rows and blocks appear. The hartvis flag and the logged-in user
        /// decide whether timestamp rows and service rows are added.
        /// </summary>
        [DtmFunction("Diagnosewerte die im DTM-Diagnosefenster angezeigt werden"),
        UsedFunctions("HartVisible,IsElDif,IsFlowApplication,StaticPressureVisible,ChannelDiffPressureVisible,IsDensityVisible,CurrentOutput2Visible"),
        UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        public override MvItemInfoList DiagnosisWindowList(DtmMethodArgument arg)
        {
            // The bus type taken from the device type id is the only input that selects between
            // the HART, PB and FF layouts below.
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes bustype = devid.BusType;
            ZalvarenSubDeviceId.MeasuringTypes meastype = devid.MeasType;
            int app = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            // Computed once and reused to gate the HART status block and every …Time row in the
            // min/max blocks. Any change to HartVisible therefore affects all of them together.
            bool hartvis = HartVisible(arg);
            bool iseldif = IsElDif(arg);

            MvItemInfoList mil = new MvItemInfoList();
            mil.Blocks = new MvItemInfoListCollection();

            // Added before the switch, so every bus type, including one the switch does not
            // handle, gets this status block as its first entry.
            MvItemInfo miiblock = new MvItemInfo("ZalvarenState", arg.Dictionary.Text("3606"));
            miiblock.ContentType = "Status";
            mil.Blocks.Add(miiblock);

            // Only hart4L, hart2L1, hart2L2, pb and ff have branches. Any other bus type gets no
            // measured-values block, so the status block is followed directly by the common blocks
            // after the switch.
            switch (bustype)
            {
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    // Measured Values
                    miiblock = new MvItemInfo("MeasValues", arg.Dictionary.Text("mira_sId_360"));
                    mil.Blocks.Add(miiblock);

                    // Items are added in the order shown, so the flow value, when present, comes
                    // before the physical pressure row.
                    if (IsFlowApplication(arg))
                        miiblock.Items.Add(new MvItemInfo("FlowValue_Status", arg));

                    miiblock.Items.Add(new MvItemInfo("PhysicalPressureAndHeightValues_Status1", arg));
                    if (ChannelDiffPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("PressureValue_Status", arg));

                    if (IsDensityVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("DensityValue_Status", arg));

                    if (StaticPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("SensorStaticPressureValue_Status", arg));

                    // The two ProportionalValueAndLinValues rows are split on purpose around the
                    // scaled value and current-output rows. Moving either one changes where it
                    // appears in the window.
                    miiblock.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Status1", arg));
                    miiblock.Items.Add(new MvItemInfo("ScaledValue_Status", arg));
                    miiblock.Items.Add(new MvItemInfo("MainCurrentValue_Status", arg));
                    if (CurrentOutput2Visible(arg))
                        miiblock.Items.Add(new MvItemInfo("SecondCurrent_Value_Status", arg));

                    miiblock.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Status2", arg));
                    // IsFlowApplication is called a second time here, so the totalizer rows appear
                    // exactly when the flow-value row at the top of this block does.
                    if (IsFlowApplication(arg))
                    {
                        miiblock.Items.Add(new MvItemInfo("Totalizer1Value_Status", arg));
                        miiblock.Items.Add(new MvItemInfo("Totalizer2Value_Status", arg));
                    }

                    // The HART device-status block is only built when hartvis is true. It holds
                    // eight rows, numbered 0 to 7, each with its own dictionary caption, followed
                    // by a reset button.
                    if (hartvis)
                    {
                        // HART-Device-Status
                        miiblock = new MvItemInfo("HartDeviceState", arg.Dictionary.Text("3623"));
                        mil.Blocks.Add(miiblock);

                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_0", arg.Dictionary.Text("3625")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_1", arg.Dictionary.Text("3626")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_2", arg.Dictionary.Text("3627")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_3", arg.Dictionary.Text("3628")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_4", arg.Dictionary.Text("3629")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_5", arg.Dictionary.Text("3630")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_6", arg.Dictionary.Text("3631")));
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_7", arg.Dictionary.Text("3632")));
                        // This four-argument form, with an empty second argument and a button
                        // control type, creates the reset button instead of a value row. The same
                        // pattern is used for every reset button below.
                        miiblock.Items.Add(new MvItemInfo("HartDeviceState_Reset", "", arg.Dictionary.Text("Mira_sId_120418_085939"), MvItemInfo.ContolTypeSelection.button));
                    }
                    break;

                case ZalvarenSubDeviceId.BusTypes.pb:
                    // Measured Values
                    miiblock = new MvItemInfo("MeasValues", arg.Dictionary.Text("mira_sId_360"));
                    mil.Blocks.Add(miiblock);
                    // PB shows the three TB1 values first, then the optional flow, pressure,
                    // density, static-pressure and totalizer rows under the same visibility rules
                    // as HART. PB has no current-output rows.
                    miiblock.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Status", arg));
                    miiblock.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Status", arg));
                    miiblock.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Status", arg));

                    if (IsFlowApplication(arg))
                        miiblock.Items.Add(new MvItemInfo("FlowValue_Status", arg));

                    if (ChannelDiffPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("PressureValue_Status", arg));

                    if (IsDensityVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("DensityValue_Status", arg));

                    if (StaticPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("SensorStaticPressureValue_Status", arg));

                    if (IsFlowApplication(arg))
                    {
                        miiblock.Items.Add(new MvItemInfo("Totalizer1Value_Status", arg));
                        miiblock.Items.Add(new MvItemInfo("Totalizer2Value_Status", arg));
                    }

                    // The three output blocks are added with no items. Each reassignment of
                    // miiblock leaves the previous block as it is and directs later Items.Add
                    // calls to the new block.
                    miiblock = new MvItemInfo("PaOut1", arg.Dictionary.Text("tomas_sId_429"));
                    mil.Blocks.Add(miiblock);
                    miiblock = new MvItemInfo("PaOut2", arg.Dictionary.Text("tomas_sId_430"));
                    mil.Blocks.Add(miiblock);
                    miiblock = new MvItemInfo("PaOut3", arg.Dictionary.Text("tomas_sId_431"));
                    mil.Blocks.Add(miiblock);
                    break;

                // FF repeats the PB layout with FF_TB1 row names and FfOut block names. Its output
                // blocks reuse the same three caption text IDs as the PB ones.
                case ZalvarenSubDeviceId.BusTypes.ff:
                    // Measured Values
                    miiblock = new MvItemInfo("MeasValues", arg.Dictionary.Text("mira_sId_360"));
                    mil.Blocks.Add(miiblock);
                    miiblock.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Status", arg));
                    miiblock.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Status", arg));
                    miiblock.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Status", arg));

                    if (IsFlowApplication(arg))
                        miiblock.Items.Add(new MvItemInfo("FlowValue_Status", arg));

                    if (ChannelDiffPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("PressureValue_Status", arg));
                    if (IsDensityVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("DensityValue_Status", arg));
                    if (StaticPressureVisible(arg))
                        miiblock.Items.Add(new MvItemInfo("SensorStaticPressureValue_Status", arg));

                    if (IsFlowApplication(arg))
                    {
                        miiblock.Items.Add(new MvItemInfo("Totalizer1Value_Status", arg));
                        miiblock.Items.Add(new MvItemInfo("Totalizer2Value_Status", arg));
                    }

                    miiblock = new MvItemInfo("FfOut1", arg.Dictionary.Text("tomas_sId_429"));
                    mil.Blocks.Add(miiblock);
                    miiblock = new MvItemInfo("FfOut2", arg.Dictionary.Text("tomas_sId_430"));
                    mil.Blocks.Add(miiblock);
                    miiblock = new MvItemInfo("FfOut3", arg.Dictionary.Text("tomas_sId_431"));
                    mil.Blocks.Add(miiblock);
                    break;
            }

            // Everything from here on runs for every bus type, after whichever branch of the
            // switch was taken.
            miiblock = new MvItemInfo("AdditionalMeasValues", arg.Dictionary.Text("tomas_sId_120315_114753"));
            mil.Blocks.Add(miiblock);
            miiblock.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Status", arg));
            miiblock.Items.Add(new MvItemInfo("SensorTemperatureValue_Status", arg));

            // Both the caption of this block and the name and caption of its first row come from
            // helper calls made at this point, not from fixed strings.
            miiblock = new MvItemInfo("Pressure", arg.Dictionary.Text(SetLabelIdPeak(arg)));
            mil.Blocks.Add(miiblock);
            miiblock.Items.Add(new MvItemInfo(GetParNameMWPhysicalValue(arg), arg.Dictionary.Text(SetLabelIdPeakActual(arg))));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxValuePhysical_MinValue", arg));
            // Timestamp rows are added only when hartvis is true. Without them, each min/max pair
            // is two adjacent rows, and this applies to every min/max block in the method.
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxValuePhysical_MinValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxValuePhysical_MaxValue", arg));
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxValuePhysical_MaxValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("ResetUserMinMaxValuePhysical", "", arg.Dictionary.Text("tomas_sId_120417_083742"), MvItemInfo.ContolTypeSelection.button));
            // Only the DtmLoginService user gets this extra section: a label row followed by the
            // service min/max rows, with the same hartvis gating for timestamps. The check is
            // repeated in the same form in each of the following min/max blocks.
            if (arg.Context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
            {
                miiblock.Items.Add(new MvItemInfo("Label", arg.Dictionary.Text("tomas_sId_120417_083503"), MvItemInfo.ContolTypeSelection.label));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxValuePhysical_MinValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxValuePhysical_MinValueTime", arg));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxValuePhysical_MaxValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxValuePhysical_MaxValueTime", arg));
            }

            // This uses the same StaticPressureVisible check as the measured-values rows. For
            // HART, PB and FF, the static-pressure value row and this min/max block therefore
            // appear together or not at all.
            if (StaticPressureVisible(arg))
            {
                miiblock = new MvItemInfo("StaticPressure", arg.Dictionary.Text("tomas_sId_130611_144323"));
                mil.Blocks.Add(miiblock);

                miiblock.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg.Dictionary.Text("tomas_sId_130610_170240")));
                miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorStaticPressureValue_MinValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorStaticPressureValue_MinValueTime", arg));
                miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorStaticPressureValue_MaxValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorStaticPressureValue_MaxValueTime", arg));
                miiblock.Items.Add(new MvItemInfo("ResetUserMinMaxStaticPressure", "", arg.Dictionary.Text("tomas_sId_120417_083742"), MvItemInfo.ContolTypeSelection.button));
                if (arg.Context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
                {
                    miiblock.Items.Add(new MvItemInfo("Label", arg.Dictionary.Text("tomas_sId_120417_083503"), MvItemInfo.ContolTypeSelection.label));
                    miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorStaticPressureValue_MinValue", arg));
                    if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorStaticPressureValue_MinValueTime", arg));
                    miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorStaticPressureValue_MaxValue", arg));
                    if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorStaticPressureValue_MaxValueTime", arg));
                }
            }

            // The electronics-temperature block follows the same pattern as the pressure block:
            // current value, user min/max with optional timestamps, reset button, then the service
            // section.
            miiblock = new MvItemInfo("Temperature", arg.Dictionary.Text("mira_sId_372"));
            mil.Blocks.Add(miiblock);
            miiblock.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg.Dictionary.Text("tomas_sId_120503_161636")));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MinValue", arg));
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MinValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MaxValue", arg));
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MaxValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("ResetUserMinMaxElectronicTemperature", "",arg.Dictionary.Text("tomas_sId_120417_083742"), MvItemInfo.ContolTypeSelection.button));
            if (arg.Context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
            {
                miiblock.Items.Add(new MvItemInfo("Label", arg.Dictionary.Text("tomas_sId_120417_083503"), MvItemInfo.ContolTypeSelection.label));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MinValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MinValueTime", arg));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MaxValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MaxValueTime", arg));
            }

            // The sensor-temperature block is always the last block in the list.
            miiblock = new MvItemInfo("SensorTemperature", arg.Dictionary.Text("tomas_sId_130610_165617"));
            mil.Blocks.Add(miiblock);
            miiblock.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg.Dictionary.Text("tomas_sId_130610_113106")));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorTemperatureValue_MinValue", arg));
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorTemperatureValue_MinValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorTemperatureValue_MaxValue", arg));
            if (hartvis) miiblock.Items.Add(new MvItemInfo("UserMinMaxSensorTemperatureValue_MaxValueTime", arg));
            miiblock.Items.Add(new MvItemInfo("ResetUserMinMaxSensorTemperature", "", arg.Dictionary.Text("tomas_sId_120417_083742"), MvItemInfo.ContolTypeSelection.button));
            if (arg.Context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
            {
                miiblock.Items.Add(new MvItemInfo("Label", arg.Dictionary.Text("tomas_sId_120417_083503"), MvItemInfo.ContolTypeSelection.label));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorTemperatureValue_MinValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorTemperatureValue_MinValueTime", arg));
                miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorTemperatureValue_MaxValue", arg));
                if (hartvis) miiblock.Items.Add(new MvItemInfo("ServiceMinMaxSensorTemperatureValue_MaxValueTime", arg));
            }

            return mil;
        }

        [UsedFunctions(""), UsedVariables("ApplicationConfigPressure_ActiveApplication"), DtmFunction("Text für die 2. Spalte im Info-Bereich")]
        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            // Builds "caption: application". For example, if the active application is 3, the text
            // for "2224" is joined by ": " to ApplicationText(3), which is the dictionary text for
            // "2914", plus a suffix when IsElDif is true.
            return arg.Dictionary.Text("2224") + ": " + ApplicationText(arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt, arg);
        }

        [UsedVariables("")]
        [UsedFunctions("IsElDif"), DtmFunction("Text für die Anwendung zur Anzeige im Info-Bereich")]
        public string ApplicationText(int app, DtmMethodArgument arg)
        {
            // The application number is used directly as an index into this array. Its seven
            // entries make 0 to 6 the only valid values.
            string[] textIds = { "2913", "10139", "4331", "2914", "3517", "57", "Tomas_sId_150317_105416" };
            string text = "---";
            // A negative number, or any number of 7 or more, returns "---" without the IsElDif
            // suffix. The suffix is only ever added to a real application text.
            if (app >= 0 && app < textIds.Length)
            {
                text = arg.Dictionary.Text(textIds[app]);
                // With IsElDif true, application 1 gives the text for "10139" followed by a space
                // and the extra text in parentheses.
                if (IsElDif(arg)) text += " (" + arg.Dictionary.Text("tomas_sId_130802_112018") + ")";
            }

            return text;
        }

        [UsedVariables("DeviceUnits_PhysicalValueUnit"), UsedFunctions("UnitList.GetHartUnit,FormatInfo"), DtmFunction("Formatierung für die eingestellte Geräteeinheit")]
        public override int FormatInfoDeviceUnit(DtmMethodArgument arg)
        {
            // The raw unit code from the variable is used unchanged for the HART buses and for any
            // unlisted bus type. Only pb and ff go through the translation below.
            int iEh = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        // The variable is read again rather than reusing iEh; both reads give the
                        // same code. GetHartUnit maps the PB/FF code into the HART code space that
                        // FormatInfo expects.
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt);
                        break;
                    }
            }

            // Passed to FormatInfo as dzpBar, which is the base number of decimals before the
            // per-unit adjustment.
            const int dzpMax = 3;
            return FormatInfo(arg, iEh, dzpMax);
        }

        [UsedVariables("PressureValue_Unit"), UsedFunctions("UnitList.GetHartUnit,FormatInfo"), DtmFunction("Formatierung für die eingestellte Druckeinheit")]
        public int FormatInfoPressureValueUnit(DtmMethodArgument arg)
        {
            // Follows the same pattern as FormatInfoDeviceUnit, but reads PressureValue_Unit. The
            // result is FormatInfo's decimal count with a base of 3.
            int iEh = arg.Variables.GetVariable("PressureValue_Unit").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("PressureValue_Unit").ValueInt);
                        break;
                    }
            }

            const int dzpMax = 3;
            return FormatInfo(arg, iEh, dzpMax);
        }

        [UsedVariables("SensorStaticPressureValue_Unit"), UsedFunctions("UnitList.GetHartUnit,FormatInfo"), DtmFunction("Formatierung für die eingestellte Druckeinheit")]
        public int FormatInfoStaticPressureValueUnit(DtmMethodArgument arg)
        {
            // Follows the same pattern for SensorStaticPressureValue_Unit, translating through
            // PB_FF on pb and ff and then calling FormatInfo with a base of 3.
            int iEh = arg.Variables.GetVariable("SensorStaticPressureValue_Unit").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("SensorStaticPressureValue_Unit").ValueInt);
                        break;
                    }
            }

            const int dzpMax = 3;
            return FormatInfo(arg, iEh, dzpMax);
        }

        /// <summary>
        /// Formatierung für den eingestellten PA_TB1_AdjustedValueUnit_UnitCode
        /// </summary>
        [UsedVariables("PA_TB1_SecondaryValue1Unit_UnitCode"), UsedFunctions("UnitList.GetHartUnit,FormatInfo"), DtmFunction("Formatierung für den eingestellten PA_TB1_AdjustedValueUnit_UnitCode")]
        public int FormatInfoPaSecValue1Unit(DtmMethodArgument arg)
        {
            // Reads the PB TB1 secondary-value unit. The pb/ff switch means an ff device would
            // also have this code translated through the PB_FF table.
            int iEh = arg.Variables.GetVariable("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                        break;
                    }
            }

            const int dzpMax = 3;
            return FormatInfo(arg, iEh, dzpMax);
        }

        /// <summary>
        /// Formatierung für den eingestellten FF_TB1_SecondaryValue1_Value
        /// </summary>
        [UsedVariables("FF_TB1_SecondaryValue1Unit_UnitCode"), UsedFunctions("UnitList.GetHartUnit,FormatInfo"), DtmFunction("Formatierung für den eingestellten FF_TB1_SecondaryValue1_Value")]
        public int FormatInfoFfSecValue1Unit(DtmMethodArgument arg)
        {
            // Reads the FF TB1 secondary-value unit. As in the PB variant, the translation runs
            // for both pb and ff before FormatInfo is applied with a base of 3.
            int iEh = arg.Variables.GetVariable("FF_TB1_SecondaryValue1Unit_UnitCode").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("FF_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                        break;
                    }
            }

            const int dzpMax = 3;
            return FormatInfo(arg, iEh, dzpMax);
        }

        /// <summary>
        /// Turns a HART unit code and a base decimal count into the number of decimals to display.
        /// Each known code shifts dzpBar by a fixed offset, code 243 derives its offset from a user
        /// base factor, and the result is never below 0.
        /// </summary>
        [UsedFunctions(""), DtmFunction("Formatierung für die angegebene Einheit"), UsedVariables("UserDefinedUnitPressure_BaseFactor")]
        public override int FormatInfo(DtmMethodArgument arg, int mehX, int dzpBar)
        {
            int dzpGer = 0;
            double dzp;
            // Cases that set dzpGer = dzpBar behave exactly like the default branch. Listing them
            // only documents them; removing them would not change any result.
            switch (mehX)
            {
                case 1:
                case 5:
                // With dzpBar = 3, codes 1, 5 and 8 give 0 decimals, codes 2 and 47 give 2, and
                // codes 12 and 48 give 1.
                case 8: dzpGer = dzpBar - 3; break;
                case 2:
                case 47: dzpGer = dzpBar - 1; break;
                case 12:
                case 48: dzpGer = dzpBar - 2; break;
                case 49: dzpGer = dzpBar - 3; break;
                case 4: dzpGer = dzpBar - 4; break;
                // Code 11 subtracts 5. With dzpBar = 3 this gives -2, which the clamp at the end
                // raises to 0.
                case 11: dzpGer = dzpBar - 5; break;
                case 6:
                case 7:
                case 44:
                case 45: dzpGer = dzpBar; break;

                case 95:
                case 46:
                case 9:
                case 10:
                case 3:
                    dzpGer = dzpBar; break;

                // Code 237 is the only fixed case that adds a decimal: with dzpBar = 3 it returns
                // 4.
                case 237: dzpGer = dzpBar + 1; break;

                case 94:
                case 96: dzpGer = dzpBar; break;

                case 243:
                    // The checks run in order and a later true test overwrites the earlier result.
                    // A factor of 250 gives dzpBar - 1 and then dzpBar - 2, so 1 decimal with
                    // dzpBar = 3. A NaN factor fails every comparison and leaves dzpGer at its
                    // initial 0.
                    dzp = arg.Variables.GetVariable("UserDefinedUnitPressure_BaseFactor").ValueDbl;
                    if (dzp < 10) dzpGer = dzpBar;
                    if (dzp >= 10) dzpGer = dzpBar - 1;
                    if (dzp >= 100) dzpGer = dzpBar - 2;
                    if (dzp >= 1000) dzpGer = dzpBar - 3;
                    break;

                default:
                    dzpGer = dzpBar; break;
            }

            // This clamp keeps large negative offsets with small dzpBar values from producing a
            // negative decimal count.
            if (dzpGer < 0) dzpGer = 0;
            return dzpGer;
        }

        /// <summary>
        /// Formatierung für die eingestellte Geräteeinheit
        /// </summary>
        [UsedVariables("DeviceUnits_FlowUnit,UserDefinedUnitFlow_BaseFactor"), UsedFunctions("UnitList.GetHartUnit"), DtmFunction("Formatierung für die eingestellte Geräteeinheit")]
        public int FormatInfoFlowUnit(DtmMethodArgument arg)
        {
            // Computes decimals for the flow unit with its own code table instead of calling
            // FormatInfo. On pb and ff the code is first translated to HART, as in the other
            // wrappers.
            int iEh = arg.Variables.GetVariable("DeviceUnits_FlowUnit").ValueInt;
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        UnitList ul = new UnitList(UnitList.Table.PB_FF);
                        iEh = ul.GetHartUnit(arg.Variables.GetVariable("DeviceUnits_FlowUnit").ValueInt);
                        break;
                    }
            }

            // Every flow result is derived from this maximum of 4 decimals.
            const int dzpMax = 4;
            int nkst = 0;
            switch (iEh)
            {
                // Codes 70, 71 and 72 give 2 decimals.
                case 70:
                case 71:
                case 72:
                    nkst = dzpMax - 2;
                    break;

                // Every code from here to the next break gives 3 decimals.
                case 15:
                case 16:
                case 17:
                case 18:
                case 22:
                case 24:
                case 26:
                case 27:
                case 30:
                case 31:
                case 73:
                case 74:
                case 75:
                case 76:
                case 80:
                case 81:
                case 82:
                case 83:	//Einheiten mit zwei Stellen Dekadenz  (L/s)
                case 130:
                case 132:
                case 133:
                case 134:
                case 135:
                case 136:
                case 137:
                case 138:
                case 235:
                    nkst = dzpMax - 1;
                    break;

                // Every code from here to the next break gives 4 decimals, the same as the
                // default.
                case 19:
                case 23:
                case 25:
                case 28:
                case 29:
                case 77:
                case 78:
                case 79:
                case 84:
                case 85:
                case 86:
                case 87:
                case 88: //Einheiten mit einer Stelle Dekadenz
                case 131:
                    //Einheiten ohne Dekadenz
                    nkst = dzpMax;
                    break;

                case 244: // Eigene Einheit
                    // The thresholds overwrite each other in order, so the highest one reached
                    // wins. A factor of 5000 gives 1 decimal, a factor of 20000 gives 0, and a
                    // factor below 10 gives 4. A NaN factor fails every test and leaves nkst at 0.
                    double fScale = arg.Variables.GetVariable("UserDefinedUnitFlow_BaseFactor").ValueDbl;
                    if (fScale < 10) nkst = dzpMax;
                    if (fScale >= 10) nkst = dzpMax - 1;
                    if (fScale >= 100) nkst = dzpMax - 2;
                    if (fScale >= 1000) nkst = dzpMax - 3;
                    if (fScale >= 10000) nkst = dzpMax - 4;
                    break;

                // Any code not listed, including an untranslated or unknown one, gets the full 4
                // decimals.
                default:
                    nkst = dzpMax;
                    break;
            }

            // With dzpMax = 4 no branch goes below 0, so this clamp only matters if dzpMax or the
            // offsets are changed.
            if (nkst < 0) nkst = 0;
            return nkst;
        }

        [UsedFunctions("ScalingUnitsList"), UsedVariables("UnitGroup_ScalingUnitGroup,Scaling_ScalingUnit"), DtmFunction("")]
        public override void PostEditScalingUnitGroup(DtmMethodArgument arg)
        {
            // After the unit group is edited, the scaling unit is reset to the first entry of that
            // group's list. This keeps the unit a member of the selected group.
            SelectionList sl = ScalingUnitsList(arg, arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup").ValueInt);
            // This indexes the first entry, so the list for the chosen group is expected to hold
            // at least one item.
            arg.Variables.GetVariable("Scaling_ScalingUnit").ValueInt = sl.Items[0].NumValue;
            // This is called after the new value is stored, so the offline-changed mark applies to
            // the updated scaling unit.
            arg.Variables.GetVariable("Scaling_ScalingUnit").SetOfflineChanged();
        }

        /// <summary>
        /// Setze Einheitengruppe (selektiertes Element der Combobox) auf Basis der Einheit selbst
        /// </summary>
        /// <param name="arg"></param>

        [UsedFunctions(""), UsedVariables("Scaling_ScalingUnit,UnitGroup_ScalingUnitGroup"), DtmFunction("")]
        public bool SetScalingUnitGroupSel(DtmMethodArgument arg)
        {
            // Works in the opposite direction to PostEditScalingUnitGroup: it finds the group that
            // contains the current scaling unit and writes that group number.
            int iEh = 0;
            int iGroup = 0;
            iEh = arg.Variables.GetVariable("Scaling_ScalingUnit").ValueInt;
            SelectionList sl = new SelectionList();

            // Groups 0 to 9 are scanned in ascending order. If a unit appears in more than one
            // group, the highest matching group number wins. If the unit is found in none of them,
            // the group stays 0.
            for (int j = 0; j < 10; j++)
            {
                sl = ScalingUnitsList(arg, j);
                for (int i = 0; i < sl.Items.Count; i++)
                    if (iEh == sl.Items[i].NumValue) iGroup = j;
            }
            
            // The derived group is stored with status allDataLoaded and Modified set to 0, so
            // setting it does not leave the variable flagged as modified.
            InstanceVariable iv = arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup");
            iv.ValueInt = iGroup;
            iv.Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            iv.Modified = 0;
            // Always returns true, whether or not a matching group was found.
            return true;
        }

        [DtmFunction("Prüft ob das Gerät die Begrenzung auf SI-Einheiten unterstützt"), UsedVariables("DeviceConfig_General_UnitLimitation"), UsedFunctions("")]
        public override bool CheckSiUnit(DtmMethodArgument arg)
        {
            // Returns true only when the variable exists and its value is exactly 2. A missing
            // variable, or any other value, gives false.
            bool si = false;
            InstanceVariable ivA = arg.Variables.GetVariable("DeviceConfig_General_UnitLimitation");
            if (ivA != null && ivA.ValueInt == 2) si = true;
            return si;
        }

        /// <summary>
        /// Prüft ob ein zweiter Stromausgang möglich ist
        /// </summary>
        [DtmFunction("Prüft ob ein zweiter Stromausgang möglich ist"), UsedVariables("DeviceConfig_AdditionalElectronicsType"), UsedFunctions("")]
        public override bool ShowConfigurationOutput2(DtmMethodArgument arg)
        {
            // Returns true only for a HART device whose additional-electronics variable has a
            // non-null string value. For non-HART devices the variable is not read at all.
            bool ret = false;
            ZalvarenSubDeviceId subdev = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            if (IsHart(arg))
            {
                InstanceVariable iv = arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType");
                if (iv.ValueStr != null)
                    ret = true;
            }
            return ret;
        }

        [UsedFunctions("IsElDif,IsDif,IsDistanceUnit"), UsedVariables("ApplicationConfigPressure_ActiveApplication"), DtmFunction("Label für den physikalischen Messwert")]
        public string SetLabelValuePhys(DtmMethodArgument arg)
        {
            // Returns a dictionary text ID rather than the text itself. "0" is returned when the
            // bus type is not handled or the active application is not one of the listed cases.
            bool isEldif = IsElDif(arg);
            bool isDif = IsDif(arg);
            string sLabel = "0";
            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    {
                        // For HART, applications 5 and 2 are the only ones that depend on the
                        // device. Application 2 checks IsDistanceUnit first, so a distance unit
                        // wins even on a differential device.
                        switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                        {
                            case 0: sLabel = "2913"; break;			// Druck
                            case 4: sLabel = "131"; break;			// Durchfluss
                            case 1: sLabel = "10139"; break;		// Differenzdruck
                            case 3: sLabel = "2914"; break;			// Füllstand
                            case 5: if (isEldif || isDif) sLabel = "10139"; else sLabel = "10144"; break;	// Grenzschalter, je nach Gerätevariante Diff-Druck oder Druck
                            case 6: sLabel = "2003"; break;			// Zylinderfüllstand
                            // For example, with application 2, no distance unit and IsDif true,
                            // the label ID is "10139". With neither flag set, it is "10144".
                            case 2: if (IsDistanceUnit(arg)) sLabel = "2003"; else if (isEldif || isDif) sLabel = "10139"; else sLabel = "10144"; break;	// Hydrostatisch, je nach Geräteeinheit Distanz oder Druck
                        }
                        break;
                    }
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        // PB and FF apply the same decision tree with their own text IDs. Any
                        // change to the logic for applications 5 or 2 must be made in both
                        // branches.
                        switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                        {
                            case 0: sLabel = "tomas_sId_140206_154738"; break;			// Druck
                            case 4: sLabel = "tomas_sId_131030_141706"; break;			// Durchfluss
                            case 1: sLabel = "tomas_sId_131030_141205"; break;		// Differenzdruck
                            case 3: sLabel = "tomas_sId_131030_142123"; break;			// Füllstand
                            case 5: if (isEldif || isDif) sLabel = "tomas_sId_131030_141205"; else sLabel = "tomas_sId_131030_134730"; break;	// Grenzschalter, je nach Gerätevariante Diff-Druck oder Druck
                            case 6: sLabel = "tomas_sId_131030_140649"; break;			// Zylinderfüllstand
                            case 2: if (IsDistanceUnit(arg)) sLabel = "tomas_sId_131030_140649"; else if (isEldif || isDif) sLabel = "tomas_sId_131030_141205"; else sLabel = "tomas_sId_131030_134730"; break;	// Hydrostatisch, je nach Geräteeinheit Distanz oder Druck
                        }
                        break;
                    }
            }
            // The caller receives an ID, not text, so it still has to look the label up in the
            // dictionary.
            return sLabel;
        }

        [UsedVariables("ApplicationConfigPressure_ActiveApplication"), UsedFunctions("IsElDif,IsDif,IsDistanceUnit"), DtmFunction("Label für den physikalischen Messwert")]
        public string SetLabelValuePercent(DtmMethodArgument arg)
        {
            // This builds the label for the percentage value in the same way SetLabelValuePhys
            // builds the label for the physical value. It also returns a text ID, with "0" as the
            // fallback.
            bool isEldif = IsElDif(arg);
            bool isDif = IsDif(arg);
            string sLabel = "0";

            ZalvarenSubDeviceId devid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devid.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    // On HART the percent label is the same for every application, so the
                    // application variable and the ElDif/Dif flags are not used here.
                    sLabel = "9"; //Prozentwert
                    break;
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    {
                        // PB and FF choose a percent label per application. Applications 5 and 2
                        // follow the same precedence as SetLabelValuePhys: distance unit first,
                        // then ElDif or Dif, then the plain pressure ID.
                        switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                        {
                            case 0: sLabel = "tomas_sId_140207_085245"; break;			// Druck
                            case 4: sLabel = "tomas_sId_140123_081823"; break;			// Durchfluss
                            case 1: sLabel = "tomas_sId_131030_141341"; break;		// Differenzdruck
                            case 3: sLabel = "tomas_sId_140123_081702"; break;			// Füllstand
                            case 5: if (isEldif || isDif) sLabel = "tomas_sId_131030_141341"; else sLabel = "tomas_sId_131030_140254"; break;	// Grenzschalter, je nach Gerätevariante Diff-Druck oder Druck
                            case 6: sLabel = "tomas_sId_131030_140916"; break;			// Zylinderfüllstand
                            case 2: if (IsDistanceUnit(arg)) sLabel = "tomas_sId_131030_140916"; else if (isEldif || isDif) sLabel = "tomas_sId_131030_141341"; else sLabel = "tomas_sId_131030_140254"; break;	// Hydrostatisch, je nach Geräteeinheit Distanz oder Druck
                        }
                        break;
                    }
            }
            // This is "0" for an unhandled bus type, or for a PB/FF application outside the listed
            // values.
            return sLabel;
        }
    }
}
