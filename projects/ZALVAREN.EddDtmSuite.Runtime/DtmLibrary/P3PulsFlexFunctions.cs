/*
 * Builds the list of measured values a DTM shows for one device, picked by the measuring type and
 * bus type decoded from the device type id in the call context. MeasValueList decodes both values
 * first. It then walks a nested switch and appends MvItemInfo pairs, each a value name plus a
 * caption that arg.Dictionary.Text looks up by key. A few entries hang on the checks
 * IsInterfaceApp, IsHart, ERLevelValueVisible and CurrentOutput2Visible. The list is built in the
 * order the Add calls run, and barRel, barAbs and barDif devices get an empty list.
 */
using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /*******************************************************************/
    /*-----------------------------------------------------------------*/
    /*----------------PulsFlex-Funktionen--------------------*/
    /*----------------------------------------------------------------*/
    /*******************************************************************/
    public partial class P3PulsFlexFunctions : P3Functions
    {

        #region MeasValueList

        /*-----------------------------------------------------------------*/
        /*DTM-MeasValueFunktionen--------------------------------------------*/
        /*-----------------------------------------------------------------*/
        [UsedFunctions("IsHart,ERLevelValueVisible,CurrentOutput2Visible")]
        [UsedVariables("")]
        [DtmFunction("Liste der Messwerte die im DTM angezeigt werden")]
        public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
        {
            // Both switch keys come only from arg.Context.DeviceTypeId, so two devices with the
            // same type id differ only through the visibility checks called further down.
            ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busType = deviceId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measuringType = deviceId.MeasType;

            // Starts empty; any path that adds nothing returns this empty list rather than null.
            MvItemInfoList Items = new MvItemInfoList();

            // There is no default branch, so a measuring type not named below falls through and
            // the empty list is returned.
            switch (measuringType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    {
                        // The interface entries are added before the bus-specific switch, so when
                        // IsInterfaceApp holds they lead the list. They are added for any bus
                        // type, including one the inner switch does not handle.
                        if (IsInterfaceApp(arg))
                        {
                            Items.Items.Add(new MvItemInfo("Interface_ProportionalValueAndLinValues_Value1", arg.Dictionary.Text("anton_sId_120312_175433")));
                            Items.Items.Add(new MvItemInfo("Interface_ProportionalValueAndLinValues_Value2", arg.Dictionary.Text("anton_sId_120312_175718")));
                            // Value2 is added before Value1 here, and the Level block below keeps
                            // the same order; the list order follows the Add calls, not the suffix
                            // numbers.
                            Items.Items.Add(new MvItemInfo("Interface_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("anton_sId_120312_175627")));
                            Items.Items.Add(new MvItemInfo("Interface_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("anton_sId_120104_163446")));
                            // The scaled interface value is the only interface entry gated on
                            // IsHart. For a flex pb device with IsInterfaceApp true, the result
                            // has six interface entries followed by the pb block.
                            if (IsHart(arg))
                                Items.Items.Add(new MvItemInfo("Interface_ScaledValue_Value", arg.Dictionary.Text("anton_sId_120312_173130")));
                            Items.Items.Add(new MvItemInfo("Interface_ReliabilityValue_Value", arg.Dictionary.Text("anton_sId_120312_175828")));
                            Items.Items.Add(new MvItemInfo("LayerThicknessValue_Value", arg.Dictionary.Text("anton_sId_120312_175900")));
                        }

                        // Bus types other than the three HART variants, pb and ff add nothing
                        // here, so such a flex device gets only the interface entries, or an empty
                        // list when IsInterfaceApp is false.
                        switch (busType)
                        {

                            // The three HART bus variants share one list by falling into the same
                            // case block.
                            case ZalvarenSubDeviceId.BusTypes.hart4L:
                            case ZalvarenSubDeviceId.BusTypes.hart2L1:
                            case ZalvarenSubDeviceId.BusTypes.hart2L2:
                                {
                                    Items.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value1", arg.Dictionary.Text("anton_sId_120313_080055")));
                                    Items.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value2", arg.Dictionary.Text("anton_sId_120313_080132")));
                                    Items.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("anton_sId_120313_080236")));
                                    Items.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("anton_sId_120105_151012")));
                                    // Unlike the interface block, the Level scaled value is added
                                    // unconditionally for every HART variant.
                                    Items.Items.Add(new MvItemInfo("Level_ScaledValue_Value", arg.Dictionary.Text("anton_sId_120313_080202")));
                                    Items.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("anton_sId_120312_175803")));
                                    Items.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg.Dictionary.Text("berta_sId_205")));
                                    // The dielectricity entry is added only when
                                    // ERLevelValueVisible is true, and it is placed after the
                                    // temperature entry in this HART block.
                                    if (ERLevelValueVisible(arg))
                                        Items.Items.Add(new MvItemInfo("DielectricityValue_Value", arg.Dictionary.Text("anton_sId_120105_160052")));
                                    // The caption key here is a bare numeric string and is looked
                                    // up through the same dictionary as the named keys.
                                    Items.Items.Add(new MvItemInfo("MainCurrentValue_Value", arg.Dictionary.Text("3502")));
                                    // The second current entry appears only when
                                    // CurrentOutput2Visible is true, so a HART flex device yields
                                    // eight to ten Level entries.
                                    if (CurrentOutput2Visible(arg))
                                        Items.Items.Add(new MvItemInfo("SecondCurrent_Value_Value", arg.Dictionary.Text("anton_sId_111021_162327")));
                                    break;
                                }
                            // The pb block pairs the TB1 primary and secondary values with four of
                            // the Level entries. Here dielectricity is added before temperature,
                            // the reverse of the HART order.
                            case ZalvarenSubDeviceId.BusTypes.pb:
                                {
                                    Items.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Value", arg.Dictionary.Text("anton_sId_130121_144033"))); // "Sekundärgröße 2 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg.Dictionary.Text("anton_sId_130121_144114"))); // "Sekundärgröße 1 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value", arg.Dictionary.Text("anton_sId_130121_144216"))); // "Primärgröße (TB1), read only"
                                    // This reuses the same value name and caption key as the HART
                                    // block, so both bus types show that distance/height value
                                    // under one caption.
                                    Items.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("anton_sId_120313_080236")));
                                    Items.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("anton_sId_120312_175803")));
                                    if (ERLevelValueVisible(arg))
                                        Items.Items.Add(new MvItemInfo("DielectricityValue_Value", arg.Dictionary.Text("anton_sId_120105_160052")));
                                    Items.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg.Dictionary.Text("berta_sId_205")));
                                    break;
                                }
                            // The ff block matches the pb block entry for entry, differing only in
                            // the FF_ prefix of the TB1 names; the captions are the same keys, so
                            // a change to one block needs the same edit in the other to stay in
                            // step.
                            case ZalvarenSubDeviceId.BusTypes.ff:
                                {
                                    Items.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Value", arg.Dictionary.Text("anton_sId_130121_144033")));// "Sekundärgröße 2 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg.Dictionary.Text("anton_sId_130121_144114")));// "Sekundärgröße 1 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value", arg.Dictionary.Text("anton_sId_130121_144216")));// "Primärgröße (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("anton_sId_120313_080236")));
                                    Items.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("anton_sId_120312_175803")));
                                    if (ERLevelValueVisible(arg))
                                        Items.Items.Add(new MvItemInfo("DielectricityValue_Value", arg.Dictionary.Text("anton_sId_120105_160052")));
                                    Items.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg.Dictionary.Text("berta_sId_205")));
                                    break;
                                }

                        }
                        // Leaves the flex case so control does not reach the puls/son block.
                        break;
                    }
                // puls and son devices share one list.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                    {
                        // Level is added before the bus switch, so a puls or son device always
                        // gets at least this entry, even with an unhandled bus type.
                        Items.Items.Add(new MvItemInfo("Level", arg.Dictionary.Text("2003")));

                        switch (busType)
                        {

                            case ZalvarenSubDeviceId.BusTypes.hart4L:
                            case ZalvarenSubDeviceId.BusTypes.hart2L1:
                            case ZalvarenSubDeviceId.BusTypes.hart2L2:
                                {
                                    // For HART the list reads Level, Distance, Current, Percent,
                                    // LinPercent, Scaled, six entries in all.
                                    Items.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8")));
                                    Items.Items.Add(new MvItemInfo("Current", arg.Dictionary.Text("18")));
                                    Items.Items.Add(new MvItemInfo("Percent", arg.Dictionary.Text("9")));
                                    Items.Items.Add(new MvItemInfo("LinPercent", arg.Dictionary.Text("11")));
                                    Items.Items.Add(new MvItemInfo("Scaled", arg.Dictionary.Text("10")));

                                    break;
                                }
                            case ZalvarenSubDeviceId.BusTypes.pb:
                                {

                                    // pb repeats Distance, then adds the three TB1 values with
                                    // numeric caption keys, then the outputs of FB1 to FB3, for
                                    // eight entries including Level.
                                    Items.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8")));
                                    Items.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Value", arg.Dictionary.Text("46"))); // "Sekundärgröße 2 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg.Dictionary.Text("47"))); // "Sekundärgröße 1 (TB1), read only"
                                    // The primary value is added after both secondary values,
                                    // mirroring the order used in the flex pb block.
                                    Items.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value", arg.Dictionary.Text("48"))); // "Primärgröße (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("PA_FB1_Out_Value", arg.Dictionary.Text("anton_sId_429")));
                                    Items.Items.Add(new MvItemInfo("PA_FB2_Out_Value", arg.Dictionary.Text("anton_sId_430")));
                                    Items.Items.Add(new MvItemInfo("PA_FB3_Out_Value", arg.Dictionary.Text("anton_sId_431")));
                                    break;
                                }
                            case ZalvarenSubDeviceId.BusTypes.ff:
                                {
                                    // The ff block matches the pb block with FF_ names and the
                                    // same caption keys, so it also yields eight entries.
                                    Items.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8")));
                                    Items.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Value", arg.Dictionary.Text("46")));// "Sekundärgröße 2 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg.Dictionary.Text("47")));// "Sekundärgröße 1 (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value", arg.Dictionary.Text("48")));// "Primärgröße (TB1), read only"
                                    Items.Items.Add(new MvItemInfo("FF_FB1_Out_Value", arg.Dictionary.Text("anton_sId_429")));
                                    Items.Items.Add(new MvItemInfo("FF_FB2_Out_Value", arg.Dictionary.Text("anton_sId_430")));
                                    Items.Items.Add(new MvItemInfo("FF_FB3_Out_Value", arg.Dictionary.Text("anton_sId_431")));
                                    break;
                                }

                        }
                        // Leaves the puls/son case; without it the code would not compile, because
                        // C# forbids falling from one non-empty case into the next.
                        break;
                    }
                // These three measuring types share an empty case, so their devices get an empty
                // list regardless of bus type.
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    {

                        break;
                    }
            }
            // The caller receives a new list built on each call; nothing is cached between calls,
            // so the visibility checks are evaluated afresh every time.
            return Items;
        }
        #endregion
    }
}
