/*
 * Supplies the puls- and flex-specific answers of P3PulsFlexFunctions for fieldbus simulation
 * status, simulation ranges, channel units and channel values, header texts, number formatting,
 * and page or parameter visibility. Several methods build a sub-device id from
 * arg.Context.DeviceTypeId and branch on its measuring type (puls or flex) or its bus type. Others
 * read instance variables through arg.Variables or look up DynVal elements by name in a DynValues
 * XML document. The simulation, range and channel methods share one pattern: a function-block name
 * or index becomes a variable name such as PA_FB2_Channel_Data, and the code stored there picks
 * the flag, limit structure, unit variable or dynamic value to use. The visibility predicates keep
 * no state, and some call one another: ScalingVisible calls AdjustmentVisible, and
 * IsZalvarenServiceERLevelValueVisible calls ERLevelValueVisible.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{


//started  P3PulsFlexFunctions *******************************************


    public partial class P3PulsFlexFunctions : P3Functions
    {

        //	************************************************************
        //	PA-Diagnose Status das Bit für Simulation abfragen
        //	************************************************************
        [DtmFunction("PA-Diagnose Status das Bit für Simulation abfragen")]
        [UsedFunctions("PaOutStatusToVvoStatus")]
        [UsedVariables("")]
        public override String PaOutSimulationToVvoStatus(DtmMethodArgument arg, XmlDocument dynVarList, String AIFBName, String statStr)
        {
            // Builds the sub-device id from the device type id so that the mapping from block name
            // to simulation flag below can differ between puls and flex devices.
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            String SimuName = "";
            // "0" is also the result when a flag name is chosen but its DynVal is missing or not
            // set to "1"; statStr is not consulted on that path.
            String ValueStr = "0";

            switch (zalvarenSubDeviceId.MeasType)
            {

                // Puls devices have no flag for PA_TB1_PrimaryValue_Value, so that name falls to
                // the default case and the result is derived from statStr.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    switch (AIFBName)
                    {
                        case "PA_FB1_Out_Value":
                            SimuName = "PA_FB1_Simulate_Enabled";
                            break;
                        case "PA_FB2_Out_Value":
                            SimuName = "PA_FB2_Simulate_Enabled";
                            break;
                        case "PA_FB3_Out_Value":
                            SimuName = "PA_FB3_Simulate_Enabled";
                            break;
                        // On puls the transducer secondary value maps to SimulationPercent_Enable,
                        // without the Level_ prefix that the flex branch uses for the same name.
                        case "PA_TB1_SecondaryValue1_Value":
                            SimuName = "SimulationPercent_Enable";
                            break;
                        default:
                            SimuName = "";
                            break;
                    }
                    break;
                
                // Flex maps five names. For example, AIFBName "PA_TB1_PrimaryValue_Value" selects
                // Level_SimulationLinPercent_Enable here, whereas on puls the same name yields an
                // empty SimuName.
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    switch (AIFBName)
                    {
                        case "PA_FB1_Out_Value":
                            SimuName = "PA_FB1_Simulate_Enabled";
                            break;
                        case "PA_FB2_Out_Value":
                            SimuName = "PA_FB2_Simulate_Enabled";
                            break;
                        case "PA_FB3_Out_Value":
                            SimuName = "PA_FB3_Simulate_Enabled";
                            break;
                        case "PA_TB1_SecondaryValue1_Value":
                            SimuName = "Level_SimulationPercent_Enable";
                            break;
                        case "PA_TB1_PrimaryValue_Value":
                            SimuName = "Level_SimulationLinPercent_Enable";
                            break;
                        default:
                            SimuName = "";
                            break;
                    }
                    break;
            }
            // An unknown block name, or a measuring type other than puls or flex, leaves SimuName
            // empty; the result then comes from PaOutStatusToVvoStatus(statStr) rather than from
            // any simulation flag.
            if (SimuName != "")
            {
                // The XPath selects the first DynValues/DynVal element whose name attribute equals
                // SimuName. SelectSingleNode returns null when dynVarList has no such element.
                XmlElement dynInfoDyn = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + SimuName + "\"]");
                // Only an exact valueStr of "1" turns the result into "8". Any other text,
                // including a missing attribute, which GetAttribute reports as empty, keeps "0".
                if (dynInfoDyn != null)
                    if (dynInfoDyn.GetAttribute("valueStr") == "1")
                        ValueStr = "8";
            }
            else
                ValueStr = PaOutStatusToVvoStatus(statStr);

            // The result is one of three strings: "8", "0", or whatever PaOutStatusToVvoStatus
            // returned.
            return ValueStr;
        }

        //	************************************************************
        //	FF-Diagnose Status das Bit für Simulation abfragen
        //	************************************************************
        [DtmFunction("FF-Diagnose Status das Bit für Simulation abfragen")]
        [UsedFunctions("PaOutStatusToVvoStatus")]
        [UsedVariables("")]
        public override String FfOutSimulationToVvoStatus(DtmMethodArgument arg, XmlDocument dynVarList, String AIFBName, String statStr)
        {
            // Follows the same flow as the PA variant, but for FF block names, whose
            // function-block flags are the _Simulate_EnableDisable variables.
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            String SimuName = "";
            String ValueStr = "0";

            switch (zalvarenSubDeviceId.MeasType)
            {

                // Unlike the PA variant, the puls branch here also maps FF_TB1_PrimaryValue_Value,
                // to SimulationLinPercent_Enable.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    switch (AIFBName)
                    {
                        case "FF_FB1_Out_Value":
                            SimuName = "FF_FB1_Simulate_EnableDisable";
                            break;
                        case "FF_FB2_Out_Value":
                            SimuName = "FF_FB2_Simulate_EnableDisable";
                            break;
                        case "FF_FB3_Out_Value":
                            SimuName = "FF_FB3_Simulate_EnableDisable";
                            break;
                        case "FF_TB1_SecondaryValue1_Value":
                            SimuName = "SimulationPercent_Enable";
                            break;
                        case "FF_TB1_PrimaryValue_Value":
                            SimuName = "SimulationLinPercent_Enable";
                            break;
                        default:
                            SimuName = "";
                            break;
                    }
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    switch (AIFBName)
                    {
                        case "FF_FB1_Out_Value":
                            SimuName = "FF_FB1_Simulate_EnableDisable";
                            break;
                        case "FF_FB2_Out_Value":
                            SimuName = "FF_FB2_Simulate_EnableDisable";
                            break;
                        case "FF_FB3_Out_Value":
                            SimuName = "FF_FB3_Simulate_EnableDisable";
                            break;
                        case "FF_TB1_SecondaryValue1_Value":
                            SimuName = "Level_SimulationPercent_Enable";
                            break;
                        case "FF_TB1_PrimaryValue_Value":
                            SimuName = "Level_SimulationLinPercent_Enable";
                            break;
                        default:
                            SimuName = "";
                            break;
                    }
                    break;
            }
            // An empty SimuName means an unmapped name or a measuring type other than puls or
            // flex. In that case statStr goes through the PA conversion PaOutStatusToVvoStatus,
            // just as in the PA method.
            if (SimuName != "")
            {
                XmlElement dynInfoDyn = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + SimuName + "\"]");
                // What counts as enabled depends on the block kind. The two transducer values
                // count as simulating when valueStr is "1", the three function-block flags only
                // when it is "2". For example, FF_FB2_Out_Value with valueStr "1" stays "0".
                if (dynInfoDyn != null)
                    if (AIFBName == "FF_TB1_SecondaryValue1_Value"
                        || AIFBName == "FF_TB1_PrimaryValue_Value")
                    {
                        if (dynInfoDyn.GetAttribute("valueStr") == "1")
                            ValueStr = "8";
                    }
                    else
                    {
                        if (dynInfoDyn.GetAttribute("valueStr") == "2")
                            ValueStr = "8";
                    }
            }
            else
                ValueStr = PaOutStatusToVvoStatus(statStr);

            return ValueStr;
        }

        //	************************************************************
        //	Simulation-Range Parameter Pa-Out Werte ermitteln
        //	************************************************************
        [DtmFunction("Simulation-Range Parameter Pa-Out Werte ermitteln")]
        [UsedFunctions("")]
        [UsedVariables("PA_FB1_Channel_Data,PA_FB2_Channel_Data,PA_FB3_Channel_Data")]
        public int GetPaFbOutSimulationRange(DtmMethodArgument arg, int PaSimuIndex)
        {
            // Starts from the percent-limits index. Every branch of the switch below, including
            // default, reassigns it, so the channel code alone decides the result.
            int vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);

            // PaSimuIndex is spliced into the variable name, so 2 reads PA_FB2_Channel_Data. The
            // channel code is then compared as text, not as a number.
            String channelData = arg.Variables.GetVariable("PA_FB" + PaSimuIndex + "_Channel_Data").ValueStr;

            // Codes are grouped by the limit structure they use. The pairs 264/520, 270/526 and
            // 314/570 each share one structure.
            switch (channelData)
            {
                case "264":
                case "520":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits, arg.Context.DeviceTypeId);
                    break;

                case "270":
                case "526":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);
                    break;

                case "272":
                case "318":
                case "574":
                case "528":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;

                case "314":
                case "570":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits, arg.Context.DeviceTypeId);
                    break;

                case "316":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits, arg.Context.DeviceTypeId);
                    break;

                case "312":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationDielectricityLimits, arg.Context.DeviceTypeId);
                    break;

                case "566":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationLayerThicknessLimits, arg.Context.DeviceTypeId);
                    break;


                // Any code not listed, including an empty string, uses the physical limits, the
                // same as 272, 318, 528 and 574.
                default:
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;
            }

            // Returns the Vvo3 index resolved for this device type id, not the channel code
            // itself.
            return vvoIndex;
        }

        //	************************************************************
        //	Simulation-Range Parameter Ff-Out Werte ermitteln
        //	************************************************************
        [DtmFunction("Simulation-Range Parameter Ff-Out Werte ermitteln")]
        [UsedFunctions("")]
        [UsedVariables("FF_FB1_Channel_Data,FF_FB2_Channel_Data,FF_FB3_Channel_Data")]
        public int GetFfFbOutSimulationRange(DtmMethodArgument arg, int FfSimuIndex)
        {

            // Unlike the PA variant, the switch below has no default, so a code outside "1" to "4"
            // keeps this percent-limits index.
            int vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);

            // The index is spliced into the name, so FfSimuIndex 3 reads FF_FB3_Channel_Data. Note
            // that FF uses small codes "1" to "4" where PA uses three-digit codes.
            String channelData = arg.Variables.GetVariable("FF_FB" + FfSimuIndex + "_Channel_Data").ValueStr;

            switch (channelData)
            {
                case "1":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits, arg.Context.DeviceTypeId);
                    break;

                case "2":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);
                    break;

                // Codes "3" and "4" both select the physical limits; "1" selects the linearised
                // percent limits.
                case "3":
                case "4":
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;
            }

            return vvoIndex;
        }

        //	************************************************************
        //	Channel-Einheit für PA_FB1_OUT - PA_FB3_OUT
        //	************************************************************
        [DtmFunction("Channel-Einheit für PA_FB1_OUT - PA_FB3_OUT")]
        [UsedFunctions("")]
        [UsedVariables("PA_FB1_Channel_Data,PA_FB2_Channel_Data,PA_FB3_Channel_Data,PA_TB1_PrimaryValueUnit_UnitCode,PA_TB1_SecondaryValue1Unit_UnitCode,PA_TB1_SecondaryValue2Unit_UnitCode,DeviceUnit")]
        public override String GetPaFbOutInputUnit(DtmMethodArgument arg, String OutName)
        {
            // An OutName that matches none of the three cases keeps block 1, so its unit is
            // resolved from PA_FB1_Channel_Data.
            int fbBlockNo = 1;
            switch (OutName)
            {
                case "PA_FB1_Out_Value":
                    fbBlockNo = 1;
                    break;
                case "PA_FB2_Out_Value":
                    fbBlockNo = 2;
                    break;
                case "PA_FB3_Out_Value":
                    fbBlockNo = 3;
                    break;
            }
            String channelName = "PA_FB" + fbBlockNo + "_Channel_Data";
            String channelUnitName = "";
            // The PB_FF unit table turns the numeric unit codes read below into unit text.
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);

            // The channel code is read as an integer here, whereas the range and channel-value
            // methods compare it as a string.
            switch (arg.Variables.GetVariable(channelName).ValueInt)
            {
                // Each known channel code names the variable that holds its unit code: 264 the
                // primary value unit, 272 the second secondary value unit, and 318 DeviceUnit.
                case 264:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("PA_TB1_PrimaryValueUnit_UnitCode").ValueInt);
                    break;
                case 270: // volume/time
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                    break;
                case 272:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("PA_TB1_SecondaryValue2Unit_UnitCode").ValueInt);
                    break;
                case 318:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    break;
                // This code and every unlisted one, for example 520, leave the unit name empty.
                case 271:   // nicht definiert
                    break;
            }
            return (channelUnitName);
        }

        //	************************************************************
        //	Channel-Messwert für PA_FB1_Channel_Data - PA_FB3_Channel_Data
        //	************************************************************
        [DtmFunction("Channel-Messwert für PA_FB1_Channel_Data - PA_FB3_Channel_Data")]
        [UsedFunctions("")]
        [UsedVariables("PA_FB1_Channel_Data,PA_FB2_Channel_Data,PA_FB3_Channel_Data")]
        public override XmlElement GetPaFbChannelValue(DtmMethodArgument arg, int simuNo, XmlDocument dynInfo)
        {
            // Defaults to block 1 when simuNo matches none of the three simulation indices.
            int blockNo = 1;
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // All three indices are taken from the flex table, whatever the device's measuring
            // type. simuNo is therefore expected to be one of those flex index values.
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb1, ZalvarenSubDeviceId.MeasuringTypes.flex))
            {
                blockNo = 1;
            }
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb2, ZalvarenSubDeviceId.MeasuringTypes.flex))
            {
                blockNo = 2;
            }
            // The checks are separate ifs, not else-ifs, so if two indices were equal the later
            // match would set blockNo.
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb3, ZalvarenSubDeviceId.MeasuringTypes.flex))
            {
                blockNo = 3;
            }
            String channelName = "PA_FB" + blockNo + "_Channel_Data";
            XmlElement dynInfoDyn = null;

            // The channel code selects which DynVal element of dynInfo is returned. The element
            // itself is the result, not its value text.
            String channelData = arg.Variables.GetVariable(channelName).ValueStr;

            switch (channelData)
            {
                // Codes 264 and 270 depend on measuring type: puls reads the PA_TB1 values, and
                // flex reads the Level_ProportionalValueAndLinValues entries. Any other measuring
                // type leaves dynInfoDyn null.
                case "264":
                    switch (zalvarenSubDeviceId.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"PA_TB1_PrimaryValue_Value\"]");
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                            dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_ProportionalValueAndLinValues_Value2\"]");
                            break;
                    }
                    break;


                // Codes 520, 526, 528, 570 and 574 select Interface_ entries, independent of the
                // measuring type.
                case "520":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Interface_ProportionalValueAndLinValues_Value2\"]");
                    break;

                case "270":
                    switch (zalvarenSubDeviceId.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"PA_TB1_SecondaryValue1_Value\"]");
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                            dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_ProportionalValueAndLinValues_Value1\"]");
                            break;
                    }
                    break;

                case "526":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Interface_ProportionalValueAndLinValues_Value1\"]");
                    break;


                case "272":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"PA_TB1_SecondaryValue2_Value\"]");
                    break;

                case "318":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value2\"]");
                    break;
                case "574":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Interface_PhysicalDistanceAndHeightValues_Value2\"]");
                    break;
                case "528":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Interface_PhysicalDistanceAndHeightValues_Value1\"]");
                    break;

                case "314":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_ReliabilityValue_Value\"]");
                    break;
                case "570":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Interface_ReliabilityValue_Value\"]");
                    break;

                // Codes 316, 312 and 566 select single named values that have neither a Level_ nor
                // an Interface_ prefix.
                case "316":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"ElectronicTemperatureValue_Value\"]");
                    break;
                case "312":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"DielectricityValue_Value\"]");
                    break;
                case "566":
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"LayerThicknessValue_Value\"]");
                    break;

                // Every unlisted code, including an empty string, falls back to
                // Level_PhysicalDistanceAndHeightValues_Value1.
                default:
                    dynInfoDyn = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");
                    break;
            }

            // May be null, either when the named element is absent from dynInfo or in the
            // measuring-type case noted above, so callers must check before use.
            return (dynInfoDyn);
        }

        //	************************************************************
        //	Texte für erste Spalte im DTM Infobereich
        //	************************************************************
        [DtmFunction("Texte für erste Spalte im DTM Infobereich")]
        [UsedFunctions("")]
        [UsedVariables("DeviceName,DeviceTag")]
        public override String SgHeaderTextCol1(int row, DtmMethodArgument arg)
        {
            // Rows other than 1, 2 and 3 return an empty string.
            String braceBuf = "";
            switch (row)
            {
                case 1:
                    braceBuf = arg.Variables.GetVariable("DeviceName").ValueStr;
                    break;
                case 2:
                    // Row 2 comes from the dictionary text for the device type description id, not
                    // from an instance variable.
                    braceBuf = arg.Dictionary.Text(arg.Context.DeviceTypeDescriptionTextId);
                    break;
                case 3:
                    ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                    // Row 3 shows the value of DeviceTag.
                    braceBuf = arg.Variables.GetVariable("DeviceTag").ValueStr;
                    break;
            }
            return (braceBuf);


        }

        //	************************************************************
        //	Formatierung für die angegebene Einheit
        //	************************************************************
        [DtmFunction("Formatierung für die angegebene Einheit")]
        [UsedFunctions("")]
        [UsedVariables("PA_FB1_OutScale_DecPoint,PA_FB2_OutScale_DecPoint,PA_FB3_OutScale_DecPoint,ScalingFormat")]
        public override int FormatInfoScaling(DtmMethodArgument arg, int dzpStandard)
        {
            // 4 is returned whenever no variable is read: on a pb bus with arg.BlockNo outside 1
            // to 3, or when any lookup throws, because the empty catch swallows the exception
            // before dzp is reassigned.
            int dzp = 4;
            try
            {
                // Only the pb bus reads a per-block decimal-point variable; every other bus type
                // uses the single ScalingFormat variable.
                ZalvarenSubDeviceId.BusTypes busType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId).BusType;
                if (busType == ZalvarenSubDeviceId.BusTypes.pb)
                {
                    // arg.BlockNo chooses the function block whose OutScale decimal point applies,
                    // so 2 reads PA_FB2_OutScale_DecPoint.
                    switch (arg.BlockNo)
                    {
                        case 1:
                            dzp = arg.Variables.GetVariable("PA_FB1_OutScale_DecPoint").ValueInt;
                            break;
                        case 2:
                            dzp = arg.Variables.GetVariable("PA_FB2_OutScale_DecPoint").ValueInt;
                            break;
                        case 3:
                            dzp = arg.Variables.GetVariable("PA_FB3_OutScale_DecPoint").ValueInt;
                            break;
                    }

                }
                else
                {
                    dzp = arg.Variables.GetVariable("ScalingFormat").ValueInt;
                }
            }
            catch
            {
            }
            return dzp;

        }

        //	************************************************************
        //	Formatierung für die eingestellte Geräteeinheit
        //	************************************************************
        [DtmFunction("Formatierung für die eingestellte Geräteeinheit")]
        [UsedFunctions("UnitList.GetHartUnit")]
        [UsedVariables("DeviceUnit")]
        public override int FormatInfoDeviceUnit(DtmMethodArgument arg)
        {
            // For bus types other than pb and ff, the raw DeviceUnit code is used as it is.
            int UnitCode = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            UnitList unitList;
            switch (new ZalvarenSubDeviceId(arg.Context.DeviceTypeId).BusType)
            {
                // For pb and ff the stored code belongs to the PB_FF table. It is converted with
                // GetHartUnit, so the switch below compares against the codes that call returns.
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff: 
                    unitList = new UnitList(UnitList.Table.PB_FF);
                    UnitCode = unitList.GetHartUnit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    break;
            }
            // The result is a count derived from maxStellen. For example, code 48 gives 3 - 2 = 1,
            // 47 gives 2, 49 gives 0, and 45, 44 and every other code give 3.
            int zerocount = 0;
            int maxStellen = 3;
            switch (UnitCode)
            {
                // 2 leerstellen davor
                case (49): // M3
                    zerocount = maxStellen - 3;
                    break;
                // 1 leerstelle davor
                case (48): // L
                    zerocount = maxStellen - 2;
                    break;
                // keine Leerstelle
                case (45): // M
                    zerocount = maxStellen;
                    break;
                // 1 Leerstelle dahinter
                case (47): // USGALLON
                    zerocount = maxStellen - 1;
                    break;
                // 2 Leerstellen dahinter
                case (44): // IN
                    zerocount = maxStellen;
                    break;
                // höherer Zahlenbereich
                default:
                    zerocount = 3;
                    break;
            }
            // Keeps the result at zero or above; with maxStellen at 3, each branch already yields
            // a value from 0 to 3.
            if (zerocount < 0)
                zerocount = 0;
            return (zerocount);

        }

        //	************************************************************
        //	Channel-Einheit für FF_FB1_OUT - FF_FB3_OUT
        //	************************************************************
        [DtmFunction("Channel-Einheit für FF_FB1_OUT - FF_FB3_OUT")]
        [UsedFunctions("")]
        [UsedVariables("FF_FB1_Channel_Data,FF_FB2_Channel_Data,FF_FB3_Channel_Data,FF_TB1_PrimaryValueUnit_UnitCode,FF_TB1_SecondaryValue1Unit_UnitCode,FF_TB1_SecondaryValue2Unit_UnitCode,DeviceUnit")]
        public override String GetFfFbOutInputUnit(DtmMethodArgument arg, String OutName)
        {
            // Mirrors GetPaFbOutInputUnit for FF names and the FF_TB1 unit variables. An unmatched
            // OutName again falls back to block 1.
            int fbBlockNo = 1;
            switch (OutName)
            {
                case "FF_FB1_Out_Value":
                    fbBlockNo = 1;
                    break;
                case "FF_FB2_Out_Value":
                    fbBlockNo = 2;
                    break;
                case "FF_FB3_Out_Value":
                    fbBlockNo = 3;
                    break;
            }
            String channelName = "FF_FB" + fbBlockNo + "_Channel_Data";
            String channelUnitName = "";
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);

            // Code 264 reads the primary unit, 272 the second secondary unit, and 318 DeviceUnit.
            // Code 271 and any unlisted code return an empty string.
            switch (arg.Variables.GetVariable(channelName).ValueInt)
            {
                case 264:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("FF_TB1_PrimaryValueUnit_UnitCode").ValueInt);
                    break;
                case 270: // volume/time
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("FF_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                    break;
                case 272:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("FF_TB1_SecondaryValue2Unit_UnitCode").ValueInt);
                    break;
                case 318:
                    channelUnitName = unitList.Unit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    break;
                case 271:   // nicht definiert
                    break;
            }
            return (channelUnitName);
        }

        //	************************************************************
        //	Seite Display bei WL61 nicht anzeigen
        //	************************************************************
        [DtmFunction("Seite Display bei WL61 nicht anzeigen")]
        [UsedFunctions("IsWL61")]
        [UsedVariables("")]
        public bool DisplayVisible(DtmMethodArgument arg)
        {
            // The page is visible for every device type for which IsWL61 returns false.
            return !IsWL61(arg.Context.DeviceTypeId);
        }



        //	************************************************************
        //	2. Displaywert anzeigen
        //	************************************************************
        [DtmFunction("2. Displaywert anzeigen")]
        [UsedFunctions("")]
        [UsedVariables("PlicscomPageIdSel")]
        public override bool DisplayValue2Visible(DtmMethodArgument arg)
        {
            // True only when the selected page id equals exactly 10003. Any other value, including
            // 0, hides the second display value.
            return arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt == 10003;
        }

        //	************************************************************
        //	Seite Skalierung (unter Inbetriebnahme) nur bei WL61 anzeigen 
        //	************************************************************
        [DtmFunction("Seite Skalierung (unter Inbetriebnahme) nur bei WL61 anzeigen ")]
        [UsedFunctions("IsWL61,AdjustmentVisible")]
        [UsedVariables("")]
        public override bool ScalingVisible(DtmMethodArgument arg)
        {

            // Measuring types other than flex and puls keep this false and hide the page.
            bool retVal = false;

            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (zalvarenSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // On flex the page follows the adjustment page's rule, so it is hidden for
                    // interface applications without an overlapped gas phase.
                    retVal = AdjustmentVisible(arg);
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    // On puls the page shows only when IsWL61 is true, the opposite of the
                    // condition in DisplayVisible.
                    retVal = IsWL61(arg.Context.DeviceTypeId);
                    break;
            }

            return retVal;
        }

        //	************************************************************
        //	Skalierungswerte auf der Seite Skalierung anzeigen?
        //	************************************************************
        [DtmFunction("Skalierungswerte auf der Seite Skalierung anzeigen?")]
        [UsedFunctions("")]
        [UsedVariables("CommonScaling_CommonSettings,OverlappedGasPhase")]
        public bool InterfaceScalingVisible(DtmMethodArgument arg)
        {
            // Hidden only when common scaling is CommonAdjustmentYes and OverlappedGasPhase is 1
            // at the same time. Either condition alone keeps the values visible.
            if ((arg.Variables.GetVariable("CommonScaling_CommonSettings").ValueInt == (int)P3Inhalt.ProcessCommonAdjustment.CommonAdjustmentYes)
                && (arg.Variables.GetVariable("OverlappedGasPhase").ValueInt == 1))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //	************************************************************
        //	Parameter MeasValueOffset nur bei Bustyp PA anzeigen
        //	************************************************************
        [DtmFunction("Parameter MeasValueOffset nur bei Bustyp PA anzeigen")]
        [UsedFunctions("IsPa")]
        [UsedVariables("")]
        public bool IsMeasValueOffsetVisible(DtmMethodArgument arg)
        {
            // Delegates entirely to the bus-type check IsPa.
            return IsPa(arg);
        }

        //	************************************************************
        //	Nur bei HART u. PA anzeigen, bei FF wird stattdessen FF_RB_DeviceID_Text angezeigt wird
        //	************************************************************
        [DtmFunction("Nur bei HART u. PA anzeigen, bei FF wird stattdessen FF_RB_DeviceID_Text angezeigt wird")]
        [UsedFunctions("IsPa,IsHart")]
        [UsedVariables("")]
        public bool DeviceTypeIdVisible(DtmMethodArgument arg)
        {
            // Hidden for any device where both IsPa and IsHart are false.
            return (IsPa(arg) || IsHart(arg));
        }


        //	************************************************************
        //	Seite Abgleich nicht bei Trennschicht ohne überlagerter Gasphase anzeigen
        //	************************************************************
        [DtmFunction("Seite Abgleich nicht bei Trennschicht ohne überlagerter Gasphase anzeigen")]
        [UsedFunctions("")]
        [UsedVariables("MediumType,ApplicationTypeLiquids,OverlappedGasPhase")]
        public bool AdjustmentVisible(DtmMethodArgument arg)
        {
            // All three conditions must hold to hide the page: a liquid medium, one of the two
            // interface application types, and OverlappedGasPhase equal to NO. Any other medium
            // type always shows the page.
            if (arg.Variables.GetVariable("MediumType").ValueInt == (int)P3Inhalt.Medium.Liquid)
            {
                int valueInt = arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt;
                if ((valueInt == (int)P3Inhalt.ApplicationTypeLiquids.Interface)
                 || (valueInt == (int)P3Inhalt.ApplicationTypeLiquids.InterfaceWithoutTank))
                {
                    if (arg.Variables.GetVariable("OverlappedGasPhase").ValueInt == (int)P3Inhalt.Boolean.NO)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        //	************************************************************
        //	Abgleichwerte auf der Seite Abgleich anzeigen?
        //	************************************************************
        [DtmFunction("Abgleichwerte auf der Seite Abgleich anzeigen?")]
        [UsedFunctions("")]
        [UsedVariables("CommonAdjustment_CommonAdjustment,OverlappedGasPhase")]
        public bool InterfaceAdjVisible(DtmMethodArgument arg)
        {

            // Uses the same rule as InterfaceScalingVisible, but keyed on
            // CommonAdjustment_CommonAdjustment instead of the scaling setting.
            if ((arg.Variables.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt == (int)P3Inhalt.ProcessCommonAdjustment.CommonAdjustmentYes)
                && (arg.Variables.GetVariable("OverlappedGasPhase").ValueInt == 1))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //	************************************************************
        //	Seite Anwendung, Distanzeingabe zur Berechnung von ER
        //	************************************************************
        [DtmFunction("Seite Anwendung, Distanzeingabe zur Berechnung von ER")]
        [UsedFunctions("IsInterfaceApp")]
        [UsedVariables("ERCharacteristics")]
        public bool ERDistanceValueVisible(DtmMethodArgument arg)
        {
            bool retVal = false;
            // The && short-circuits, so ERCharacteristics is read only when IsInterfaceApp is
            // true.
            if (IsInterfaceApp(arg) && arg.Variables.GetVariable("ERCharacteristics").ValueInt == (int)P3Inhalt.ERCharacteristic.DistanceValue)
            {
                retVal = true;
            }
            return retVal;

        }

        //	************************************************************
        //	Seite Anwendung, ER anzeigen
        //	************************************************************
        [DtmFunction("Seite Anwendung, ER anzeigen")]
        [UsedFunctions("IsInterfaceApp,ProbeTypeCableRef,ProbeTypeCoaxRef")]
        [UsedVariables("ERCharacteristics")]
        public bool ERValueVisible(DtmMethodArgument arg)
        {
            bool retVal = false;
            // Requires an interface application and the ERValue characteristic, and the probe must
            // be one for which both ProbeTypeCableRef and ProbeTypeCoaxRef return false.
            if (IsInterfaceApp(arg) &&
                arg.Variables.GetVariable("ERCharacteristics").ValueInt == (int)P3Inhalt.ERCharacteristic.ERValue
                && !ProbeTypeCableRef(arg)
                && !ProbeTypeCoaxRef(arg)
                )
            {
                retVal = true;
            }
            return retVal;
        }

        //	************************************************************
        //	Messwert Dielektrizitätszahl nur bei Anwendung Füllstand anzeigen
        //	************************************************************
        [DtmFunction("Messwert Dielektrizitätszahl nur bei Anwendung Füllstand anzeigen")]
        [UsedFunctions("IsFlex")]
        [UsedVariables("MediumType,ApplicationTypeLiquids")]
        public bool ERLevelValueVisible(DtmMethodArgument arg)
        {
            bool retVal = false;

            // If MediumType is missing, the null check hides the value instead of throwing.
            // Non-flex devices are also hidden before any further variable is read.
            InstanceVariable vMediumType = arg.Variables.GetVariable("MediumType");
            if ((vMediumType != null) && P3Functions.IsFlex(arg.Context.DeviceTypeId))
            {
                if (vMediumType.ValueInt == (int)P3Inhalt.Medium.Liquid)
                {
                    int valueInt = arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt;
                    // Only the Tank1 and ToleranceTank liquid applications show the value; every
                    // other application keeps it hidden.
                    if (valueInt == (int)P3Inhalt.ApplicationTypeLiquids.Tank1 || valueInt == (int)P3Inhalt.ApplicationTypeLiquids.ToleranceTank)
                    {
                        retVal = true;
                    }
                }
            }
            return retVal;
        }

        //	************************************************************
        //	Messwert Dielektrizitätszahl nur bei Anwendung Füllstand anzeigen
        //	************************************************************
        [DtmFunction("Messwert Dielektrizitätszahl nur bei Anwendung Füllstand anzeigen")]
        [UsedFunctions("ERLevelValueVisible,IsZalvarenService")]
        [UsedVariables("")]
        public bool IsZalvarenServiceERLevelValueVisible(DtmMethodArgument arg)
        {
            // The && short-circuits, so IsZalvarenService is evaluated only when
            // ERLevelValueVisible is true.
            if (ERLevelValueVisible(arg) && IsZalvarenService(arg))
                return true;
            else
                return false;

        }

        //	************************************************************
        //	Seite Anwendung, ER anzeigen
        //	************************************************************
        [DtmFunction("Seite Anwendung, ER anzeigen")]
        [UsedFunctions("ProbeTypeCoax")]
        [UsedVariables("MediumType")]
        public bool StoersignalausblendungActionP3Visible(DtmMethodArgument arg)
        {
            bool retVal = false;
            // Shown for liquid media unless ProbeTypeCoax is true. ProbeTypeCoax is not called at
            // all for other media.
            if ((arg.Variables.GetVariable("MediumType").ValueInt == (int)P3Inhalt.Medium.Liquid)
                && !ProbeTypeCoax(arg)

                )
            {
                retVal = true;
            }
            return retVal;
        }


    }//class P3PulsFlexFunctions
}//namespace
