/*
 * Turns raw device values into what the DTM shows, and keeps the instance variables consistent
 * after reads, writes and edits. The status helpers pick a simulation-limits index from a block's
 * channel setting, map a simulation switch read from a dynamic-value XML list onto a status
 * string, and look up dictionary text for a numeric diagnosis code. Post-read handlers build date
 * values and a dotted profile revision from single fields, while post-write and post-edit handlers
 * reset change counters, lower variable status or shift the span along with the zero. The rest
 * builds the unit list with user-defined unit names and handles service callbacks and slave
 * activation, online as an XML action request and offline by changing the variable directly, with
 * all methods sharing state only through arg.Variables and their status flags.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

#pragma warning disable IDE1006 // Benennungsstile
#pragma warning disable IDE1006 // Benennungsstile

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    
    public partial class P3BarFunctions : P3Functions
    {
        /// <summary>
        /// Skalierungswerte des Simulation-Block für FF-Ausgangswerte ermitteln
        /// </summary>
        [DtmFunction("Simulation-Range Parameter Ff-Out Werte ermitteln")]
        [UsedFunctions("")]
        [UsedVariables("FF_FB1_Channel_Data,FF_FB2_Channel_Data,FF_FB3_Channel_Data")]
        public int GetFfFbOutSimulationRange(
            DtmMethodArgument arg,
            int PaSimuIndex
        )
        {
            // The channel setting of function block PaSimuIndex selects which simulation-limits
            // structure applies, and Vvo3IndexNo turns that structure into an index for the
            // current device type.
            int vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);

            // The variable name is built from the index, so PaSimuIndex 2 reads
            // FF_FB2_Channel_Data, and the cases compare its ValueStr as text.
            switch (arg.Variables.GetVariable("FF_FB" + PaSimuIndex.ToString() + "_Channel_Data").ValueStr)
            {
                case "1":           // Level
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits, arg.Context.DeviceTypeId); 
                    break;
                case "3":           // Ausgang (%)
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);
                    break;
                case "2":           // Ausgang (physical)
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;
                // Both temperature channel values share the temperature limits.
                case "8":              // Temperatur
                case "7":              // DeviceTemperatur
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits, arg.Context.DeviceTypeId);
                    break;
                // Any channel value not listed, including an empty string, uses the physical
                // limits, the same as channel "2".
                default:
                    vvoIndex = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;
            }
            return vvoIndex;
        }

        /// <summary>
        /// FF-Diagnose Status das Bit für Simulation abfragen
        /// </summary>
        [UsedFunctions("PaOutStatusToVvoStatus")]
        [DtmFunction("FF-Diagnose Status das Bit für Simulation abfragen")]
        [UsedVariables("")]
        public override string FfOutSimulationToVvoStatus(DtmMethodArgument arg, XmlDocument dynVarList, string AIFBName, string statStr)
        {
            // Returns "8" when the simulation switch belonging to the given value name is enabled
            // and "0" when it is not. The dynamic-value list must hold DynVal elements under a
            // DynValues root, each with name and valueStr attributes.
            string SimuVarName = "";
            string irgrepStat = "0";  // IntReport != 0 (grr, rb) 0 = OK neu!

            // Three function-block output names map to their block's simulate enable variable, and
            // three transducer-block value names map to SimulationPhysical_Enable,
            // SimulationPercent_Enable and SimulationLinPercent_Enable. Name matching is exact and
            // case-sensitive.
            switch (AIFBName)
            {           
                case "FF_FB1_Out_Value":
                    SimuVarName = "FF_FB1_Simulate_EnableDisable";
                    break;
                case"FF_FB2_Out_Value":
                    SimuVarName = "FF_FB2_Simulate_EnableDisable";
                    break;
                case"FF_FB3_Out_Value":
                    SimuVarName = "FF_FB3_Simulate_EnableDisable";
                    break;
                case "FF_TB1_SecondaryValue1_Value":
                    SimuVarName = "SimulationPhysical_Enable";
                    break;
                case "FF_TB1_AdjustedValue_Value":
                    SimuVarName = "SimulationPercent_Enable";
                    break;
                case "FF_TB1_PrimaryValue_Value":
                    SimuVarName = "SimulationLinPercent_Enable";
                    break;
                    default:
                    SimuVarName = "";
                    break;
            }

            // Only names listed in the switch have a simulation switch; all other names go
            // straight through the general status mapping with the passed status string.
            if (SimuVarName != "")
            {
                // Looks up the single DynVal whose name attribute equals the switch variable; if
                // the list has no such entry, the result stays "0", so a missing switch reads as
                // simulation off.
                XmlElement SimuVar = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + SimuVarName + "\"]");
                if (SimuVar != null)
                {
                    // The two block kinds code the enabled state differently: the transducer-block
                    // switches count as on at "1" and the function-block switches at "2", so an FB
                    // switch holding "1" gives "0".
                    if ((AIFBName == "FF_TB1_SecondaryValue1_Value") || (AIFBName == "FF_TB1_AdjustedValue_Value") || (AIFBName == "FF_TB1_PrimaryValue_Value"))
                    {
                        if (SimuVar.GetAttribute("valueStr") == "1")
                            irgrepStat = "8";    // Grr, rb - Bit (in RBDB rausgefunden!)
                    }
                    else
                    {
                        if (SimuVar.GetAttribute("valueStr") == "2")
                            irgrepStat = "8";    // Grr, rb - Bit (in RBDB rausgefunden!)
                    }
                }
            } 
            else
                irgrepStat = PaOutStatusToVvoStatus(statStr);

            // Example: AIFBName FF_FB1_Out_Value with FF_FB1_Simulate_EnableDisable valueStr "2"
            // returns "8", and with valueStr "1" it returns "0"; statStr is ignored either way.
            return irgrepStat;
        }

        /// <summary>
        /// Diagnosetexte für Gerätestatus
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunction("Diagnosetexte für Gerätestatus")]
        public override string GetStatusText(DtmMethodArgument arg, string statusNo)
        {
            // Parses the code and returns the dictionary text for it, or an empty string for a
            // code that has no case.
            int statusInt = 0;
            string statusText = "";

            // The empty catch swallows any parse failure, so null, "", "abc" or a number too large
            // for int leaves statusInt at 0 and returns the same text as code "0".
            try
            {
                statusInt = int.Parse(statusNo);
            }
            catch
            {
            }

            // Cases match on the parsed value, so "013" and "13" give the same text. Some codes
            // share one dictionary key: 125 and 600, 261 and 507, 266 and 603.
            switch (statusInt)
            {
                case 0:
                    statusText = arg.Dictionary.Text("5");            // Gerätestatus OK o.ä.        // original Wert des MeasDevice in 4.14: 5
                    break;
                case 13:
                    statusText = arg.Dictionary.Text("txa_sId_390");         // Druck recovery mode (HART x13)                                         früher: 12
                    break;
                case 17:
                    statusText = arg.Dictionary.Text("3608");         // Gerät hat keine Datendichte
                    break;
                case 25:
                    statusText = arg.Dictionary.Text("txa_sId_392"); // Sensor/Transducer-Block-Error (HART x19)     früher: 18
                    break;
                case 36:
                    statusText = arg.Dictionary.Text("txa_sId_395");            // Verstärkung falsch (HART x24)                                    früher: 23
                    break;
                case 40:
                    statusText = arg.Dictionary.Text("txa_sId_397");  // Lufteinschluss (HART x28)                                        früher: 27
                    break;
                case 41:
                    statusText = arg.Dictionary.Text("Txb_sId_150318_075551");         // bereit für Upload                                                                                              früher: 28
                    break;
                case 42:
                    statusText = arg.Dictionary.Text("Txb_sId_150318_075617");// Software-Download aktiv
                    break;
                case 80:
                    statusText = arg.Dictionary.Text("txa_sId_398");// Simulationsdaten aktiv                                                                                                         früher: 79                 
                    break;
                case 105:
                    statusText = arg.Dictionary.Text("txa_sId_399");    // Blockfehler (Sensor-, Sensor-Signal-, Transducer-, Analogausgang-)     // Text IO-Modul wird im Feld gesetzt!                   früher: RB_1 Io_Module_Error
                    break;
                case 113:
                    statusText = arg.Dictionary.Text("txa_sId_400");    // Sensorsignalfehler (FB, HART)                                                                                          früher: 000112 RB_1
                    break;
                case 125:
                    statusText = arg.Dictionary.Text("txa_sId_401");// Transducerfehler (HART x125, PA x01)                                                   früher: 000125 RB_1
                    break;
                case 260:
                    statusText = arg.Dictionary.Text("txa_sId_403");// Lagerwarnung (HART x04)                                                                      früher: 250
                    break;
                case 261:
                    statusText = arg.Dictionary.Text("txa_sId_404");           // Elektronikwarnung (HART x05)                     früher: 251
                    break;
                case 264:
                    statusText = arg.Dictionary.Text("txa_sId_405");// No Transducer Reading   (HART x08)                                                                              früher: 254
                    break;
                case 265:
                    statusText = arg.Dictionary.Text("txa_sId_428");           // Analog output saturated (HART x09)                                                                        früher: 255
                    break;
                case 266:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_112804");// Analog output fixed (HART x10)    // ='Alarm/Fehler aktiv!' auf anlagenseitigen Wunsch                                                früher: 256: 000266 RB_1
                    break;
                case 267:
                    statusText = arg.Dictionary.Text("3610");            // Transducer-Warnung (HART x11)                             früher: 257
                    break;
                case 500:
                    statusText = arg.Dictionary.Text("txa_sId_406");// Analog output current voltage fault (HART x244)                                                                früher: 000500 AO
                    break;
                case 501:
                    statusText = arg.Dictionary.Text("txa_sId_407");         // Analog output failure (HART x245)                                                                             früher: 000501 AO
                    break;
                case 502:
                    statusText = arg.Dictionary.Text("txa_sId_408");         // Analog output current limited high PV (HART x246)                                            früher: 000502 AO
                    break;
                case 504:
                    statusText = arg.Dictionary.Text("txa_sId_410");           // Analog output current saturated PV (HART x248)                                               früher: 000504 AO
                    break;
                case 507:
                    statusText = arg.Dictionary.Text("txa_sId_404");                                           // Electronics alert (HART x251)                                                       früher: 000507 AO
                    break;
                case 600:
                    statusText = arg.Dictionary.Text("txa_sId_401");  // Transducer-Error (HART x0600, PA x02)                              früher: RB_1 sens_check
                    break;
                case 603:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_112804");                    // DE-Warning (HART x603)
                    break;
                case 700:
                    statusText = arg.Dictionary.Text("27118");          // Systemfehler - Geräteneustart
                    break;
                case 701:
                    statusText = arg.Dictionary.Text("txb_sId_130405_151818");        // System error - ...
                    break;
                case 800:
                    statusText = arg.Dictionary.Text("txa_sId_429");// FF Block Simulation Active:  FFSimulationBlock                                           früher: 000800: RB_1
                    break;
                case 801:
                    statusText = arg.Dictionary.Text("txa_sId_430");     // FF Block Output Uncertain: FFOutputQualityBlock                                             früher: 000801: RB_1
                    break;
                case 802:
                    statusText = arg.Dictionary.Text("txa_sId_514");// OptOUT: FFAlarmErrorConfBitBlock=1                                                                            früher: 000802: RB_1
                    break;
                case 803:
                    statusText = arg.Dictionary.Text("txa_sId_515");               // OptMDAR: FFAlarmWarningConfBitBlock=1                                                  früher: 000803: RB_1
                    break;
                case 804:
                    statusText = arg.Dictionary.Text("txa_sId_516");               // OptMDC: FFStatusUncertainConfBitBlock=1                                           früher: 000804: RB_1
                    break; 
                case 805:
                    statusText = arg.Dictionary.Text("txa_sId_517");           // FF Active Fault
                    break;
                case 810:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_114248");                    // FF AI_1  in Error
                    break;
                case 811:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_114305");                    // FF AI_2  in Error
                    break;
                case 812:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_114321");                    // FF AI_3  in Error
                    break;
                case 813:
                    statusText = arg.Dictionary.Text("Txa_sId_120612_114335");                  // FF AI_4  in Error
                    break;
                // Codes without a case, such as 14 or 999, return an empty string rather than a
                // placeholder text.
                default:
                    statusText = "";
                    break;
            }
            return statusText;
        }

        /// <summary>
        /// Berechnung des Kalibrierdatums aus Einzelwerten      
        /// </summary>
        [UsedVariables("CalibrationDate_CalibrationDateYear,CalibrationDate_CalibrationDateMonth,CalibrationDate_CalibrationDateDay,CalibrationDate")]
        [UsedFunctions("")]
        [DtmFunction("Berechnung des Kalibrierdatums aus Einzelwerten")]
        public override void PostReadCalibrationDate(DtmMethodArgument arg)
        {
            // Combines the three calibration date parts into one date value on CalibrationDate.
            // These parses sit outside the try, so a non-numeric part ends the method with an
            // exception, and neither the value nor the status of CalibrationDate is set.
            int year = int.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationYear").ValueStr);
            int month = int.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationMonth").ValueStr);
            int day = int.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationDay").ValueStr);
            // Only an impossible combination, such as month 13 or day 31 in April, reaches the
            // catch, which stores 0.
            try
            {
                //catch to excluse DateTime range exception if values are out of range
                DateTime dt = new DateTime(year, month, day);
                // For example, year 2020, month 3, day 15 is stored as the double that
                // OsSpecificMethods.ToOADate returns for that day.
                arg.Variables.GetVariable("CalibrationDate").ValueDbl = OsSpecificMethods.ToOADate(dt);
            }
            catch (Exception)
            {
                arg.Variables.GetVariable("CalibrationDate").ValueDbl = 0; // 0 => 30.12.1899
            }
            // The status is set in both outcomes, so a fallback 0 is also marked allDataLoaded.
            arg.Variables.GetVariable("CalibrationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
        }

        /// <summary>
        /// Berechnung PaPbBlock ProfileRevision 
        /// </summary>
        [UsedVariables("PA_PB_BlockObject_ProfileRevision")]
        [DtmFunction("ProfileRevision wird als ByteArray[2] vom Gerät gelesen und soll mit einem Punkt getrennt werden")]
        [UsedFunctions("")]
        public void PostReadProfileRevision(DtmMethodArgument arg)
        {
            // The integer is padded to four digits and split into two two-digit halves: 302
            // becomes "0302", giving major 3, minor 2 and the text "3.02"; 1234 becomes "12.34".
            // The major part drops its leading zero, while the minor part keeps two digits.
            string profRev = arg.Variables.GetVariable("PA_PB_BlockObject_ProfileRevision").ValueInt.ToString("0000");
            int major = int.Parse(profRev.Substring(0, 2));
            int minor = int.Parse(profRev.Substring(2, 2));
            string strProfRev = major.ToString() + "." + minor.ToString("00");
            // The string replaces the ValueStr of the same variable the integer was read from.
            arg.Variables.GetVariable("PA_PB_BlockObject_ProfileRevision").ValueStr = strProfRev;
        }

        /// <summary>
        /// Berechnung des Änderungsdatums aus Einzelwerten      
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Berechnung des Änderungsdatums aus Einzelwerten")]
        [UsedVariables("ParameterModificationInfo_GlobalChangeYear,ParameterModificationInfo_GlobalChangeMonth,ParameterModificationInfo_GlobalChangeDay,ParameterModificationInfo_GlobalChangeHour,ParameterModificationInfo_GlobalChangeMinute,ParameterModificationInfo_GlobalChangeSecond,LastModificationDate")]
        public override void PostReadModificationDate(DtmMethodArgument arg)
        {
            // Works like the calibration date with hour, minute and second added. All six parses
            // run before the try, so a non-numeric field throws, and LastModificationDate keeps
            // its previous value and status.
            int year = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeYear").ValueStr);
            int month = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeMonth").ValueStr);
            int day = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeDay").ValueStr);
            int hour = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeHour").ValueStr);
            int minute = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeMinute").ValueStr);
            int second = int.Parse(arg.Variables.GetVariable("ParameterModificationInfo_GlobalChangeSecond").ValueStr);
            // An invalid combination, such as hour 24 or minute 60, is caught and stored as 0.
            try
            {
            //catch to execlude DateTime range exception if values are out of range
            DateTime dt = new DateTime(year, month, day, hour, minute, second);
            arg.Variables.GetVariable("LastModificationDate").ValueDbl = OsSpecificMethods.ToOADate(dt);
            }
            catch (Exception)
            {
                arg.Variables.GetVariable("LastModificationDate").ValueDbl = 0; // 0 => 30.12.1899
            }
           // Set after both branches, so even the fallback value is marked as loaded.
           arg.Variables.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
        }

        /// <summary>
        /// Nach Änderung der Anwendung sollen alle Parameter wieder geladen werden
        /// </summary>
        [DtmFunction("Nach Änderung der Anwendung sollen alle Parameter wieder geladen werden")]
        [UsedFunctions("")]
        [UsedVariables("ChangeCounterCustomerParameter,ChangeCounterLabParameter")]
        public void PostWriteActionChangeApplication(DtmMethodArgument arg)
        {
            // Both change counters are set to -1 and given defaultData status rather than the
            // allDataLoaded status that the post-read methods here set after filling a value.
            arg.Variables.GetVariable("ChangeCounterCustomerParameter").ValueInt = -1;
            arg.Variables.GetVariable("ChangeCounterCustomerParameter").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
            arg.Variables.GetVariable("ChangeCounterLabParameter").ValueInt = -1;
            arg.Variables.GetVariable("ChangeCounterLabParameter").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
        }

        /// <summary>
        /// Nach dem Download der Dichte muss der Abgleich wieder gelesen werden. Der Summenzähler wird hier nur um +1 erhöht
        /// </summary>
        [DtmFunction("Nach dem Download der Dichte muss der Abgleich wieder gelesen werden. Der Summenzähler wird hier nur um +1 erhöht")]
        [UsedFunctions("")]
        [UsedVariables("AdjustmentData_MaxPhysicalValue,AdjustmentData_MinPhysicalValue")]
        public void PostWriteDensityConfigValue(DtmMethodArgument arg)
        {
            // Only the status of the two adjustment limits is lowered to defaultData; their values
            // stay as they are.
            arg.Variables.GetVariable("AdjustmentData_MaxPhysicalValue").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
            arg.Variables.GetVariable("AdjustmentData_MinPhysicalValue").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
        }


        /// <summary>
        /// Nach Änderung der Dichte sollen die Abgleichparameter angepasst werden
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunction("Nach Änderung der Dichte sollen die Abgleichparameter angepasst werden")]
        public void PostEditDensityConfigValue(DtmMethodArgument arg)
        {
                        
        }

        /// <summary>
        /// Nach Änderung des Zero-Abgleichs soll der Span-Abgleich angepasst werden
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("AdjustmentDataZeroSpan_ZeroPhysicalValue,AdjustmentDataZeroSpan_SpanPhysicalValue")]
        [DtmFunction("Nach Änderung des Zero-Abgleichs soll der Span-Abgleich angepasst werden")]
        public void PostEditZeroPhysicalValue(DtmMethodArgument arg)
        {            
             // The span moves by the same amount as the zero, so the distance between them stays
             // the same: old zero 0, new zero 5 and span 100 give a new span of 105. The old zero
             // arrives as text in arg.PostEditOldValue and is parsed with
             // DtmMethodsBase.DoubleParse, while the new zero is already stored in the variable.
             double ZeroPhysicalValueOld = DtmMethodsBase.DoubleParse(arg.PostEditOldValue);
             double ZeroPhysicalValueNew = arg.Variables.GetVariable("AdjustmentDataZeroSpan_ZeroPhysicalValue").ValueDbl;
             InstanceVariable SpanPhysicalValue = arg.Variables.GetVariable("AdjustmentDataZeroSpan_SpanPhysicalValue");
             double SpanValueNewWithoutCorrection = SpanPhysicalValue.ValueDbl + ZeroPhysicalValueNew - ZeroPhysicalValueOld;
             // The new span is written through ChangeVariable as the ToString() text, together
             // with the parameter list, rather than being assigned to ValueDbl directly.
             ChangeVariable("AdjustmentDataZeroSpan_SpanPhysicalValue", SpanValueNewWithoutCorrection.ToString(), arg, arg.ParameterList);
        }

        /// <summary>
        /// Nach einer Änderung des Faktors der benutzerdefinierten Einheit sollen alle Daten geladen werden 
        /// </summary>
        [UsedVariables("ChangeCounterCustomerParameter")]
        [DtmFunction("Nach einer Änderung des Faktors der benutzerdefinierten Einheit sollen alle Daten geladen werden ")]
        [UsedFunctions("")]
        public void UpdateUnitBaseFactorDependencies(DtmMethodArgument arg)
        {
            // Resets the customer change counter to -1 like PostWriteActionChangeApplication does,
            // but marks it with SetOfflineChanged instead of defaultData status, and leaves the
            // lab counter untouched.
            arg.Variables.GetVariable("ChangeCounterCustomerParameter").ValueInt = -1;
            arg.Variables.GetVariable("ChangeCounterCustomerParameter").SetOfflineChanged();
        }


        /// <summary>
        /// Benutzerdefinierte Einheiten
        /// </summary>
        [UsedVariables("UserDefinedUnitMassFlow_UnitName,UserDefinedUnitPressure_UnitName")]
        [UsedFunctions("")]
        [DtmFunction("Benutzerdefinierte Einheiten")]
        public override UnitList GetUnitList(DtmMethodArgument arg)
        {
            // The unit list is built for the selected unit table and device type. Two user-defined
            // unit slots then get the names held in the pressure and flow unit-name variables.
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection, arg.Context.DeviceTypeId);

            // The comparison is exact, so only the table selection "HART" takes the first pair of
            // indices; every other selection, including a differently cased one, takes the second
            // pair.
            if (arg.Context.TypeData.UnitTableSelection == "HART")
            {
                // Index entsprechend EDD !!! & DD! & Unittable
                unitList.SetUserDefinedUnit(243, 
                                            arg.Variables.GetVariable("UserDefinedUnitPressure_UnitName").ValueStr);
                // In both branches, the pressure name goes to the lower index and the flow name to
                // the index one above it.
                unitList.SetUserDefinedUnit(244,
                                            arg.Variables.GetVariable("UserDefinedUnitFlow_UnitName").ValueStr);
            }
            else
            {
                // Index entsprechend EDD !!! & DD! & Unittable
                unitList.SetUserDefinedUnit(32771,
                                            arg.Variables.GetVariable("UserDefinedUnitPressure_UnitName").ValueStr);
                unitList.SetUserDefinedUnit(32772, 
                                            arg.Variables.GetVariable("UserDefinedUnitFlow_UnitName").ValueStr);
            }
            return unitList;
        }

        /// <summary>
        /// Callback für Slave-Aktivierung
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("SensorSystemConfig_IsSlaveActive")]
        public bool ServiceCallbackSlaveActivation(DtmMethodArgument arg, string messageData)
        {
            // Stores the message text as the slave-active flag and marks it loaded; an empty
            // message changes nothing and returns false.
            bool bRes = false;
            if (messageData != "")
            {
                arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueStr = messageData;
                arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                bRes = true;
            }
            return bRes;
        }


        /// <summary>
        /// Callback für Offset Korrektur
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("OffsetCustomer_Value")]
        public bool ServiceCallbackOffsetCorrection(DtmMethodArgument arg, string messageData)
        {
            // The message holds semicolon-separated values: the first goes to the customer offset,
            // an optional second to the static pressure offset, and anything after that is
            // ignored. So "1.5;0.2" sets both offsets, while "1.5" sets only the customer offset.
            bool bRes = false;
            if (messageData != "")
            {       
                // Split yields at least one element, so data[0] exists; a message of ";" gives two
                // empty strings, and both are written.
                string[] data = messageData.Split(';');
                arg.Variables.GetVariable("OffsetCustomer_Value").ValueStr = data[0];
                arg.Variables.GetVariable("OffsetCustomer_Value").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                if (data.Length > 1)
                {
                    arg.Variables.GetVariable("OffsetStaticPressure_Value").ValueStr = data[1];
                    arg.Variables.GetVariable("OffsetStaticPressure_Value").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                }            
                // True is returned whenever the message was not empty, whether one or two values
                // were written.
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// DurchflusssensorSlave aktivieren 
        /// </summary>
        [UsedFunctions("PostEditActivateSlave,PostEditActiveDeviceApplication")]
        [DtmFunction("")]
        [UsedVariables("SensorSystemConfig_IsSlaveActive")]
        public string SlaveActivation(string actionType, DtmMethodArgument arg)
        {
            // When communication is possible, it returns an XML action request built here;
            // otherwise it applies the change locally and returns an empty string.
            string actionData = "";
            // Any actionType other than "SlaveActivation" is treated as deactivation, in both
            // branches.
            if (arg.Context.CommunicationPossible)
            {
                System.Xml.XmlDocument actionParam = new System.Xml.XmlDocument();
                actionParam.LoadXml("<SlaveActivation/>");
                System.Xml.XmlElement slaveActivation = (System.Xml.XmlElement)actionParam.SelectSingleNode("SlaveActivation");

                if (actionType == "SlaveActivation")
                {
                    slaveActivation.SetAttribute("activation", "1");
                }
                else
                {
                    slaveActivation.SetAttribute("activation", "0");
                }
                // reload is set to "1" whether the request activates or deactivates.
                slaveActivation.SetAttribute("reload", "1");


                // InnerXml of the document is the serialized root element, for example
                // SlaveActivation with activation="1" and reload="1". The ToString call returns
                // the same string.
                actionData = actionParam.InnerXml.ToString();
            }
            else
            {
                //qualitätsbericht v.2014: methodenbericht im offline mode!
                if (actionType == "SlaveActivation")
                {
                    // The flag goes through ChangeVariable first, and the two post-edit methods
                    // run after it in this order, so they see the new value.
                    ChangeVariable("SensorSystemConfig_IsSlaveActive", "1", arg, arg.ParameterList);
                }
                else
                {
                    ChangeVariable("SensorSystemConfig_IsSlaveActive", "0", arg, arg.ParameterList);
                }
                PostEditActivateSlave(arg);
                PostEditActiveDeviceApplication(arg);
            }
            // Empty whenever communication is not possible, since the offline branch builds no
            // request.
            return actionData;
        }

        /// <summary>
        /// The values are explicit and not in declaration order: DiffPressure is 1 and Level is 2,
        /// so casting an int to Application goes by these numbers, not by position.
        /// </summary>
        public enum Application: int
        {
            Pressure = 0,
            Level = 2,
            DiffPressure = 1,
            Density = 3,
            Interface = 4,
            Flow = 5,
            DensityCompHeight = 6,
            BuInterfaceWithBasicAndStaticPressure = 7
        }  
    }

}
