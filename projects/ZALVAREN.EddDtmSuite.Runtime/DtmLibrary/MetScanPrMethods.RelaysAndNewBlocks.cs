/*
 * Supplies device-method callbacks for the output (AB), source (FB), PB and MB blocks of a device
 * parameter set. Each callback reads variables from the argument's variable store, keyed by name,
 * block kind and block number, and usually marks written values as offline-changed. When a relay
 * or current mode moves to a different block layout, NewAbCurrentMode and NewAbRelaisMode rebuild
 * the block through a BlockBuilder with default data and then write the chosen mode back. Static
 * GetNew*Block factories map type codes to block definitions. The remaining helpers turn MB
 * settings into display text through the TextProvider and convert hysteresis percentages into
 * physical units.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
public partial class MetScanPrMethods : DtmMethodsBase
{


    /// <summary>
    /// Reads the output type and the source FB number of the current AB block. For a standard
    /// current output, modes 12 and 13 need the pulse layout, so the block is rebuilt and the mode
    /// is written back. Other modes only flag the current limit selection. For a pulse current
    /// output, modes 33 to 36 rebuild the block as a standard current output. The method returns 0
    /// on every path.
    /// </summary>
    [DtmFunction("Erzeugt neuen Stromausgangs-AB falls Betriebsart umgeschaltet wurde")]
    [UsedVariables("")]
    public int NewAbCurrentMode(DtmMethodArgument arg)
    {
        // Any type other than the two current output types matches no case of the outer switch,
        // and the method then changes nothing.
        int abType = arg.Variables.GetVariable("AbType", "AB", arg.BlockNo).ValueInt;
        int newAbMode = 0;
        // The source FB number is read as a string and handed to the block definitions in that
        // form. It is parsed with Int32.Parse only for the FB scaling lookup below.
        string fb = arg.Variables.GetVariable("AbSourceBlock", "AB", arg.BlockNo).ValueStr;

        switch (abType) {
          case OUTTYPE_Current: // AB StandardCurrentOutput
                newAbMode = arg.Variables.GetVariable("AbCurrentModeSel", "AB", arg.BlockNo).ValueInt;
                switch (newAbMode) {
                  case 12: // Current Pulse
                  case 13: // Current Tendence
                       BlockBuilder dtmBlockBuilderAb = new BlockBuilder(arg.Variables, arg.ParameterList);
                       // CreateBlock loads the pulse current definition for this block number with
                       // defaultData, bound to the source FB string.
                       dtmBlockBuilderAb.CreateBlock(arg.BlockNo, new BlockDefAbStromPulse(fb),InstanceVariables.InstanceDataStatusTypes.defaultData);
                       // The mode read before the rebuild is stored again, because the rebuild
                       // just loaded default data into the block.
                       arg.Variables.GetVariable( "AbCurrentModeSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                       // The AB unit value is recomputed from the source FB only when that FB has
                       // a scaling unit variable. For example, fb "3" looks up FbScalingUnitSel in
                       // FB block 3.
                       if (arg.Variables.GetVariable("FbScalingUnitSel", "FB", Int32.Parse(fb)) != null)
                       {
                            this.ChangeAbUnitValue(arg, Int32.Parse(fb));
                       }
                    break;

                  default:
                       // The block keeps its current layout; only the current limit selection is
                       // marked offline-changed.
                       arg.Variables.GetVariable( "AbCurrentLimitSel",  "AB", arg.BlockNo).SetOfflineChanged();
                    break;
                }
                break;

          case OUTTYPE_PulseCurrent: // AB PulseCurrentOutput
                // The same mode variable is read again, but for a pulse current output a different
                // set of mode numbers calls for a rebuild.
                newAbMode = arg.Variables.GetVariable("AbCurrentModeSel", "AB", arg.BlockNo).ValueInt;
                switch (newAbMode) {
                  case 33:
                  case 34:
                  case 35:
                  case 36:
                       BlockBuilder dtmBlockBuilderStd = new BlockBuilder(arg.Variables, arg.ParameterList);
                       // Modes 33 to 36 switch back to the standard current layout. Any other mode
                       // leaves the pulse block as it is, and nothing is written.
                       dtmBlockBuilderStd.CreateBlock(arg.BlockNo, new BlockDefAbStromStd(fb), InstanceVariables.InstanceDataStatusTypes.defaultData);
                       arg.Variables.GetVariable( "AbCurrentModeSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                    break;
                }
                break;
        }
       return 0;
    }

    /// <summary>
    /// Walks relay items 1 to MaxRelaisCount, maps each item to its AB block number and copies
    /// AbRelaisModeSel into AbRelaisModeLocalSel. That local copy is what NewAbRelaisMode later
    /// reads as the requested mode. Blocks of type 6 get "0" instead, which is the mode
    /// NewAbRelaisMode treats as failure signal. The method always returns true.
    /// </summary>
    [DtmFunction("Post read Methode für Betriebart Relaisausgang")]
    public bool RelaisModePostRead(DtmMethodArgument arg)
    {
	    // MaxRelaisCount is read again on every pass, and item numbers start at 1, not 0.
	    for (int i = 1; i <= arg.Variables.GetVariable("MaxRelaisCount").ValueInt; i++)
	    {
            int blockNo = this.BlockNoFromItemNo(i, "AB", "relais", arg.Context.DeviceTypeId);

            // The variable is null when the mapped block has no relay mode selection; such blocks
            // are skipped.
            InstanceVariable var = arg.Variables.GetVariable("AbRelaisModeSel", "AB", blockNo);

            if (var != null)
            {
               // Type 6 gets local mode "0", matching case 0 in NewAbRelaisMode, so a
               // failure-signal output keeps its failure-signal layout.
               if (arg.Variables.GetVariable("AbType", "AB", blockNo).ValueInt == 6) // FailAB
                  arg.Variables.GetVariable( "AbRelaisModeLocalSel", "AB", blockNo).ValueStr = "0";
               else
                  arg.Variables.GetVariable( "AbRelaisModeLocalSel", "AB", blockNo).ValueStr = var.ValueStr;
            }
	    }
	    return true;
    }


    /// <summary>
    /// Only device type ids 160391 and 161391 allow pump monitoring; every other device gets false.
    /// </summary>
    public bool PumpMonitoringAllowed(DtmMethodArgument arg)
    {
        if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391") // matMag matProso
           return true;
        return false;
    }

    /// <summary>
    /// Returns true only when the device allows pump monitoring, the block number is 8 to 11
    /// inclusive and the relay mode is 14 to 17. For example, block 9 with mode 16 gives true, and
    /// block 12 gives false whatever its mode.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("Pumpenumschaltfunktion mit Überwachung")]
    public bool PumpMonitoringVisible(DtmMethodArgument arg)
    {
        if (! PumpMonitoringAllowed(arg))
           return false;
        // pumpenumschalter
        if ((arg.BlockNo >= 8) && (arg.BlockNo <= 11))
        {
            // A missing relay mode variable yields false rather than a null access.
            InstanceVariable relaisMode = arg.Variables.GetVariable("AbRelaisModeSel", "AB", arg.BlockNo);
            if (relaisMode != null)
               if ((relaisMode.ValueInt == 14) || // pump 1
                   (relaisMode.ValueInt == 15) || // pump 2
                   (relaisMode.ValueInt == 16) || // pump 3
                   (relaisMode.ValueInt == 17))   // pump 4
                   return true;
        }
        return false;
    }

    /// <summary>
    /// On the two pump-monitoring devices, or when IsCompatibleVersion("S") holds, the scaled relay
    /// value is shown for every AB type except 8, 10 and 13. The inner switch returns on every
    /// branch, so the final false is reached only when the device and version check fails.
    /// </summary>
    public bool RelaisValueScaledVisible(DtmMethodArgument arg)
    {
        if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391" || // matMag, matProso
            this.IsCompatibleVersion("S", arg.Variables))
            switch (arg.Variables.GetVariable("AbType", "AB", arg.BlockNo).ValueInt)
            {
                case 8:  // relaisPulse
                case 10: // relaisZeitpunkt
                case 13: // relaisTendence
                    return false;
                default: // die anderen ja
                    return true;
            }
        return false;
    }

    /// <summary>
    /// The device gate is checked first. The result is true only when AbPumpMonitoringActive exists
    /// and holds exactly 1; a missing variable or any other value gives false.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("Pumpenumschaltfunktion eingeschaltet")]
    public bool PumpMonitoringActive(DtmMethodArgument arg)
    {
        if (! PumpMonitoringAllowed(arg))
           return false;
        InstanceVariable pumpMonitoring = arg.Variables.GetVariable("AbPumpMonitoringActive", "AB", arg.BlockNo);
        if (pumpMonitoring != null)
            return pumpMonitoring.ValueInt == 1;
	    return false;
    }

    /// <summary>
    /// After pump monitoring is switched on, the monitoring input is set to the block number plus
    /// 3, so block 8 gets input 11. When monitoring is inactive, the stored input keeps its old
    /// value.
    /// </summary>
    [DtmFunction("nach Pumpenumschaltfunktion aktivieren -> Eingang setzen")]
    [UsedVariables("")]
    public void PostEditPumpMonitoring(DtmMethodArgument arg)
    {
        if (PumpMonitoringActive(arg))
        {
            // Wert setzen nur wenn aktiviert
            arg.Variables.GetVariable("AbPumpMonitoringInput", "AB", arg.BlockNo).ValueInt = arg.BlockNo + 3;
            arg.Variables.GetVariable("AbPumpMonitoringInput", "AB", arg.BlockNo).SetOfflineChanged();
        }
    }

    /// <summary>
    /// Reads the source block number as an int and recomputes the AB unit value from that FB
    /// through ChangeAbUnitValue.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("")]
    public void PostEditAbValueSel(DtmMethodArgument arg)
    {
        int subBlockNo = arg.Variables.GetVariable("AbSourceBlock", "AB", arg.BlockNo).ValueInt;
        this.ChangeAbUnitValue(arg, subBlockNo);
    }

    /// <summary>
    /// The requested mode comes from AbRelaisModeLocalSel, which RelaisModePostRead fills. Mode 0
    /// always rebuilds a failure-signal block. Modes 12 and 13 need the pulse layout and 5 and 6
    /// the tendency layout, while all other modes need the standard relay layout, with pump groups
    /// for 14 to 17. A rebuild happens only when the current AB type differs from the needed
    /// layout. Afterwards both mode selections and any thresholds are flagged, the page selection
    /// is adjusted and 0 is returned.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("Erzeugt neuen Relaisausgangs-AB falls Betriebsart umgeschaltet wurde")]
    public int NewAbRelaisMode(DtmMethodArgument arg)
    {
        int abType = arg.Variables.GetVariable("AbType", "AB", arg.BlockNo).ValueInt;
        int newAbMode = arg.Variables.GetVariable("AbRelaisModeLocalSel", "AB", arg.BlockNo).ValueInt;
        string fb;

        // A type 6 block takes "1" as its source FB, as the inline comment states; any other type
        // reads its source from AbSourceBlock.
        if (abType == 6) // FailSignalRelaisOutput
            fb = "1"; // FB nr '1' is always Failure-signal block
        else
          fb =  arg.Variables.GetVariable("AbSourceBlock", "AB", arg.BlockNo).ValueStr;

        // Example: mode 13 requested on a standard relay block (type not OUTTYPE_PulseRelay)
        // enters the 12/13 case and is rebuilt as a pulse relay.
        switch (newAbMode) {
           case 0: // FailSignal (NamurAlarm)
               BlockBuilder dtmBlockBuilderAb = new BlockBuilder(arg.Variables, arg.ParameterList);
               // The failure-signal definition takes no source FB. This case writes no mode value;
               // only the flags after the switch touch the mode variables.
               dtmBlockBuilderAb.CreateBlock(arg.BlockNo, new BlockDefFailureSignalAB(),InstanceVariables.InstanceDataStatusTypes.defaultData);
                break;
            case 12: // Relais Pulse
            case 13: // Relais Tendence
                // When the block is already a pulse relay, switching between 12 and 13 keeps the
                // existing block data and only changes the mode.
                if (abType != OUTTYPE_PulseRelay) // relaisPulse-AB
                {
                   dtmBlockBuilderAb = new BlockBuilder(arg.Variables, arg.ParameterList);
                   dtmBlockBuilderAb.CreateBlock(arg.BlockNo, new BlockDefAbRelaisPulse(fb), InstanceVariables.InstanceDataStatusTypes.defaultData);
                }

                // Device and local selections both get the new mode, so that a later
                // RelaisModePostRead copy gives the same value.
                arg.Variables.GetVariable(  "AbRelaisModeSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                arg.Variables.GetVariable(  "AbRelaisModeLocalSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                arg.Variables.GetVariable(  "AbRelaisModeSel",  "AB", arg.BlockNo).SetOfflineChanged();
                arg.Variables.GetVariable(  "AbRelaisModeLocalSel", "AB", arg.BlockNo).SetOfflineChanged();

                // As in NewAbCurrentMode, the AB unit value is recomputed only when the source FB
                // has a scaling unit variable.
                if (arg.Variables.GetVariable("FbScalingUnitSel", "FB", Int32.Parse(fb)) != null)
                {
                    this.ChangeAbUnitValue(arg, Int32.Parse(fb));
                }
                break;
            case 5: // Upper Tendence
            case 6: // Lower Tendence
                // The tendency layout is rebuilt only when the block is not already
                // OUTTYPE_Tendency. The mode is then written to both selections, as for pulse.
                if (abType != OUTTYPE_Tendency) // relaisZeitpunkt-AB
                   {
                       dtmBlockBuilderAb = new BlockBuilder(arg.Variables, arg.ParameterList);
                       dtmBlockBuilderAb.CreateBlock(arg.BlockNo, new BlockDefAbRelaisTendence(fb), InstanceVariables.InstanceDataStatusTypes.defaultData);
                   }

                arg.Variables.GetVariable(  "AbRelaisModeSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                arg.Variables.GetVariable(  "AbRelaisModeLocalSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                arg.Variables.GetVariable(  "AbRelaisModeSel",  "AB", arg.BlockNo).SetOfflineChanged();
                arg.Variables.GetVariable(  "AbRelaisModeLocalSel", "AB", arg.BlockNo).SetOfflineChanged();
                break;
            default:
                // Every remaining mode, including the pump groups 14 to 17, first needs the
                // standard relay layout. The block is rebuilt only when its type is not
                // OUTTYPE_Relay.
                if (abType != OUTTYPE_Relay) // relaisStandard- oder pumpenrelaisAB
                {
                   dtmBlockBuilderAb = new BlockBuilder(arg.Variables, arg.ParameterList);
                   dtmBlockBuilderAb.CreateBlock(arg.BlockNo, new BlockDefAbStandardRelais(fb), InstanceVariables.InstanceDataStatusTypes.defaultData);

                }
                switch (newAbMode) {
                    case 14: // relay 1 group 1
                    case 15: // relay 2 group 2
                    case 16: // relay 3 group 3
                    case 17: // relay 4 group 4
                        // On a device that allows monitoring, a block without an
                        // AbPumpMonitoringActive variable is rebuilt with the monitored pump
                        // definition. Its input is preset to block number plus 3, the same rule as
                        // in PostEditPumpMonitoring. Otherwise the unmonitored pump definition is
                        // built only when no AbRelaisGroup variable exists, so an existing pump
                        // block keeps its data.
                        if (this.PumpMonitoringAllowed(arg) && arg.Variables.GetVariable("AbPumpMonitoringActive", "AB", arg.BlockNo) == null) // matMag matProso
                        {
                           BlockBuilder dtmBlockBuilderPump = new BlockBuilder(arg.Variables, arg.ParameterList);
                           dtmBlockBuilderPump.CreateBlock(arg.BlockNo, new BlockDefAbPumpStRelaisMoni(fb, newAbMode), InstanceVariables.InstanceDataStatusTypes.defaultData);
                           arg.Variables.GetVariable("AbPumpMonitoringInput", "AB", arg.BlockNo).ValueInt = arg.BlockNo + 3;
                        }
                        else
						{
                            if (arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo) == null)
                            {
                                BlockBuilder dtmBlockBuilderPump = new BlockBuilder(arg.Variables, arg.ParameterList);
                                dtmBlockBuilderPump.CreateBlock(arg.BlockNo, new BlockDefAbPumpStRelais(fb, newAbMode), InstanceVariables.InstanceDataStatusTypes.defaultData);
                            }
						}
                        // For pump group modes, the false-signal function is reset to 0 and
                        // flagged.
                        arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", arg.BlockNo).ValueInt = 0;
                        arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", arg.BlockNo).SetOfflineChanged();
                        // Maps the pump mode to a zero-based relay group, which is the mode minus
                        // 14: 14 gives 0, 15 gives 1, 16 gives 2 and 17 gives 3.
                        switch (newAbMode) { //  4-x to 3-x
                            case 14: // pump 1
                              arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo).ValueInt = 0;
                              break;
                            case 15: // pump 2
                              arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo).ValueInt = 1;
                              break;
                            case 16: // pump 3
                              arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo).ValueInt = 2;
                              break;
                            case 17: // pump 4
                              arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo).ValueInt = 3;
                              break;
                        }
                        arg.Variables.GetVariable("AbRelaisGroup", "AB", arg.BlockNo).SetOfflineChanged();
                        break;
                    default: // standardRelais or AbuPmpMonitoringAB
                        // For a non-pump mode, a block that still carries the pump monitoring
                        // variable is rebuilt from the standard relay definition.
                        if (arg.Variables.GetVariable("AbPumpMonitoringActive", "AB", arg.BlockNo) != null) // AbuPmpMonitoringAB
                        {
                            BlockBuilder dtmBlockBuilderMon = new BlockBuilder(arg.Variables, arg.ParameterList);
                            dtmBlockBuilderMon.CreateBlock(arg.BlockNo, new BlockDefAbStandardRelais(fb), InstanceVariables.InstanceDataStatusTypes.defaultData);
                        }
                    break;
                }
                // funktioniert der Teil ist gleich bei allen Fällen auf Standard/Switch Leiste, 
                // dennn in den andern Fällen (failABFunction, relaisPulse, relaisTendence) wird mind 
                // eine ergäzte BlockDef erstellt (s.o.)
                arg.Variables.GetVariable( "AbRelaisModeSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                // The local selection mirrors the device selection; both are flagged after the
                // switch.
                arg.Variables.GetVariable( "AbRelaisModeLocalSel", "AB", arg.BlockNo).ValueInt = newAbMode;
                break;

           }
           // This runs for every mode. Both selections are flagged, and each threshold is flagged
           // only if it exists, since not every relay layout has them.
           arg.Variables.GetVariable( "AbRelaisModeSel", "AB", arg.BlockNo).SetOfflineChanged();
           arg.Variables.GetVariable( "AbRelaisModeLocalSel", "AB", arg.BlockNo).SetOfflineChanged();
           InstanceVariable var = arg.Variables.GetVariable("AbLowerThreshold", "AB", arg.BlockNo);
           if (var != null) var.SetOfflineChanged();
           var = arg.Variables.GetVariable("AbUpperThreshold", "AB", arg.BlockNo);
           if (var != null) var.SetOfflineChanged();

           // When the graph pump control display is not visible and PlicscomPageIdSel is 10016,
           // the selection is changed to 10001 and flagged.
           if (!this.DisplayGraphPunpControlVisible(arg) && arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt == 10016)
           {
               arg.Variables.GetVariable( "PlicscomPageIdSel").ValueInt = 10001;
               arg.Variables.GetVariable( "PlicscomPageIdSel").SetOfflineChanged();
           }
           return 0;
    }

    /// <summary>
    /// Maps an EB type code to a block definition: 0 gives the generic definition with the code as
    /// string "0", 4, 2 and 1 give specific definitions, and any other code gives null.
    /// </summary>
    public static object GetNewEbBlock(int ebType)
    {
       switch (ebType) {
            case 0: // Meistertyp
                return new BlockDefEB(ebType.ToString());

            case 4: // HART
                return new BlockDefEbHart();

            case 2: // Strom
                return new BlockDefEbStrom();

            case 1: // Digital
                return new BlockDefEbDigital();

            default:
                return null;
       }
    }

    /// <summary>
    /// FB type 7 gives the difference definition, and types 1, 2, 3, 5, 6 and 8 give the standard
    /// definition with type, source and tag. Type 0 gives the generic definition, and every other
    /// code, including 4, gives null.
    /// </summary>
    public static object GetNewFbBlock(int fbType, int source, string tag)
    {
       switch (fbType) {
            case 7: // Differenz
                return new BlockDefFbDifference(tag);

            case 1:
            case 2:
            case 3:
            case 5:
            case 6:
            case 8:
                return new BlockDefFbStandard(fbType, source, tag);

            case 0:
                return new BlockDefFB(fbType.ToString(), tag);

            default:
                return null;
       }
    }

    /// <summary>
    /// Chooses the AB definition from the output type, converting the FB number to its decimal
    /// string. For relay outputs, modes 14 to 17 give pump definitions, with monitoring only on
    /// device ids 160391 and 161391, the same ids PumpMonitoringAllowed accepts. Any other relay
    /// mode gives the standard relay definition. Types not listed return null.
    /// </summary>
    public static object GetNewAbBlock(int abType, int newAbMode, int fb, DtmContext context)
    {
       string sbFb = fb.ToString();
       switch (abType) {
            case OUTTYPE_Current: // CurrentOutput
                return new BlockDefAbStromStd(sbFb);

            case OUTTYPE_PulseCurrent: // CurrentPulse
                return new BlockDefAbStromPulse(sbFb);

            case 5: // DiscreteOutput
                return new BlockDefAbDis(sbFb);

            case 6: // FailureSignalOut
                return new BlockDefFailureSignalAB();

            case OUTTYPE_Relay: // RelaisOutput
                switch (newAbMode) {
                    case 14: // relay 1 group 1
                    case 15: // relay 2 group 2
                    case 16: // relay 3 group 3
                    case 17: // relay 4 group 4
                        if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391") // matMag matProso
                            return new BlockDefAbPumpStRelaisMoni(sbFb, newAbMode);
                        else
                            return new BlockDefAbPumpStRelais(sbFb, newAbMode);

                    default: // standardRelais or plussMinusRelais
                        return new BlockDefAbStandardRelais(sbFb);
                }

            case OUTTYPE_PulseRelay: // RelaisPulse
                return new BlockDefAbRelaisPulse(sbFb);

            case OUTTYPE_Tendency: // RelaisTendence
                return new BlockDefAbRelaisTendence(sbFb);

       }

       return null;
    }

    public static object GetNewCbBlock(int cb)
    {
        // The CB number is passed to the definition as a decimal string, for example 2 becomes
        // "2".
        string sbCb = cb.ToString();
        return new BlockDefCB(sbCb);
    }

    public static object GetNewTbBlock(string trendMaxMemory)
    {
        return new BlockDefTB(trendMaxMemory);
    }

    public static object GetNewPbBlock(int pb)
    {
        // The PB number is passed as a decimal string, the same way as for CB.
        string sbPb = pb.ToString();
        return new BlockDefPB(sbPb);
    }

   /// <summary>
   /// Device 160662 returns at once without changes. When the decimal point is not enabled for this
   /// PB, the scaling format of its source FB is copied into PbDecimalPointWord, provided the
   /// source is not 0 and has that variable. Afterwards, on devices 160391 and 161391, value
   /// selection 19 forces 0 decimal places.
   /// </summary>
   [DtmFunction("Bei Auswahl 'Skaliert' wird die Anzahl Nachkommastellen des FB verwendet")]
   [UsedVariables("")]
    public void PbValueSelectionChanged(DtmMethodArgument arg)
    {
        int fb;
        InstanceVariable var;

        // Firmware-limitation
        if (arg.Context.DeviceTypeId == "160662") // matMag2130
           return;

        if (! this.PbDecimalPointEnabled(arg))
        {
            fb = arg.Variables.GetVariable("PbSourceBlock", "PB", arg.BlockNo).ValueInt;
            // A source block of 0 means no FB is assigned, so there is nothing to copy.
            if (fb != 0)
            {
                var = arg.Variables.GetVariable("FbScalingFormat", "FB", fb);
                if (var != null)
                {
                    arg.Variables.GetVariable( "PbDecimalPointWord", "PB", arg.BlockNo).ValueInt = var.ValueInt;
                    arg.Variables.GetVariable( "PbDecimalPointWord", "PB", arg.BlockNo).SetOfflineChanged();
                }
            }
        }

        // Firmware-limitation
        if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391") // matMag matProso
          // 19 = Temperatur Meldung  zugehöriger FbVal ist nicht nachkommafähig wegen DIS-Meldung
          if (arg.Variables.GetVariable("PbValueSel", "PB", arg.BlockNo).ValueInt == 19)
          {
              // This runs after the copy above, so for selection 19 the final value is 0 even if a
              // format was copied.
              arg.Variables.GetVariable( "PbDecimalPointWord", "PB", arg.BlockNo).ValueInt = 0;
              arg.Variables.GetVariable( "PbDecimalPointWord", "PB", arg.BlockNo).SetOfflineChanged();
          }
    }

    /// <summary>
    /// The two adjustment points (minProzent, minAbgl) and (maxProzent, maxAbgl) define a line,
    /// which is extended to 0 % and 100 %. Example: 20 % maps to 10 and 80 % maps to 50, so the
    /// slope is 40/60 ≈ 0.667. Then minPhys = 10 − 13.33 = −3.33 and maxPhys = −3.33 + 66.67 =
    /// 63.33.
    /// </summary>
    public void NormalizePhysAdjTo100Percent(double minAbgl, double maxAbgl, double minProzent, double maxProzent,
       ref double minPhys, ref double maxPhys)
    {
            // When the percent points lie within 0.001 of each other, the slope is not computed.
            // The physical min and max are copied unchanged, which avoids dividing by a near-zero
            // difference.
            if (Math.Abs(maxProzent - minProzent) > 0.001)
            {
                double nmAbPhys;
                nmAbPhys = ((maxAbgl - minAbgl) / (maxProzent - minProzent));
                minPhys = minAbgl - (nmAbPhys * minProzent);
                maxPhys = minPhys + (100.0 * nmAbPhys);
            }
            else
            {
                minPhys = minAbgl;
                maxPhys = maxAbgl;
            }
    }

    /// <summary>
    /// Chooses a text id by MB type and mode: type 1 with modes 1, 2 and 0, type 2 with modes 1 and
    /// 0, and type 3. Any other combination returns "". For type 2 on sub-device 160662, a source
    /// FB whose item number is above 3 uses alternative texts.
    /// </summary>
    public virtual string GetMbBaText(int mbMode, int mbType,
              int mbNo, InstanceVariables variables,
              TextProvider texte, string subDevTypeId)
    {
         string mbrmt = "";
            if (mbType == 1) // zeit
            {
                if (mbMode == 1) // zeitintervall
                    mbrmt = texte.Text("6436");
                else if (mbMode == 2) // wochentag in Verbindung mit Intervall
                    mbrmt = texte.Text("6436");
                else if (mbMode == 0) // zeitpunkt, altes Fileformat (bis SW 03.01.08.52) seit 03.01.08.53 nur noch MODE_TTIM (0) gültig
                    mbrmt = texte.Text("6303");
            }

            if (mbType == 2) // wert
            {
                // The source FB block number is converted to its item number for this device
                // before it is compared with 3.
                int mbSource = variables.GetVariable("MbSourceBlock", "MB", mbNo).ValueInt;
                int itemNo = this.ItemNoFromBlockNo(mbSource, "FB", subDevTypeId);
                 if (mbMode == 1) // Darüber
                   if ((subDevTypeId == "160662") && (itemNo > 3))  // bei mat2130-Floating-FB nachkommafähig
                      mbrmt = texte.Text("7334");
                   else
                      mbrmt = texte.Text("6305");

                 if (mbMode == 0) // Darunter
                   if ((subDevTypeId == "160662") && (itemNo > 3))  // bei mat2130-Floating-FB nachkommafähig
                       mbrmt = texte.Text("7335");
                   else
                       mbrmt = texte.Text("6306");
            }

            if (mbType == 3) // Alarm
              mbrmt = texte.Text("6264");

            return mbrmt;
    }

    /// <summary>
    /// Turns the MB hysteresis percentage into a physical amount: span / 100 × hysteresis,
    /// formatted with the FB format and unit and prefixed by the percent text. Selections 0 and 10
    /// use the span of the adjustment range after normalizing it to 0–100 %; selection 3 uses
    /// FbScalingMax − FbScalingMin. Other selections give "". Example: a normalized range from
    /// −3.33 to 63.33 has a span of 66.67, so a hysteresis of 3 gives 2.0.
    /// </summary>
    public virtual string GetMbHystBezug(int MbNo,  InstanceVariables variables,
                   TextProvider texte)
    {
            string result = "";
            double minPhys = 0.0;
            double maxPhys = 0.0;
            string strFbUnit = texte.Text("6098"); // %
            string strFbUnitText = "";
            int fb_format;

			int mbSource =  variables.GetVariable("MbSourceBlock", "MB", MbNo).ValueInt;
            switch (variables.GetVariable("MbValueSel", "MB", MbNo).ValueInt) {
                case 0: // Adjust
                case 10: // Min-max
                   fb_format = variables.GetVariable("FbAdjustFormat", "FB", mbSource).ValueInt;
                    strFbUnitText = DtmMethodsBase.UnitString(variables.GetVariable("FbUnitSel", "FB", mbSource).ValueInt, "VVO2");
                    // Normalizing first makes the span refer to the full 0–100 % range instead of
                    // the two adjustment points.
                    NormalizePhysAdjTo100Percent(
                                variables.GetVariable("FbAdjustMinPhysical", "FB", mbSource).ValueDbl,
                                variables.GetVariable("FbAdjustMaxPhysical", "FB", mbSource).ValueDbl,
                                variables.GetVariable("FbAdjustMinPercent", "FB", mbSource).ValueDbl,
                                variables.GetVariable("FbAdjustMaxPercent", "FB", mbSource).ValueDbl,
                                ref minPhys,
                                ref maxPhys);
                    result = strFbUnit + "   " +
                            DocumentationUtil.FormattedValue(Math.Abs(minPhys - maxPhys) / 100 * variables.GetVariable("MbHysteresis", "MB", MbNo).ValueDbl, fb_format) +
                            " " + strFbUnitText;
                    break;
                case 3: // Skaliert
                    fb_format = variables.GetVariable("FbScalingFormat", "FB", mbSource).ValueInt;
                    strFbUnitText = DtmMethodsBase.UnitString(variables.GetVariable("FbScalingUnitSel", "FB", mbSource).ValueInt, "VVO2");
                    result = strFbUnit + "   " +
                            DocumentationUtil.FormattedValue((variables.GetVariable("FbScalingMax", "FB", mbSource).ValueDbl - variables.GetVariable("FbScalingMin", "FB", mbSource).ValueDbl) / 100 * variables.GetVariable("MbHysteresis", "MB", MbNo).ValueDbl, fb_format) +
                            " " + strFbUnitText;
                    break;
            }

            return result;
    }

    public string GetMbZeitText(int MbNo, InstanceVariables variables,
                   TextProvider texte, bool showDays)
    {
            string text = "";
            int weekday;
            int hour;
            int min;
            int sec;
            double interval;
            string strWeekday = "";


            // Builds the time text by mode: 1 gives the interval in hours, 2 gives a weekday list
            // with an interval and an optional time window, and 0 gives the trigger time with
            // weekdays. Any other mode gives "".
            switch (variables.GetVariable("MbModeSel", "MB", MbNo).ValueInt)
            {
                case 1: // Zeitintervall
                    interval = variables.GetVariable("MbInterval", "MB", MbNo).ValueInt;
                    // The interval in seconds is divided by 3600 and truncated, so 5400 gives 1
                    // hour.
                    text = texte.Text("6274", ((int) (interval / 3600)).ToString());
                    // only hours
                    break;
                case 2: // Wochentag mit Zeiteinschränkung, reservierte items
                    weekday = variables.GetVariable("MbWeekday", "MB", MbNo).ValueInt;
                    // get selected weekdays
                    if (weekday == 127)
                        strWeekday = texte.Text("6445") + ",";
                    else
                    {
                        int mask = 1;
                        // Days are read bit by bit from the lowest: masks 1, 2, 4 up to 64.
                        // Example: weekday 5 matches masks 1 and 4, giving two short names, each
                        // followed by a comma.
                        for (int day = 1; day <= 7; day++)
                        {
                            if ((weekday & mask) == mask)
                                strWeekday = strWeekday + this.GetWeekdayText(mask, true, texte) + ",";
                            mask = mask * 2;
                        }
                    }
                    text = strWeekday;
                    // With no day bits set the list stays empty, and the whole text for mode 2
                    // becomes "".
                    if (strWeekday != "") // selected weekdays
                    {
                          interval = variables.GetVariable("MbInterval", "MB", MbNo).ValueDbl;
                          int startHour =   variables.GetVariable("MbStartTimeH", "MB", MbNo).ValueInt;
                          int startMin =    variables.GetVariable("MbStartTimeM", "MB", MbNo).ValueInt;
                          int stopHour =    variables.GetVariable("MbStopTimeH", "MB", MbNo).ValueInt;
                          int stopMin =     variables.GetVariable("MbStopTimeM", "MB", MbNo).ValueInt;
                          // not limited
                          if ((startHour == 0) && (startMin == 0) && (stopHour == 23) && (stopMin == 59))
                          {
                              if ((int)interval < 3600) // _<1h
                                  text = text + " " + texte.Text("6443") + " " + texte.Text("dev1_sId_607", ((int)(interval/60)).ToString());  // nur minuten
                              else if ((int)interval == 86400) // 24h
                                  text = text + " " + texte.Text("6274", ((int)(interval / 3600)).ToString()); // nur stunden
                              else // stunden+minuten
                                  text = text + " " + texte.Text("6443") + " " + texte.Text("6274", ((int)(interval / 3600)).ToString()); // nur stunden
                          }
                          else // limited
                          {
                              // Start and stop are formatted as two-digit HH:MM, for example 6 and
                              // 5 give "06:05".
                              string MbBereich = texte.Text("6446",                 // time range
                                  startHour.ToString("00") + ":" + startMin.ToString("00"),
                                  stopHour.ToString("00") + ":" + stopMin.ToString("00"));

                              text = text + " " + MbBereich + " ";  // alles bereitstellen
                              if ((int)interval < 3600) // _<1h
                                  text = text + " " + texte.Text("dev1_sId_607", ((int)(interval/60)).ToString());  // nur minuten
                              else
                                  text = text + " " + texte.Text("6274", ((int)(interval / 3600)).ToString()); // nur stunden

                          }
                    }
                    else
                        text = "";
                    break;
                case 0: // Zeitpunkt
                    weekday = variables.GetVariable("MbWeekday", "MB", MbNo).ValueInt;
                    hour =    variables.GetVariable("MbTriggerTimeH", "MB", MbNo).ValueInt;
                    min =     variables.GetVariable("MbTriggerTimeM", "MB", MbNo).ValueInt;
                    sec =     variables.GetVariable("MbTriggerTimeS", "MB", MbNo).ValueInt;

                    // get selected weekdays
                    if (showDays)
                    {

                     // The chosen texts contain "#", which is replaced with the trigger time
                     // below. When showDays is false, only the time text is used.
                     if (weekday == 127)
                        strWeekday = texte.Text("6327", "#"); //, alle Wochentage #:##
                    else
                    {
                        int mask = 1;
                        for (int day = 1; day <= 7; day++)
                        {
                            if ((weekday & mask) == mask)
                                strWeekday = strWeekday + this.GetWeekdayText(mask, true, texte) + ",";
                            mask = mask * 2;
                        }
                        strWeekday = strWeekday + " " + texte.Text("6275", "#");  // , #:##
                    }
                    }
                    else
                        strWeekday = " " + texte.Text("6275", "#");  // union of dgewo and mat's text list (matMag: 'jeweils')

                    // The hour is not padded and the minutes are always two digits, so 7 and 5
                    // give "7:05". Seconds are read but not shown.
                    string strTime = hour.ToString() + ":" + min.ToString("00");

                    // Every "#" in the weekday text is replaced with the formatted time.
                    text = strWeekday.Replace("#", strTime);
                    break;
                default:
                    text = "";
                    break;
            }

            return text;
    }

    public string GetWeekdayText(int mbWeekday, bool shortName, TextProvider texte)
    {
        // die Methode gibt anhand des Parameters (wie Wochentag) einen Text zurueck, der verwendet wird, um einen anderen Text zu erweitern.
        // Hier wird feastgelegt welcher Wert(texteintrag) in dem text eingetragen wird.

        if (shortName)
            // Parameter, der uebergeben wird wird geprueft und der entsprechende
            // Wert zurueckgegeben
        {
            // Only a single-bit mask from 1 to 64 gives a name. Combined masks, other values, or
            // shortName false give "".
            switch (mbWeekday)
            {
                case 1: // 1
                    return texte.Text("166");
                case 2: // 2
                    return texte.Text("167");
                case 4: // 4
                    return texte.Text("168");
                case 8: // 8
                    return texte.Text("169");
                case 16: // 16
                    return texte.Text("170");
                case 32: // 32
                    return texte.Text("171");
                case 64: // 64
                    return texte.Text("172");
            }
        }

        return "";
    }

    public string GetMbFileTypeText(int mbFileType, TextProvider texte)
    {
        // Several codes share one text, for example 1, 2 and 21. Some codes return literal file
        // names, and any code not listed falls back to text "6359".
        switch (mbFileType)
        {
            case 0: return texte.Text("6308");
            case 1: return texte.Text("6265");
            case 2: return texte.Text("6265");
            case 3: return texte.Text("6266");
            case 4: return texte.Text("6266");
            case 5: return texte.Text("6267");
            case 6: return texte.Text("6267");
            case 7: return texte.Text("6268");
            case 8: return texte.Text("6268");
            case 9: return "Visual ZALVAREN";
            case 20: return texte.Text("6411");
            case 21: return texte.Text("6265");
            case 22: return texte.Text("6266");
            case 23: return texte.Text("6267");
            case 24: return texte.Text("6268");
            case 30: return texte.Text("dev1_sId_826");
            case 40: return "WEB-VV";
            case 41: return texte.Text("dev2_sId_51");
            case 100: return texte.Text("6454");
            case 224: return "Debug.log";
            case 225: return "Modem.log";
            case 238: return texte.Text("6461");
            case 240: return "WEB-VV.log";
            case 241: return "SMTP.log"; // "Email-Protokoll"
            case 242: return "POP.log";
        }
        // not used in view
        return texte.Text("6359");
    }

    public bool MbFileTypeHasStatusOption(int mbFileType)
    {

        // Only file types 2, 4, 6, 8 and 13 offer a status option; every other code gives false.
        switch (mbFileType)
        {
            case 2:
            case 4:
            case 6:
            case 8:
            case 13:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each call sets exactly one flag to true and never clears the others, so callers must start
    /// all three at false. Codes 11 and 13 mean SMS, 30, 40 and 41 mean web, and every other code,
    /// listed or not, means email.
    /// </summary>
    public static void MailFileType(int ftype, ref bool isEmail, ref bool isSMS, ref bool isWebVV)
    {
       switch (ftype) {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 100:
                isEmail = true;
                break;

            case 11:
            case 13:
                isSMS = true;
                break;

            case 30:
            case 40:
            case 41:
                isWebVV = true;
                break;

            default:
                isEmail = true;
                break;
        }
    }


    public static BlockDefMB GetNewMbBlock(int MbType, int mbMode)
    {
        // Type 1 picks the definition by mode: 1 gives the old interval definition, 0 the
        // time-point one and 2 the newer interval one. Type 2 gives a value definition, 3 a status
        // definition, 4 value with time point (mode 0) or value with interval, and 0 the generic
        // definition. Unknown types fall back to the status definition.
        switch (MbType) {
           case 1: // Zeit
                if (mbMode == 1) // zeitintervall
                    return new BlockDefMBTimeIntervallOldVersion(); // zeitintervall from 01.08.08.43 to 03.01.08.53
              else if (mbMode == 0) // zeitpunkt
                    return new BlockDefMBTimeTime(); // zeitpunkt 03.01.08.53
              else if (mbMode == 2) // zeitintervall
                    return new BlockDefMBTimeIntervall(); // zeitintervall since 03.01.08.53
              // This is reached only for type 1 with a mode outside 0 to 2, which then falls
              // through to the status definition.
              break;

           case 3: // Status
              return new BlockDefMBStatus();

           case 2: // Wert
              return new BlockDefMBValue(1);

           case 4: // Wert und Zeit
              if (mbMode == 0) // wert und zeitpunkt
                    return new BlockDefMBValueTimeTime();
                 else
              return new BlockDefMBValueTimeIntervall();

           case 0:
               return new BlockDefMB(0, 0);
        }

        return new BlockDefMBStatus();
    }

    public virtual int GetSelectedDisplayValueForMst(
        DtmMethodArgument arg)
    {
       // On device 160662, blocks 1 to 3 read the source of their display AB and subtract (BlockNo
       // − 1) × 4. An offset of 1 gives 2, 2 gives 1, 3 gives 0 and 4 gives 3; any other offset
       // keeps 1. Example: block 2 with source 7 gives 7 − 4 = 3, so the result is 0. Blocks 4 and
       // above give 1000.
       int selectedDisplayValueForMst = 1; // punkt1 is hardcoded default
       int fb = this.BlockNoFromItemNo(arg.BlockNo, "FB", "", arg.Context.DeviceTypeId);
       switch (arg.Context.DeviceTypeId) {
          case "160662": // matMag2130
             int item = this.BlockNoFromItemNo(arg.BlockNo, "AB", "dis", "160662");
             int ab = arg.Variables.GetVariable("AbSourceBlock", "AB", item).ValueInt;
             if (arg.BlockNo < 4) // mat2130 hardcoded-blocks 1-3
                switch (ab - (arg.BlockNo - 1) * 4) {
                   case 1:
                      selectedDisplayValueForMst = 2; // Punkt2;
                      break;
                   case 2:
                      selectedDisplayValueForMst = 1; // Punkt1;
                      break;
                   case 3:
                      selectedDisplayValueForMst = 0; // Punkt0;
                      break;
                   case 4:
                      selectedDisplayValueForMst = 3; // Punkt3;
                      break;
                }
              else
              {
                 selectedDisplayValueForMst = 1000;
              }
              break;
          default: // others use mulitple tmt

             // Other devices search display AB items 1 to MaxMstCount for the first whose source
             // equals the FB mapped from this block number, and return that item's AbValueSel.
             // When nothing matches, the result stays 1.
             for (int item2 = 1; item2 <= arg.Variables.GetVariable("MaxMstCount").ValueInt; item2++) // 3/prdKomp, 4/matGp, 16/mat4100
             {
                 int block = this.BlockNoFromItemNo(item2, "AB", "dis", arg.Context.DeviceTypeId);
                 InstanceVariable var2 = arg.Variables.GetVariable("AbSourceBlock", "AB", block);
                 if ((var2 != null) && (var2.ValueInt == fb))
                 {
                     var2 = arg.Variables.GetVariable("AbValueSel", "AB", block);
                     selectedDisplayValueForMst = var2.ValueInt;
                     break;
                 }
             }
              break;
       }

       return selectedDisplayValueForMst;
    }

    /// <summary>
    /// The fault relay AB number is 13 for device 160391, 9 for 161391 and 1 for any other device.
    /// </summary>
    public int GetPossibleFaultRelaisAb(DtmMethodArgument arg)
    {
        switch (arg.Context.DeviceTypeId) {
            case "160391": // matMag
                return 13;

            case "161391": // matProso
                return 9;

            default: //matsystem1...110
                return 1;
        }
    }

    public int GetStandardFaultRelaisAb(DtmMethodArgument arg)
    {
        return 1;
    }

    /// <summary>
    /// The lower threshold is checked against the upper one. The shared abThresholdValidation
    /// receives the opposite threshold variable, which may be null when the block has none.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("")]
    public bool AbLowerThresholdValidation(DtmMethodArgument arg)
    {
        return this.abThresholdValidation(arg, arg.Variables.GetVariable("AbUpperThreshold", "AB", arg.BlockNo));
    }

    /// <summary>
    /// This mirrors the lower threshold check, passing the lower threshold as the opposite
    /// variable.
    /// </summary>
    [UsedVariables("")]
    [DtmFunction("")]
    public bool AbUpperThresholdValidation(DtmMethodArgument arg)
    {
        return this.abThresholdValidation(arg, arg.Variables.GetVariable("AbLowerThreshold", "AB", arg.BlockNo));
    }
}
}
