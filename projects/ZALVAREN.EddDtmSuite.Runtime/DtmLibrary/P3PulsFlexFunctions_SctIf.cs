/*
 * Answers capability questions for the device types that IsPuls and IsFlex recognise, and builds
 * the block list for the measured-value window. Most checks first branch on the device type id
 * from the call context. They then either return a fixed answer, or read FirmwareVersion into
 * DeviceVersionInfo and compare its Composite with a threshold supplied by the two Version
 * methods. The interface-measurement checks read MediumType and ApplicationTypeLiquids, and the
 * negated, HART and service variants and MeasValueWindowList all build on IsInterfaceApp.
 * MeasValueWindowList combines the sub-device's measuring type and bus type to decide which blocks
 * and items appear, and in what order.
 */
using System;
using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// PulsFlexerweitertungen
    /// </summary>
    public partial class P3PulsFlexFunctions : P3Functions
    {

        /// <summary>
        /// Liefert die Version, ab der Echokurvenspeicher für das Bediengerät verfügbar ist
        /// </summary>
        /// <returns></returns>
        [UsedVariables("")]
        [UsedFunctions("IsPuls,IsFlex,IsHartDevice")]
        [DtmFunction("")]
        public static int VersionEchoCurveStorageSupported(string subDeviceId)
        {
            // Threshold for echo curve storage, which callers compare with
            // DeviceVersionInfo.Composite using >=. IsPuls ids get a fixed value and IsFlex ids
            // get one that depends on the bus. Every other id gets 9999999, so the comparison
            // fails unless Composite reaches at least that value.
            if (IsPuls(subDeviceId))
                return 4009902;
            else if (IsFlex(subDeviceId))
            {
                string sDevId = subDeviceId;
                // The same id string is parsed into a sub-device id to ask whether the bus is
                // HART. HART gives 70001 and other buses give 0. Because callers test Composite >=
                // threshold, 0 lets any non-negative composite pass.
                ZalvarenSubDeviceId sdId = new ZalvarenSubDeviceId(sDevId);
                if (sdId.IsHartDevice())
                    return 70001; //HART-FLEX Dot Version 7.0.1
                else
                    return 0; //FF/PA FLEX Dot

            }
            // alle anderen abweisen
            return 9999999;
        }


        /// <summary>
        /// Liefert die Version, ab der der Parametrierungsänderungsspeicher für das Bediengerät verfügbar ist
        /// </summary>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("")]
        [UsedFunctions("IsPuls,IsFlex")]
        static int VersionParameterChangeEventsSupported(string subDeviceId)
        {
            // Same pattern as the echo curve threshold but with no bus distinction: IsPuls gives
            // 4009902, IsFlex gives 0, and any other id gives 9999999.
            // CheckParameterChangeEventsSupported calls it only in its IsPuls branch, so there the
            // result is always 4009902.
            if (IsPuls(subDeviceId))
                return 4009902;
            else if (IsFlex(subDeviceId))
                return 0;
            // alle anderen abweisen
            return 9999999;
        }



        /// <summary>
        /// Prüft ob die Firmware des angebundenen PULS/FLEX-Gerätes die Parametrierungsänderungsspeicherung unterstützt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Prüft ob Parameteränderungsspeicher verfügbar ist")]
        [UsedFunctions("IsPuls,VersionParameterChangeEventsSupported,IsFlex")]
        [UsedVariables("FirmwareVersion")]
        public override bool CheckParameterChangeEventsSupported(DtmMethodArgument arg)
        {
            // Only IsPuls devices are decided by firmware. IsFlex devices answer true without
            // reading FirmwareVersion, and every other device type answers false.
            if (IsPuls(arg.Context.DeviceTypeId))
            {
                // The firmware is read here as ValueInt, as in the echo curve checks.
                // Both feed DeviceVersionInfo with the same flag, and the result is
                // compared on Composite.
                ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DeviceVersionInfo ver = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);
                // Example: a Composite of 4009902 or higher passes and anything lower fails,
                // because that is the threshold returned for an IsPuls id.
                return (ver.Composite >= VersionParameterChangeEventsSupported(arg.Context.DeviceTypeId));
            }
            else if (IsFlex(arg.Context.DeviceTypeId))
            {
                // No firmware comparison happens for IsFlex devices, so a change to the IsFlex
                // threshold in VersionParameterChangeEventsSupported does not affect this answer.
                return true;
            }
            else
                return false;
        }




        /// <summary>
        /// Prüft ob die Firmware des angebundenen P3-Gerätes die Echokurvenspeicherung unterstützt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("FirmwareVersion")]
        [DtmFunction("Prüft ob Echokurvenspeicher verfügbar ist")]
        [UsedFunctions("EchoCurveAvailable,IsFlex,VersionEchoCurveStorageSupported")]
        public override bool EchoCurveStorageAvailable(DtmMethodArgument arg)
        {
            // There are three outcomes in order: no echo curve gives false, IsFlex gives true
            // without reading firmware, and the remaining devices compare firmware with
            // VersionEchoCurveStorageSupported. Because EchoCurveAvailable is tested first,
            // FirmwareVersion is never read for devices without echo curves.
            if (!EchoCurveAvailable(arg.Context.DeviceTypeId))
                return false;
            else if (IsFlex(arg.Context.DeviceTypeId))
                return true;
            // man vergleicht immer die richtige Firmware-selektion (z.B. 4009902 =>um 400.9.2 => 409 => 409)
            else
            {
                // Reaching this line means IsFlex was false, so the threshold is 4009902 for
                // IsPuls ids and 9999999 for anything else. An unknown device type therefore fails
                // unless its Composite is at least 9999999.
                DeviceVersionInfo ver = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);
                return (ver.Composite >= VersionEchoCurveStorageSupported(arg.Context.DeviceTypeId));
            }
        }

        /// <summary>
        /// Prüft ob die Firmware des angebundenen P3-Gerätes die Störechokurvenspeicherung unterstützt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("FirmwareVersion")]
        [DtmFunction("Prüft ob Störechokurvenspeicher verfügbar ist")]
        [UsedFunctions("EchoCurveAvailable,IsFlex,IsSIL")]
        public override bool FalseEchoCurveStorageAvailable(DtmMethodArgument arg)
        {
            // Mirrors EchoCurveStorageAvailable except in the IsFlex branch, where IsSIL(arg)
            // turns the answer to false.
            if (!EchoCurveAvailable(arg.Context.DeviceTypeId))
                return false;
            else if (IsFlex(arg.Context.DeviceTypeId))
            {
                if (IsSIL(arg))
                    return false;
                else
                    return true;
            }
            else
            // man vergleicht immer die richtige Firmware-selektion (z.B. 4009902 =>um 400.9.2 => 409 => 409)
            {
                // This uses the echo curve storage threshold rather than a separate one, so for
                // devices that are not IsFlex, false echo curve storage and echo curve storage
                // become available at the same firmware.
                DeviceVersionInfo ver = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);
                return (ver.Composite >= VersionEchoCurveStorageSupported(arg.Context.DeviceTypeId));
            }
        }

        /// <summary>
        /// Prüft ob der Elektroniktausch GBT verfügbar ist.
        /// SIL2-FLEX bietet zwar die Möglichkeit, darf diese aber nicht nutzen!
        /// </summary>
        [DtmFunction("Prüft ob der Elektroniktausch für SIL-Geräte verfügbar ist")]
        [UsedVariables("")]
        [UsedFunctions("IsFlex,IsSIL")]
        public override bool HwExchangeSILAvailable(DtmMethodArgument arg)
        {
            // Returns false for every device. arg is not read, so no variable or device type can
            // change this answer.
            return false;
        }



        /// <summary>
        /// Funktionserweiterung für Flex
        /// </summary>
        /// <returns></returns>
        [DtmFunction("Funktionserweiterung für FLEX implementiert")]
        [UsedVariables("FirmwareVersion")]
        [UsedFunctions("IsFlex")]
        public bool IsFlexRevision2(DtmMethodArgument arg)
        {
            // Default limit, which stays in force for IsFlex ids that match none of the cases
            // below.
            int FirmwareLimit = 1020000;

            // Any device for which IsFlex is false returns true at once, before FirmwareVersion is
            // read.
            if (IsFlex(arg.Context.DeviceTypeId))
            {
                // The switch compares the raw id string, so any IsFlex id not spelled exactly as
                // one of these four keeps the default limit.
                switch (arg.Context.DeviceTypeId)
                {
                    // The four listed ids set either 1020000 or 1010000. This case sets the same
                    // value as the default.
                    case "31180":  // FLEX PA/FF
                        FirmwareLimit = 1020000;
                        break;
                    case "31181":   // FLEX SIL2 PA/FF
                        FirmwareLimit = 1010000; //zur Sicherheit auf 1.0.1 setzen
                        break;
                    case "32180":   // FLEX HART
                        FirmwareLimit = 1010000;
                        break;
                    case "34180":  // FLEX SIL2 HART
                        FirmwareLimit = 1020000;
                        break;
                }
            }
            else //Puls
            {
                return true;
            }

            // Example: a composite of 1015000 passes for 31181 and 32180 (limit 1010000) but fails
            // for 31180, 34180 and unlisted ids (limit 1020000).
            DeviceVersionInfo ver = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);
            return (ver.Composite >= FirmwareLimit);
        }



        /// <summary>
        /// Setzt die Defaultwerte die besonder spezialisiert sind und somit im Profil nicht
        /// dargestellt werden können
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("DeviceTypeId")]
        [UsedFunctions("")]
        [DtmFunction("Defaultwerte setzten die durch Spezialisierungen nicht möglich sind")]
        public override void SetSpecialDefaultValues(DtmMethodArgument arg,
                                                  ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoDeviceTypeInfo thisDeviceInfo)
        {
            // The variable is looked up by name and may be absent. In that case nothing is written
            // and the method returns without error.
            Variables.InstanceVariable var = arg.Variables.GetVariable("DeviceTypeId");
            // When the variable is present, its string value is overwritten with the DeviceTypeId
            // of the passed device type info, whatever it held before. The context's own device
            // type id is not used here.
            if (var != null)
            {
                // Im Flexdevice schreiben wir alle HART-DeviceTypeIDs
                var.ValueStr = thisDeviceInfo.DeviceTypeId;
            }
        }



        /// <summary>
        /// Prüft, ob die gegebene Funktion auf diesem Gerät verfügbar ist.
        /// QuickFixed für Puls 53 PA (RM-637)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Elektroniktausch existiert für diesen Device-Type")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override bool HardwareExchangeSupported(DtmContext context)
        {
            // A fixed list of device type ids is refused outright. Every other id defers to the
            // vendor's HardwareExchangeFunction setting, so that setting cannot enable hardware
            // exchange for the listed ids.
            switch (context.DeviceTypeId)
            {
                case "11171": //Puls 53 PA || 2L - PA/FF
                case "12171": //Puls DOT 53 PA || 2L <Dot> - PA/FF
                case "14171": //Puls DOT 53 PA || 4L <Rod> - PA/FF
                case "31181": //FLEX SIL2 PA/FF
                    return false;
                default:
                    return context.DtmVendor.HardwareExchangeFunction;
            }
        }



        /// <summary>
        /// Prüft, ob es sich um einen 68GHz-SR-Sensor handelt.
        /// </summary>
        [DtmFunction("Gerätetyp Short Range Radar")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public bool IsSR68(string subDevTypeId)
        {
            // Exact string match on three ids. Any other value, including null, falls to default
            // and returns false.
            switch (subDevTypeId)
            {
                case "11172": // Puls 42 HART
                case "12172": // Puls Dot 42 HART
                case "14172": // Puls Dot Rod 42 HART
                    return true;
                default:
                    return false;
            }
        }



        #region READ_ONLY WINDOW


        /// <summary>
        /// Prüft ob die Puls/Flexanwendung eine Trennschichtmessung ist oder nicht
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Anwendung Trennschichtmessung")]
        [UsedVariables("MediumType,ApplicationTypeLiquids")]
        [UsedFunctions("IsFlex")]
        public override bool IsInterfaceApp(DtmMethodArgument arg)
        {
            // MediumType is optional, and a missing variable gives false. The nested ifs require,
            // in order, a present MediumType, an IsFlex device, a MediumType value of 0 and an
            // ApplicationTypeLiquids value of 2 or 3. Failing any of them falls through to false,
            // so devices for which IsFlex is false are never interface applications.
            Variables.InstanceVariable mediumType = arg.Variables.GetVariable("MediumType");
            if (mediumType != null)
                if (IsFlex(arg.Context.DeviceTypeId))
                    if (mediumType.ValueInt == 0)
                    {
                        // ApplicationTypeLiquids is looked up only after the other three
                        // conditions hold, so it is never read for other device types or medium
                        // values.
                        int appl = arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt;
                        if ((appl == 2) || (appl == 3))
                            return true;
                    }
            return false;
        }



        /// <summary>
        /// Prüft ob die Puls/Flexanwendung eine Trennschichtmessung ist oder nicht
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsInterfaceApp")]
        [UsedVariables("")]
        [DtmFunction("Anwendung nicht Trennschichtmessung")]
        public override bool IsNotInterfaceApp(DtmMethodArgument arg)
        {
            // Plain negation, so this is true whenever IsInterfaceApp fails for any reason,
            // including a missing MediumType variable or a device that is not IsFlex.
            return !IsInterfaceApp(arg);
        }



        /// <summary>
        /// Prüft ob die Puls/Flexanwendung eine Trennschichtmessung ist oder nicht
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Anwendung Trennschichtmessung & HART")]
        [UsedFunctions("IsInterfaceApp,IsHart")]
        public bool IsHartInterfaceApp(DtmMethodArgument arg)
        {
            // Both conditions must hold. IsHart is evaluated only after IsInterfaceApp has
            // returned true.
            if (IsInterfaceApp(arg))
                if (IsHart(arg))
                    return true;
            return false;
        }



        /// <summary>
        /// Prüft ob die Puls/Flexanwendung eine Trennschichtmessung ist oder nicht
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Anwendung Trennschichtmessung & ZalvarenService")]
        [UsedVariables("")]
        [UsedFunctions("IsInterfaceApp,IsZalvarenService")]
        public bool IsZalvarenServiceInterfaceApp(DtmMethodArgument arg)
        {
            // IsZalvarenService is only evaluated when the interface check has passed.
            if (IsInterfaceApp(arg))
                if (IsZalvarenService(arg))
                    return true;
            // Any failed condition ends here with false.
            return false;
        }



        /// <summary>
        /// Prüft ob ein zweiter Stromausgang angezeigt werden soll.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("DeviceConfig_AdditionalElectronicsType")]
        [UsedFunctions("IsFlex,IsHart")]
        [DtmFunction("Prüft ob ein zweiter Stromausgang möglich ist")]
        public override bool ShowConfigurationOutput2(DtmMethodArgument arg)
        {
            // Starts false and becomes true only when the device is IsFlex, IsHart holds and
            // DeviceConfig_AdditionalElectronicsType carries any non-null string value. The
            // content of that string is not examined.
            bool show = false;
            if (IsFlex(arg.Context.DeviceTypeId))
            {
                if (IsHart(arg))
                {
                    Variables.InstanceVariable addElType = arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType");
                    if (addElType.ValueStr != null)
                        show = true;
                }
            }
            return show;
        }



        /// <summary>
        /// Liefert die Liste der Messwerte die im Messwertfenster des Puls/FLex-DevicePages angezeigt werden sollen
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [UsedFunctions("IsInterfaceApp,IsHart,CurrentOutput2Visible,ERLevelValueVisible")]
        [DtmFunction("Messwerte die im DTM-Messwertfenster angezeigt werden")]
        public override MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
        {
            // Both decisions below come from parsing the context's device type id. MeasType picks
            // the device family branch, and BusType picks the HART, pb or ff item sets inside it.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busType = subDevId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measType = subDevId.MeasType;

            //Einstiegspunkt für Messwertfenster
            MvItemInfoList topMvIl = new MvItemInfoList();
            // Blocks is created before the switch, so the returned collection exists even when it
            // stays empty. Nothing is added for barAbs, barDif, barRel or any measuring type
            // without a case.
            topMvIl.Blocks = new MvItemInfoListCollection();

            switch (measType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    //Block für Trennschicht
                    MvItemInfoList itfMvIl = new MvItemInfoList();
                    // Each block below follows the same steps: create the list, set Name, Label
                    // and ContentType "Mw", append it to topMvIl.Blocks, then add items one by
                    // one. Items added after the append still land in that appended block object.
                    MvItemInfo it = new MvItemInfo();
                    // The interface block is built only when IsInterfaceApp holds. Because it is
                    // appended first, it is placed ahead of the level values in the window.
                    if (IsInterfaceApp(arg)) // Ist DIP eine Trennschichtmessung?
                    {
                        itfMvIl = new MvItemInfoList();
                        itfMvIl.Name = "InterfaceMeasValues";
                        // Labels are fetched from arg.Dictionary by key. The displayed text
                        // depends entirely on what the dictionary returns for each key.
                        itfMvIl.Label = arg.Dictionary.Text("3517");  //RM-92171 //RM-67323 //RM-66555
                        itfMvIl.ContentType = "Mw";
                        topMvIl.Blocks.Add(itfMvIl);

                        it = new MvItemInfo("Interface_ProportionalValueAndLinValues_Value1", arg.Dictionary.Text("author1_sId_120312_175433")); //RM-91926
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                        it = new MvItemInfo("Interface_ProportionalValueAndLinValues_Value2", arg.Dictionary.Text("author1_sId_120312_175718")); //RM-92143
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                        it = new MvItemInfo("Interface_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("author1_sId_120312_175627")); //RM-PED-4117
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                        it = new MvItemInfo("Interface_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("author1_sId_120104_163446"));
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                        // The scaled interface value is the only item in this block that depends
                        // on the bus. It sits between the distance/height values and the
                        // reliability value, so the item order differs between HART and other
                        // buses.
                        if (IsHart(arg)) //RM-66536
                        {
                            it = new MvItemInfo("Interface_ScaledValue_Value", arg.Dictionary.Text("author1_sId_120312_173130"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                        }
                        it = new MvItemInfo("Interface_ReliabilityValue_Value", arg.Dictionary.Text("author1_sId_120312_175828")); //RM-92153
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                        it = new MvItemInfo("LayerThicknessValue_Value", arg.Dictionary.Text("author1_sId_120312_175900")); //RM-91933
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                    }
                    // The level and output blocks depend on the bus. A bus type matching none of
                    // the cases adds neither block, leaving only the interface block (if built)
                    // and the additional values.
                    switch (busType)
                    {
                        //Block für Messwerte
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            // itfMvIl is reused for each new block. Reassigning it starts a fresh
                            // list and leaves the block already appended to Blocks intact.
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "MeasValues";
                            itfMvIl.Label = arg.Dictionary.Text("4331");  //RM-92178
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);

                            it = new MvItemInfo("Level_ProportionalValueAndLinValues_Value1", arg.Dictionary.Text("author1_sId_120313_080055")); //RM-92167
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_ProportionalValueAndLinValues_Value2", arg.Dictionary.Text("author1_sId_120313_080132")); //RM-92143
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("author1_sId_120313_080236")); //RM-PED-4114
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("author1_sId_120105_151012"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_ScaledValue_Value", arg.Dictionary.Text("author1_sId_120313_080202"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("author1_sId_120312_175803")); //RM-92145
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);

                            //Block für Ausgänge
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "OutputValues";
                            itfMvIl.Label = arg.Dictionary.Text("4345");  //RM-92172 //RM-66193
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);

                            it = new MvItemInfo("MainCurrentValue_Value", arg.Dictionary.Text("3502"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            // The second current value is added only when CurrentOutput2Visible
                            // agrees. It then sits between the main current and the four HART
                            // dynamic variables.
                            if (CurrentOutput2Visible(arg))
                            {
                                it = new MvItemInfo("SecondCurrent_Value_Value", arg.Dictionary.Text("author1_sId_111021_162327"));
                                it.ContentType = "Mw";
                                itfMvIl.Items.Add(it);
                            }
                            it = new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_PV_Variable", arg.Dictionary.Text("author1_sId_120116_162819")); //RM-99244
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_SV_Variable", arg.Dictionary.Text("author1_sId_120116_162908")); //RM-99244
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_TV_Variable", arg.Dictionary.Text("author1_sId_120116_162943")); //RM-99244
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_QV_Variable", arg.Dictionary.Text("author1_sId_120116_163009")); //RM-99244
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            break;

                        // The pb and ff branches list the same items in the same order with the
                        // same label keys, and differ only in the PA_ and FF_ prefixes of the
                        // variable names. Edits to one usually belong in the other as well.
                        case ZalvarenSubDeviceId.BusTypes.pb:
                            //Block für Messwerte
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "MeasValues";
                            itfMvIl.Label = arg.Dictionary.Text("4331");  //RM-92178
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);

                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("author1_sId_120105_151012"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("PA_TB1_SecondaryValue2_Value", arg.Dictionary.Text("author1_sId_130121_144033"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg.Dictionary.Text("author1_sId_130121_144114"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("PA_TB1_PrimaryValue_Value", arg.Dictionary.Text("author1_sId_130121_144216"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("author1_sId_120313_080236")); //RM-PED-4122
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("author1_sId_120312_175803"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);

                            //Block für Funktionsbausteine AI, DI, DO
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "OutputValues";
                            itfMvIl.Label = arg.Dictionary.Text("4345");  //RM-96032
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);
                            // These three output items share their label keys with the matching
                            // items in the ff branch and in the other device family branch.
                            it = new MvItemInfo("PA_FB1_Out_Value", arg.Dictionary.Text("author1_sId_429"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("PA_FB2_Out_Value", arg.Dictionary.Text("author1_sId_430"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("PA_FB3_Out_Value", arg.Dictionary.Text("author1_sId_431"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);

                            break;

                        case ZalvarenSubDeviceId.BusTypes.ff:
                            //Block für Messwerte
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "MeasValues";
                            itfMvIl.Label = arg.Dictionary.Text("4331");  //RM-92178
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);

                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1", arg.Dictionary.Text("author1_sId_120105_151012"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("FF_TB1_SecondaryValue2_Value", arg.Dictionary.Text("author1_sId_130121_144033"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg.Dictionary.Text("author1_sId_130121_144114"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("FF_TB1_PrimaryValue_Value", arg.Dictionary.Text("author1_sId_130121_144216"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2", arg.Dictionary.Text("author1_sId_120313_080236")); //RM-PED-4122
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("Level_ReliabilityValue_Value", arg.Dictionary.Text("author1_sId_120312_175803"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);

                            //Block für Funktionsbausteine AI, DI, DO
                            itfMvIl = new MvItemInfoList();
                            itfMvIl.Name = "OutputValues";
                            itfMvIl.Label = arg.Dictionary.Text("4345");  //RM-96032
                            itfMvIl.ContentType = "Mw";
                            topMvIl.Blocks.Add(itfMvIl);
                            it = new MvItemInfo("FF_FB1_Out_Value", arg.Dictionary.Text("author1_sId_429"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("FF_FB2_Out_Value", arg.Dictionary.Text("author1_sId_430"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);
                            it = new MvItemInfo("FF_FB3_Out_Value", arg.Dictionary.Text("author1_sId_431"));
                            it.ContentType = "Mw";
                            itfMvIl.Items.Add(it);

                            break;
                    }

                    // Zusätzliche Messwerte
                    itfMvIl = new MvItemInfoList();
                    // The additional values block is appended whatever the bus type, after the
                    // bus-dependent blocks, so it is always the last block for this measuring
                    // type.
                    itfMvIl.Name = "AdditionalValues";
                    itfMvIl.Label = arg.Dictionary.Text("author1_sId_120315_161020");  //RM-98679
                    itfMvIl.ContentType = "Mw";
                    topMvIl.Blocks.Add(itfMvIl);

                    it = new MvItemInfo("ElectronicTemperatureValue_Value", arg.Dictionary.Text("author2_sId_205")); //RM-98223 
                    it.ContentType = "Mw";
                    itfMvIl.Items.Add(it);

                    // The dielectricity item depends only on ERLevelValueVisible. The electronic
                    // temperature item is always present.
                    if (ERLevelValueVisible(arg))
                    {
                        it = new MvItemInfo("DielectricityValue_Value", arg.Dictionary.Text("author1_sId_120105_160052")); //RM-98680 
                        it.ContentType = "Mw";
                        itfMvIl.Items.Add(it);
                    }

                    break;


                // This second family branch uses the same block names and label keys, but builds
                // items with the two-argument constructor and sets no ContentType on them, unlike
                // the branch above.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                    //Messwerte
                    MvItemInfoList mvil_mw = new MvItemInfoList();
                    mvil_mw.Name = "MeasValues";
                    mvil_mw.Label = arg.Dictionary.Text("4331");  //RM-92179
                    mvil_mw.ContentType = "Mw";
                    // Unlike the other family branch, MeasValues is appended before the bus
                    // switch. A bus type matching no case therefore still leaves empty MeasValues
                    // and OutputValues blocks.
                    topMvIl.Blocks.Add(mvil_mw);

                    switch (busType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            // HART lists Level, Distance, Percent, LinPercent and Scaled. pb and
                            // ff list Distance followed by three TB1 values with their bus prefix.
                            mvil_mw.Items.Add(new MvItemInfo("Level", arg.Dictionary.Text("2003"))); //RM-91912
                            mvil_mw.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8"))); //RM-66536 //RM92137
                            mvil_mw.Items.Add(new MvItemInfo("Percent", arg.Dictionary.Text("9")));
                            mvil_mw.Items.Add(new MvItemInfo("LinPercent", arg.Dictionary.Text("11"))); //RM-66536
                            mvil_mw.Items.Add(new MvItemInfo("Scaled", arg.Dictionary.Text("10"))); //RM-66536 //RM92170
                            break;
                        case ZalvarenSubDeviceId.BusTypes.pb:
                            mvil_mw.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8"))); //RM-90674 //RM92137
                            mvil_mw.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Value", arg.Dictionary.Text("46"))); //RM92138
                            mvil_mw.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg.Dictionary.Text("47"))); //RM92139
                            mvil_mw.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value", arg.Dictionary.Text("48"))); //RM92140
                            break;
                        case ZalvarenSubDeviceId.BusTypes.ff:
                            mvil_mw.Items.Add(new MvItemInfo("Distance", arg.Dictionary.Text("8"))); //RM-90674 //RM92137
                            mvil_mw.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Value", arg.Dictionary.Text("46"))); //RM92143
                            mvil_mw.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg.Dictionary.Text("47"))); //RM92143
                            mvil_mw.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value", arg.Dictionary.Text("48"))); //RM92143
                            break;
                    }

                    //Ausgänge
                    mvil_mw = new MvItemInfoList();
                    mvil_mw.Name = "OutputValues";
                    mvil_mw.Label = arg.Dictionary.Text("4345");  //RM-66239
                    mvil_mw.ContentType = "Mw";
                    topMvIl.Blocks.Add(mvil_mw);

                    // The output items follow the same bus split: one Current item for HART, and
                    // three FB outputs for pb or ff.
                    switch (busType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            mvil_mw.Items.Add(new MvItemInfo("Current", arg.Dictionary.Text("18"))); //RM-66555
                            break;
                        case ZalvarenSubDeviceId.BusTypes.pb:
                            mvil_mw.Items.Add(new MvItemInfo("PA_FB1_Out_Value", arg.Dictionary.Text("author1_sId_429"))); //RM92175
                            mvil_mw.Items.Add(new MvItemInfo("PA_FB2_Out_Value", arg.Dictionary.Text("author1_sId_430"))); //RM92176
                            mvil_mw.Items.Add(new MvItemInfo("PA_FB3_Out_Value", arg.Dictionary.Text("author1_sId_431"))); //RM92177
                            break;
                        case ZalvarenSubDeviceId.BusTypes.ff:
                            mvil_mw.Items.Add(new MvItemInfo("FF_FB1_Out_Value", arg.Dictionary.Text("author1_sId_429"))); //RM92175
                            mvil_mw.Items.Add(new MvItemInfo("FF_FB2_Out_Value", arg.Dictionary.Text("author1_sId_430"))); //RM92176
                            mvil_mw.Items.Add(new MvItemInfo("FF_FB3_Out_Value", arg.Dictionary.Text("author1_sId_431"))); //RM92177
                            break;
                    }

                    // Zusätzliche Messwerte
                    mvil_mw = new MvItemInfoList();
                    mvil_mw.Name = "AdditionalValues";
                    mvil_mw.Label = arg.Dictionary.Text("author1_sId_120315_161020");  //RM-98681
                    mvil_mw.ContentType = "Mw";
                    topMvIl.Blocks.Add(mvil_mw);

                    // The variable name here is ElectronicTemperature_Value, while the other
                    // family branch uses ElectronicTemperatureValue_Value. Both use the same label
                    // key.
                    mvil_mw.Items.Add(new MvItemInfo("ElectronicTemperature_Value", arg.Dictionary.Text("author2_sId_205"))); //RM-98223 
                    break;

            }

            // Blocks appear in the order they were appended above, which is the order the caller
            // receives them in.
            return topMvIl;
        }

        #endregion READ_ONLY WINDOW

    }
}
