/*
 * Supplies the device-method callbacks for relay-output thresholds, pump forced-switching, reset
 * menus, status icons and texts, and communication settings such as the HART scan range, interface
 * type, PPP and IP options and the modem APN. Each method reads and writes shared InstanceVariable
 * values through arg.Variables, keyed by variable id, group ("AB", "FB", "TB") and block number,
 * and marks its changes with SetOfflineChanged, Status or Modified. PostEditScaling and
 * PostEditThreshold both rely on abThresholdValidation, which checks one threshold against a range
 * widened by 10% and against its partner threshold. Several pairs keep a derived variable in step
 * with its source: GetIpOptions splits IpOptions into two flags that the IP post-edits fold back,
 * and SetPppModemApn pulls the APN out of the modem init string that ChangePppModemApn rebuilds.
 * ResetAuswahl produces numeric reset codes that ResetInformationXml later turns into reset XML.
 */
using System; 
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class MetScanPrMethods : DtmMethodsBase 
	{
        /// <summary>
        /// Re-validates both thresholds of every AB block that passes BlockArrayNodeFilter, is a
        /// relay (AbType 1) and uses predefined values (AbValueSel 3). Each threshold is checked
        /// against its partner, and its Status is set to validModified or invalidModified, so both
        /// statuses are refreshed even if only one value changed.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        public void PostEditScaling(DtmMethodArgument arg)
        {
            foreach (Block b in arg.Variables.Groups["AB"].Blocks)
            {				
                // BlockNo is a string on Block and is parsed on each use; a non-numeric block
                // number throws FormatException here.
                if (BlockArrayNodeFilter(int.Parse(b.BlockNo), "AB", "", arg.Variables, arg.BlockNo, arg.Context))
                {
                    InstanceVariable varAbValue = arg.Variables.GetVariable("AbType","AB",int.Parse(b.BlockNo));
                    // AB blocks that have no AbType variable are skipped.
                    if (varAbValue != null)
                    {
                        if (varAbValue.ValueInt == 1 ) // Relais
                        {
                            // Wertwahl: 0 = gesamte Messspanne, 1= ggf. eingestellte Messspanne 2 = 120% der eingestellten Messspanne, 3 = vorgegebene Werte
                            int valueSel = arg.Variables.GetVariable("AbValueSel","AB",int.Parse(b.BlockNo)).ValueInt;

                            if(valueSel == 3)
                            {
                                // Both thresholds are read from the block being iterated, not from
                                // arg.BlockNo.
                                InstanceVariable upper = arg.Variables.GetVariable("AbUpperThreshold","AB",int.Parse(b.BlockNo));
                                InstanceVariable lower = arg.Variables.GetVariable("AbLowerThreshold","AB",int.Parse(b.BlockNo));

                            
                                // A fresh argument carrying this block's number is needed because
                                // abThresholdValidation looks up AbValueSel and AbSourceBlock by
                                // arg.BlockNo, which for the caller may name a different block.
                                DtmMethodArgument dmArg = new DtmMethodArgument(arg.Variables, 
                                                                                arg.Context,
                                                                                arg.Dictionary,
                                                                                int.Parse(b.BlockNo));
                                dmArg.ValueToCheck = lower.ValueStr;
                                // The lower value is valid only if it lies inside the widened
                                // range and differs from the upper value.
                                if(abThresholdValidation(dmArg,upper) )
                                     lower.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                                else
                                    lower.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

                                // A second argument is built for the upper check, so its
                                // ValueToCheck and any OutParameter are kept apart from the lower
                                // check.
                                dmArg = new DtmMethodArgument(arg.Variables, 
                                    arg.Context,
                                    arg.Dictionary,
                                    int.Parse(b.BlockNo));
                                dmArg.ValueToCheck = upper.ValueStr;
                                if(abThresholdValidation(dmArg,lower) )
                                    upper.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                                else
                                    upper.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                            }
                        }
                    }
                }
            }				
        }

        /// <summary>
        /// Returns true when arg.ValueToCheck lies in the allowed range and differs from the
        /// partner threshold's ValueDbl; on failure it writes a range message to arg.OutParameter.
        /// With AbValueSel 3 the range comes from the FB block named by AbSourceBlock; otherwise it
        /// falls back to the defaults. Example with defaults: 110 and -110 are swapped to
        /// -110..110, widened by 22 to -132..132, so 150 fails and 100 passes unless the partner is
        /// also 100.
        /// </summary>
        private bool abThresholdValidation(DtmMethodArgument arg, InstanceVariable var)
        {		 
            // The defaults start inverted on purpose; the swap below turns them into -110..110.
            double errorMin = 110;
            double errorMax = -110;

            int valueSel = arg.Variables.GetVariable("AbValueSel","AB", arg.BlockNo).ValueInt; // Wertwahl: 0 = gesamte Messspanne, 1= ggf. eingestellte Messspanne 2 = 120% der eingestellten Messspanne, 3 = vorgegebene Werte
            double val = DoubleParse(arg.ValueToCheck);
            if (valueSel==3)
            {
                // AbSourceBlock holds the FB block number whose scaling limits bound this output.
                int sourceBlockNo = arg.Variables.GetVariable("AbSourceBlock", "AB", arg.BlockNo).ValueInt;
                InstanceVariable fbGrenzeMax = arg.Variables.GetVariable("FbScalingMax", "FB", sourceBlockNo);
                // A missing FbScalingMax or FbScalingMin keeps its default, so a range can mix one
                // scaled limit with one default.
                if (fbGrenzeMax!=null) errorMax = fbGrenzeMax.ValueDbl;
                InstanceVariable fbGrenzeMin = arg.Variables.GetVariable("FbScalingMin", "FB", sourceBlockNo);
                if (fbGrenzeMin!=null) errorMin = fbGrenzeMin.ValueDbl;
            }

            // The swap allows inverted scaling, where FbScalingMin is larger than FbScalingMax,
            // e.g. min 100 and max 0 become 0..100.
            if (errorMin>errorMax) 
            {
                double tmp = errorMin;
                errorMin = errorMax;
                errorMax = tmp;
            }
            // Widens the range by a tenth of its span on each side: 0..100 gives erweitern 10 and
            // an allowed range of -10..110.
            double erweitern=(errorMax-errorMin)/10;
            errorMax += erweitern;
            errorMin -= erweitern;

            if (val>errorMax)
            {
                // The message uses double.ToString() with the current culture, e.g. "-10...110",
                // formatted into dictionary text "anna_sId_31".
                arg.OutParameter = arg.Dictionary.Text("anna_sId_31", errorMin.ToString() + "..." + errorMax.ToString());
                return false;
            }
            else if (val<errorMin)
            {
                arg.OutParameter = arg.Dictionary.Text("anna_sId_31", errorMin.ToString() + "..." + errorMax.ToString());
                return false;
            }
            else if (val == var.ValueDbl)
            {
                arg.OutParameter = arg.Dictionary.Text("anna_sId_31", errorMin.ToString() + "..." + errorMax.ToString());
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// Re-checks the threshold passed in, which the two wrappers pass as the partner of the
        /// edited one, and only when it is currently invalidModified. Example: after
        /// AbLowerThreshold is edited, AbUpperThreshold is validated against the new lower value
        /// and is flagged offline-changed if it now passes. The caller's arg is reused, so its
        /// ValueToCheck is overwritten and its OutParameter may be set.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        public void PostEditThreshold(DtmMethodArgument arg, InstanceVariable var )
        {
            if (var.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            {
                // Uses arg.BlockNo, not a loop over blocks, so only the edited block is touched.
                arg.ValueToCheck = var.ValueStr;
                // Any id other than "AbUpperThreshold" is treated as the lower threshold, so the
                // partner chosen is the upper one.
                InstanceVariable other = arg.Variables.GetVariable(var.ID == "AbUpperThreshold" ? "AbLowerThreshold" : "AbUpperThreshold", "AB", arg.BlockNo);
                // A failed check leaves the status at invalidModified; only a pass changes it.
                if ( abThresholdValidation(arg,other) )
                    var.SetOfflineChanged();
            }
        }

		/// <summary>
		/// Post-edit of the lower threshold passes the upper one, so PostEditThreshold clears a
		/// stale invalid state on the partner.
		/// </summary>
		[UsedVariables("")]
		[DtmFunction("")]
		public void PostEditAbLowerThreshold(DtmMethodArgument arg)
        {        
            PostEditThreshold(arg, arg.Variables.GetVariable("AbUpperThreshold", "AB", arg.BlockNo));
        }
        
        /// <summary>
        /// Mirror of PostEditAbLowerThreshold: editing the upper threshold re-validates the lower
        /// one.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        public void PostEditAbUpperThreshold(DtmMethodArgument arg)
        {          
            PostEditThreshold(arg, arg.Variables.GetVariable("AbLowerThreshold", "AB", arg.BlockNo));        
        }

        /// <summary>
        /// Returns a format number for the threshold fields: 2 by default, FbScalingFormat of the
        /// source FB block when AbValueSel is 3, and 1 whenever AbUnitSel is "39". That last test
        /// comes after the others and overrides both.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("")]
        public int AbThresholdFormatInfo(DtmMethodArgument arg)
        {
            int format = 2;
            if(arg.Variables.GetVariable("AbValueSel","AB", arg.BlockNo).ValueInt == 3) 
            {
                int sourceBlockNo = arg.Variables.GetVariable("AbSourceBlock", "AB", arg.BlockNo).ValueInt;
                format = arg.Variables.GetVariable("FbScalingFormat", "FB", sourceBlockNo).ValueInt;
            }

            // AbUnitSel is compared as a string here, not as ValueInt.
            if(arg.Variables.GetVariable("AbUnitSel","AB", arg.BlockNo).ValueStr == "39")
                format = 1;
            return format;
        }

        /// <summary>
        /// After reading, derives the AbPumpSwitchingForce flag of each relay from its time: a
        /// nonzero AbPumpSwitchingForceTime gives 1, zero gives 0. Relay item numbers
        /// 1..MaxRelaisCount are mapped to AB block numbers with BlockNoFromItemNo for this device
        /// type, and relays without a time variable are skipped.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("AbPumpSwitchingForceTime,AbPumpSwitchingForce")]
        public void PostReadAbPumpSwitchingForceTime(DtmMethodArgument arg)
        {
            if (IsCompatibleVersion("S", arg.Variables))
            {
                for (int i = 1; i <= arg.Variables.GetVariable("MaxRelaisCount").ValueInt; i++)
                {
                    int blockNo = BlockNoFromItemNo(i, "AB", "relais", arg.Context.DeviceTypeId);
                    InstanceVariable varZwangsschaltungTime = arg.Variables.GetVariable("AbPumpSwitchingForceTime", "AB", blockNo);
                    if (varZwangsschaltungTime != null)
                    {
                        if (varZwangsschaltungTime.ValueDbl != 0)
                            arg.Variables.GetVariable("AbPumpSwitchingForce", "AB", blockNo).ValueInt = 1;
                        else
                            arg.Variables.GetVariable("AbPumpSwitchingForce", "AB", blockNo).ValueInt = 0;        
                    }
                }
            }
        }
    

        /// <summary>
        /// Reverse of PostReadAbPumpSwitchingForceTime: switching the flag off writes time 0,
        /// switching it on writes 3600, and the time is flagged offline-changed. Only AB blocks 8
        /// to 11 are handled. A time of 3600 makes the next PostRead set the flag back to 1, so
        /// flag and time stay consistent.
        /// </summary>
        [UsedVariables("AbPumpSwitchingForceTime,AbPumpSwitchingForce")]
        [DtmFunction("")]
        public void PostEditAbPumpSwitchingForce(DtmMethodArgument arg)
        {
            if(IsCompatibleVersion("S", arg.Variables))
            {
                if(arg.BlockNo >= 8 && arg.BlockNo <= 11)
                {
                    InstanceVariable var = arg.Variables.GetVariable("AbPumpSwitchingForce", "AB", arg.BlockNo);
                    if (var != null)
                    {
                        if(var.ValueInt == 0)
                        {
                            arg.Variables.GetVariable("AbPumpSwitchingForceTime", "AB", arg.BlockNo).ValueInt = 0;
                            arg.Variables.GetVariable("AbPumpSwitchingForceTime", "AB", arg.BlockNo).SetOfflineChanged();
                        }
                        else
                        {
                            arg.Variables.GetVariable("AbPumpSwitchingForceTime", "AB", arg.BlockNo).ValueInt = 3600;
                            arg.Variables.GetVariable("AbPumpSwitchingForceTime", "AB", arg.BlockNo).SetOfflineChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns only a dictionary lookup by key and reads no variables.
        /// </summary>
        [DtmFunction("Text 'Stunden' als Unit anzeigen")]
        [UsedVariables("")]
        public string UnitHourString(DtmMethodArgument arg)
        {
            return arg.Dictionary.Text("6434"); // Stunden 6434
        }

        /// <summary>
        /// Returns true when FbScalingUnitSel of arg.BlockNo matches an entry in a unit list chosen
        /// by firmware compatibility. The list for version "O" contains every entry of the shorter
        /// list plus more, so newer devices accept a superset of units.
        /// </summary>
        [DtmFunction("Durchflusseinheit als Skalierungseinheit ausgewählt?")]
        [UsedVariables("")]
        public bool IsScalingUnitFlow(DtmMethodArgument arg)
        {
            bool erg = false;
            // The empty array is replaced in both branches before use.
            int[] flows = new int[0];
            if(IsCompatibleVersion("O", arg.Variables))
                flows = new int[]{24,17,138,25,28,131,19,29,80,81,82,83
                                    ,22,16,136,235,23,26,15,130,27,132,133,134,135,137,18,30,31
                                    ,70 //10 % Balken
                                    ,71
                                    ,72  // Impulse
                                    ,73 // %
                                    ,74 // Hz
                                    ,75 // °C
                                    ,76  // abweichend von MET, um Normkonform zu bleiben
                                    ,84 // Ohm
                                    ,85 // mV
                                    ,86 // mA
                                    ,87 // dBm
                                    ,88
                                    ,77 // Bar
                                    ,78 // PSI
                                    ,79 // MPa
                                    };
            else
                flows = new int[]{24,17,138,28,131,19,80,81,82,22,16,136,26,15,130
                                    ,73
                                    ,74
                                    ,75
                                    };

            // There is no early exit: the result is true if any entry matches, and duplicate
            // entries would not change it.
            for(int i = 0; i < flows.Length; i++)
            {
                if(arg.Variables.GetVariable("FbScalingUnitSel", "FB", arg.BlockNo).ValueInt == flows[i])
                    erg = true;
            }
            return erg;
        }

        /// <summary>
        /// Turns a reset code from ResetAuswahl into a reset XML element, testing ranges from
        /// highest to lowest. Above 10000 the block is code minus 10000 with blockSel 2, and id 18
        /// for device type "160662" or 4 otherwise, so 10001 becomes block 1. 2100 and up gives id
        /// 21 and 2000 and up gives id 2000 (the totalizer code 2000 becomes block 0). 1500 and up
        /// gives id 1500, and any smaller code is passed through as the id with block 1 and
        /// blockSel 0, e.g. 6 or 23.
        /// </summary>
        public override string ResetInformationXml(string resetType, DtmContext context)
        {
            // A resetType that is not an integer throws here.
            int type = int.Parse(resetType);
            if (type > 10000)
            {
                if (context.DeviceTypeId == "160662")
                    return string.Format(@"<reset id=""{0}"" blockNr=""{1}"" blockSel=""2""/>", 18, type - 10000);  
                else
                    return string.Format(@"<reset id=""{0}"" blockNr=""{1}"" blockSel=""2""/>", 4, type - 10000);
            }
            else if (type >= 2100)
            {
                // This branch must come before the 2000 test: otherwise 2103 would produce id 2000
                // with block 103 instead of id 21 with block 3.
                return string.Format(@"<reset id=""21"" blockNr=""{0}"" blockSel=""3""/>", type - 2100);
            }
            else if (type >= 2000)
            {
                return string.Format(@"<reset id=""{0}"" blockNr=""{1}"" blockSel=""3""/>", 2000, type - 2000);
            }
            else if (type >= 1500)
            {
                return string.Format(@"<reset id=""{0}"" blockNr=""{1}"" blockSel=""3""/>", 1500, type - 1500);
            }
            else
                return string.Format(@"<reset id=""{0}"" blockNr=""1"" blockSel=""0""/>", resetType);
        }
		
        /// <summary>
        /// Builds the reset choices as item values that ResetInformationXml later decodes, with a
        /// device-type-specific part followed by parts shared by all types. A device type not
        /// listed in the switch still gets the relay on-time entries and, for firmware "D", entry
        /// 6. Value 1 heads most lists and is passed through unchanged by ResetInformationXml.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("")]
        public virtual SelectionList ResetAuswahl(DtmMethodArgument arg)
        {	SelectionList list = new SelectionList();

            switch (arg.Context.DeviceTypeId)
            {
                case "160391":
                case "161391":
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("anna_sId_239"))); // abbrechen 239
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("bernd_sId_262", "")));
                    // The totalizer entry 2000 appears only when FB block 1 has FbType 8 and its
                    // totalizer is enabled.
                    if (arg.Variables.GetVariable("FbType", "FB", 1).ValueInt == 8)
                    {
                        if (arg.Variables.GetVariable("FbTotalizerEnabled", "FB", 1).ValueInt == 1)
                            list.Items.Add(new SelctionListItem(2000, arg.Dictionary.Text("anna_sId_357"))); // Totalizer 357
                    }
                    // Adds one entry per AB block with pump monitoring active. The value is based
                    // on the block number, e.g. block 3 gives 2103 and ResetInformationXml returns
                    // block 3. The label shows the item number from ItemNoFromBlockNo instead.
                    for (int i = 1; i <= arg.Variables.GetVariable("MaxAbCount").ValueInt; i++)
                    {
                        InstanceVariable vAbPumpMonitoringActive = arg.Variables.GetVariable("AbPumpMonitoringActive", "AB", i);
                        if (vAbPumpMonitoringActive != null)
                        {
                            if (vAbPumpMonitoringActive.ValueInt == 1)
                            {
                                int itemNo = ItemNoFromBlockNo(i, "AB", arg.Context.DeviceTypeId);
                                list.Items.Add(new SelctionListItem(i + 2100, arg.Dictionary.Text("bernd_sId_263",itemNo.ToString())));
                            }
                        }
                    }
                    break;
                case "160624": // SiL MET
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("anna_sId_239"))); // abbrechen 239
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("bernd_sId_262", "")));
                    break;

                case "160625":
                case "160693":
                case "160662": // peaklevel mit vKenn ab KF-Version X2.20.08
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("anna_sId_239"))); // abbrechen 239
                    // Adds entry i + 10000 for each active measuring point, so point 2 gives 10002
                    // and then blockNr 2 in the XML.
                    for (int i = 1; i <= arg.Variables.GetVariable("MaxMstCount").ValueInt; i++)
                    {
                        // IsMstActive reads the point number from the argument's block number, so
                        // a new argument per point is built.
                        DtmMethodArgument mstarg = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, i);
                        if(IsMstActive(mstarg))
                            list.Items.Add(new SelctionListItem(i + 10000, arg.Dictionary.Text("bernd_sId_262", i.ToString())));
                    }
                    break;
                case "160761": // mPro
                case "160762": // FWP
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("anna_sId_239"))); // abbrechen 239
                    list.Items.Add(new SelctionListItem(23, arg.Dictionary.Text("bernd_sId_419"))); // Schalterkurven 419
                    break;
                case "160770": // Scan'Pro
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("anna_sId_239"))); // abbrechen 239
                    break;
            }
            // This section runs for every device type that has MaxRelaisCount, after the switch.
            if (arg.Variables.GetVariable("MaxRelaisCount") != null)
            {
                int count = arg.Variables.GetVariable("MaxRelaisCount").ValueInt;
                // For SIL devices only relay items 1 and 2 are offered, whatever MaxRelaisCount
                // says.
                if(IsSIL(arg))
                    count=2;
                if (RelaisOnTimeAvailable(arg))
                {
                    for (int i = 1; i <= arg.Variables.GetVariable("MaxAbCount").ValueInt; i++)
                    {
                        InstanceVariable varAbType = arg.Variables.GetVariable("AbType", "AB", i);
                        if (varAbType != null)
                        {
                            // Both relay and tendency outputs get an on-time reset entry.
                            if (varAbType.ValueInt == OUTTYPE_Relay || varAbType.ValueInt == OUTTYPE_Tendency)
                            {
                                // The limit compares the relay item number with count, while the
                                // item value i + 1500 uses the block number, e.g. block 9 gives
                                // 1509.
                                int relNo = ItemNoFromBlockNo(i, "AB", arg.Context.DeviceTypeId);
                                if (relNo <= count)
                                    list.Items.Add(new SelctionListItem(i + 1500, arg.Dictionary.Text("bernd_sId_274", relNo.ToString())));
                            }
                        }
                    }
                }
            }
            // Value 6 falls to the last branch of ResetInformationXml and becomes id "6" with
            // block 1.
            if(IsCompatibleVersion("D", arg.Variables))
                list.Items.Add(new SelctionListItem(6, arg.Dictionary.Text("bernd_sId_264"))); //AO1
                
            return list;
        }
        /// <summary>
        /// Maps a device status number to an icon. An empty string is invisible, 0 is ok and 29 is
        /// temporarily invalid; other numbers are looked up in the warning, error and maintenance
        /// lists in that order, and unlisted numbers are invisible.
        /// </summary>
        [DtmFunction("Namur-Icon für Statusanzeige aus VVO Gerätestatus")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override DtmMethodsBase.StatusIconId GetNamurStatusIconIndex(DtmMethodArgument arg, string statusNo)
        {
            // auf Zusammenfassung der Bilder achten.
            if(statusNo == "")
                return DtmMethodsBase.StatusIconId.unvisible;
            else
            {
                //siehe Dokumentation Statuscodes 1
                int[] warningStats = new int[]{7,11,13,16,17,21,22,26,30,44,52,53,62,86,100,104,110,111,112,113,115,116,125};
                int[] errorStats = new int[]{8,12,14,15,34,35,36,37,40,41,42,43,80}; 
                //siehe Dokumentation Statuscodes 2
                int[] maintenanceStats = new int[]{117}; // info aus MST, nicht weiter gemapped

                // IntParse is applied only after the empty-string case has already returned.
                int stat = DtmMethodsBase.IntParse(statusNo);

                if(stat == 0)
                    return DtmMethodsBase.StatusIconId.ok;
                //Bei Solids-Sonden kann bei zu kleinem AI-Wert und deaktivierter Filterfunktion als Messzeit 0 s eingestellt werden. Hierbei wird temporär (für eine sehr kurze Zeit) ein ungültiger Messwert (sMsgKey = 29) angezeigt.
                else if(stat == 29)
                    return DtmMethodsBase.StatusIconId.temporarilyInvalid;
                else
                {
                    // The three lists share no numbers, so their order only matters if a number is
                    // later added to more than one; the first list then wins.
                    for(int i = 0; i < warningStats.Length; i++)
                    {
                        if(warningStats[i] == stat)
                        {
                            return DtmMethodsBase.StatusIconId.warning;
                        }
                    }

                    for(int i = 0; i < errorStats.Length; i++)
                    {
                        if(errorStats[i] == stat)
                        {
                            return DtmMethodsBase.StatusIconId.error;
                        }
                    }

                    for(int i = 0; i < maintenanceStats.Length; i++)
                    {
                        if(maintenanceStats[i] == stat)
                        {
                            return DtmMethodsBase.StatusIconId.maintenance;
                        }
                    }

                    return DtmMethodsBase.StatusIconId.unvisible;
                }
            }
        }

        
        /// <summary>
        /// Converts a sensor NAMUR number to the MET numbering: 0 becomes 1 and 1 becomes 5, and
        /// every other value passes through unchanged, e.g. 2 stays 2.
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Namur-Index für Statusanzeige aus Mst-Gerätestatus")]
        [UsedVariables("")]
        public int NamurStatusNoToMET(int namurStatusNoSensor) 
        {
            // 0 -> rot; 1 -> gelb; 3 -> grün; 4 -> grau 
            // rot 0; gelb 5; grün 1
            int namurStatusNoMet = 0; // rot
            // The initial value 0 is overwritten by every case, including default.
            switch(namurStatusNoSensor)
            {
                case 0: // grün
                    namurStatusNoMet = 1;
                    break;
                case 1: // gelb
                    namurStatusNoMet = 5;
                    break;
                default:
                    namurStatusNoMet = namurStatusNoSensor;
                    break;
            }
            return namurStatusNoMet;
        }

        /// <summary>
        /// Returns false when a sensor status is worse than the MET level allows, and true
        /// otherwise. For example, MET 0 allows only sensor 0, MET 1 allows 0 and 1, MET 2 rejects
        /// only 3 and 4, MET 3 rejects only 4, and MET 4 accepts all. MET values not listed, such
        /// as 6 or negatives, always give true.
        /// </summary>
        [DtmFunction("Namur-Index für Statusanzeige aus Mst-Gerätestatus")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public bool NamurStatusCompareMet(int namurStatusNoMet, int namurStatusNoSensor) 
        {
            // Ergänzungen im MET: Optik blink bei Wartung und Ablauf Simulation -> siehe PostEditDeviceStatus, BlinkDeviceStatusCaption 
            // 0 rote optik in jedem Fall gültig
            // 1 gelbe optik Fehler und Wartung gültig
            // 2 grün Feler, Wartung und out of spec gültig
            // 3 check grün Feler, Wartung und out of spec gültig
            // 4 grau alle gültig
            bool namurOk = true;
            // For MET 2, 3 and 5 the upper bound "< 5" lets sensor values of 5 and above pass.
            switch(namurStatusNoMet)
            {
                case 0: // rot
                    if(namurStatusNoSensor > 0)
                        namurOk = false;
                    break;
                case 1: // gelb
                    if(namurStatusNoSensor > 1)
                        namurOk = false;
                    break;
                case 2: // grün
                    if(namurStatusNoSensor > 2 && namurStatusNoSensor < 5)
                        namurOk = false;
                    break;
                case 3: // check grün
                    if(namurStatusNoSensor > 3 && namurStatusNoSensor < 5)
                        namurOk = false;
                    break;
                case 4: // grau
                    // alle ok
                    break;
                // MET 5 is what NamurStatusNoToMET produces from sensor 1: sensor 0 and 1 pass, 2
                // to 4 fail, 5 and up pass.
                case 5: // gelb
                    if(namurStatusNoSensor > 1 && namurStatusNoSensor < 5)
                        namurOk = false;
                    break;
            }
            return namurOk;
        }

        /// <summary>
        /// Looks up diagnostic text for a status number: first a specific dictionary key per known
        /// code, then a generic key built from the number. If the lookup result starts with "?",
        /// "E" plus the original status string is returned instead, e.g. "E29".
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Diagnosetexte für Gerätestatus/Messwertstatus")]
        [UsedVariables("")]
        public override string GetStatusText(DtmMethodArgument arg, string statusNo)
        {
            int stat = 0;
            string resultTempTable = "";
            string result = "";
            try 
            {
                // Any parse failure (null, non-numeric or out of range) is swallowed, and stat
                // stays 0.
                stat = int.Parse(statusNo);
            }
            catch {}

            switch(stat)
            {
                case 7:
                    result = arg.Dictionary.Text("28807");
                    break;
                case 8:
                    result = arg.Dictionary.Text("28799");
                    break;
                case 13:
                    result = arg.Dictionary.Text("28813");
                    break;
                case 26:
                    result = arg.Dictionary.Text("bernd_sId_120131_090714");
                    break;
                case 37:
                    result = arg.Dictionary.Text("7837");
                    break;
                // 38 and 39 set no text on purpose, so they fall through to the generic key.
                case 38:
                case 39:
                    break;
                // Codes 40 to 43 share one text.
                case 40:
                case 41:
                case 42:
                case 43:
                    result = arg.Dictionary.Text("3611");
                    break;
                case 52:
                    result = arg.Dictionary.Text("28852");
                    break;
                case 53:
                    result = arg.Dictionary.Text("28853");
                    break;
                case 80:
                    result = arg.Dictionary.Text("bernd_sId_845");
                    break;
                case 86:
                    result = arg.Dictionary.Text("bernd_sId_120131_104918");
                    break;
                case 100:
                    result = arg.Dictionary.Text("28900");
                    break;
                case 104:
                    result = arg.Dictionary.Text("28904");
                    break;
                case 113:
                    result = arg.Dictionary.Text("bernd_sId_846");
                    break;
                case 115:
                    result = arg.Dictionary.Text("bernd_sId_120131_103915");
                    break;
                case 116:
                    result = arg.Dictionary.Text("bernd_sId_120131_104027");
                    break;
                case 117:
                    result = arg.Dictionary.Text("anna_sId_200");
                    break;
                case 125:
                    result = arg.Dictionary.Text("bernd_sId_847");
                    break;
            }

            // This also runs when a specific key returns an empty text, not only for unlisted
            // codes.
            if(result == "")
            {
                // The key is "28" followed by at least three digits: stat 5 gives "28005", 29
                // gives "28029", and 1234 gives "281234".
                resultTempTable = "28" + stat.ToString("000");
                result = arg.Dictionary.Text(resultTempTable);
            }

            // The fallback uses the raw statusNo, so unparsable input yields "E" followed by that
            // input, not "E0".
            if(result.StartsWith("?"))
                result = "E" + statusNo;

            return result;
        }

        /// <summary>
        /// Virtual; in this class visible only when the user role is ServiceAndEngineeringTools.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("")]
        public virtual bool HartRetryCountVisible(DtmMethodArgument arg)
        {
            if(arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The hardware choice is editable only while no device communication is possible.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("Hardwareauswahl darf nur im Offline-Zustand erfolgen")]
        public bool CommunicationHardwareSelEnabled(DtmMethodArgument arg)
        {
            if (arg.Context.CommunicationPossible)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Keeps start &lt;= end by pulling the start down to an end that was edited below it, e.g.
        /// start 5 and new end 3 give start 3. Only the moved start is flagged offline-changed
        /// here.
        /// </summary>
        [UsedVariables("HartScanAddrEnd,HartScanAddrStart")]
        [DtmFunction("PostEdit für HartScanAddrEnd")]
		public void ChangeHartScanAddrEnd(DtmMethodArgument arg)
		{
			if( arg.Variables.GetVariable("HartScanAddrEnd").ValueInt < arg.Variables.GetVariable("HartScanAddrStart").ValueInt )
			{
				arg.Variables.GetVariable("HartScanAddrStart").ValueInt = arg.Variables.GetVariable("HartScanAddrEnd").ValueInt;
                arg.Variables.GetVariable("HartScanAddrStart").SetOfflineChanged();
			}
		}

        /// <summary>
        /// Counterpart of ChangeHartScanAddrEnd: a start edited above the end pushes the end up to
        /// match, e.g. end 4 and new start 7 give end 7.
        /// </summary>
        [UsedVariables("HartScanAddrEnd,HartScanAddrStart")]
        [DtmFunction("PostEdit für HartScanAddrStart")]
		public void ChangeHartScanAddrStart(DtmMethodArgument arg)
		{
			if( arg.Variables.GetVariable("HartScanAddrEnd").ValueInt < arg.Variables.GetVariable("HartScanAddrStart").ValueInt )
			{
				arg.Variables.GetVariable("HartScanAddrEnd").ValueInt = arg.Variables.GetVariable("HartScanAddrStart").ValueInt;
                arg.Variables.GetVariable("HartScanAddrEnd").SetOfflineChanged();
			}
		}
        

        /// <summary>
        /// Only hardware value 8 triggers any change; other selections leave the TB blocks as they
        /// are.
        /// </summary>
        [DtmFunction("PostEdit für Einstellung der Kommunikations-Hardware")]
        [UsedVariables("")]
        public void ChangeCommHardware(DtmMethodArgument arg)
        {
            int hardwareType = arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt;
            // TrendCharnnelAktiv bei HART aus
            if (hardwareType == 8)
            {
                foreach (Block b in arg.Variables.Groups["TB"].Blocks)
                {	
                    foreach (InstanceVariable var in b.Variables)
                    {
                        // Only TrendActive is cleared, and only when it was 1.
                        if (var.ID == "TrendActive" && var.ValueInt == 1)
                            var.ValueInt = 0;
                        // These two lines run for every variable of every TB block, not just
                        // TrendActive, so all TB values lose their modified marker and become
                        // default data.
                        var.Modified = 0;
                        var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                    }
                }
            }				

        }

        /// <summary>
        /// True for hardware 12 or 9; a missing CommunicationHardwareSel gives false.
        /// </summary>
        [UsedVariables("CommunicationHardwareSel")]
        [DtmFunction("Geräte mit Ethernet/RS232 Schnittstelle")]
        public bool IsCommunication(DtmMethodArgument arg)
        {
            bool ergebnis = false;
            InstanceVariable commHw = arg.Variables.GetVariable("CommunicationHardwareSel");
            if (commHw != null)
            {
                if (commHw.ValueInt == 12 || commHw.ValueInt == 9)
                    ergebnis = true;
            }
            return ergebnis; // 12 = Ethernet, 9 = Rs232
        }

        /// <summary>
        /// Starts from the same test as IsCommunication. It also returns true on non-SIL devices
        /// compatible with version "Q" when HartDeactivated exists and is 0, whatever the hardware.
        /// </summary>
        [UsedVariables("CommunicationHardwareSel")]
        [DtmFunction("Geräte mit Ethernet/RS232 Schnittstelle")]
        public bool IsCommunicationHart(DtmMethodArgument arg)
        {
            bool ret = false;
            InstanceVariable commHw = arg.Variables.GetVariable("CommunicationHardwareSel");
            if (commHw.ValueInt == 12 || commHw.ValueInt == 9)
                ret = true;
            if (!IsSIL(arg) && IsCompatibleVersion("Q", arg.Variables))
                if (arg.Variables.GetVariable("HartDeactivated") != null && arg.Variables.GetVariable("HartDeactivated").ValueInt == 0)
                    ret = true;
            return ret;
        }

        /// <summary>
        /// True for every hardware value except 12, including 9 and 8.
        /// </summary>
        [DtmFunction("Geräte mit nicht Ethernet Schnittstelle")]
        [UsedVariables("CommunicationHardwareSel")]
        public bool IsNotEthernetCommunication(DtmMethodArgument arg)
        {
            InstanceVariable commHw = arg.Variables.GetVariable("CommunicationHardwareSel");
            return commHw.ValueInt != 12;
        }

        [UsedVariables("CommunicationHardwareSel")]
        [DtmFunction("Geräte mit Ethernet Schnittstelle")]
        public bool IsEthernetCommunication(DtmMethodArgument arg)
        {
            InstanceVariable commHw = arg.Variables.GetVariable("CommunicationHardwareSel");
            return commHw.ValueInt == 12;
        }

        [DtmFunction("Geräte mit Rs232 Schnittstelle")]
        [UsedVariables("CommunicationHardwareSel")]
        public bool IsRs232Communication(DtmMethodArgument arg)
        {
            InstanceVariable commHw = arg.Variables.GetVariable("CommunicationHardwareSel");
            return commHw.ValueInt == 9;
        }

        /// <summary>
        /// True for Ethernet or for any PPP direction; PPP in turn requires hardware 9.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("Mail Konto sichtbar")]
        public bool MailAccountVisible(DtmMethodArgument arg)
        {
            if (IsEthernetCommunication(arg))
                return true;
            else if (IsPPP(arg))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The nested ifs without braces form one condition: hardware 9, protocol 4 or 5, and
        /// direction 2 or 3 must all hold.
        /// </summary>
        [DtmFunction("PPP Dial In")]
        [UsedVariables("CommunicationHardwareSel")]
        public bool IsPPPDialIn(DtmMethodArgument arg)
        {
            if(arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt == 9)
            if(arg.Variables.GetVariable("Rs232ProtocollSel").ValueInt == 4
                || arg.Variables.GetVariable("Rs232ProtocollSel").ValueInt == 5)
            if ((arg.Variables.GetVariable("PppDirection").ValueInt == 2)
                || (arg.Variables.GetVariable("PppDirection").ValueInt == 3))
                return true;
            return false;
        }

        /// <summary>
        /// Same chain as IsPPPDialIn but with direction 1 or 3, so direction 3 counts as both
        /// dial-in and dial-out.
        /// </summary>
        [UsedVariables("CommunicationHardwareSel")]
        [DtmFunction("PPP Dial Out")]
        public bool IsPPPDialOut(DtmMethodArgument arg)
        {
            if(arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt == 9)
            if(arg.Variables.GetVariable("Rs232ProtocollSel").ValueInt == 4
                || arg.Variables.GetVariable("Rs232ProtocollSel").ValueInt == 5)
                if ((arg.Variables.GetVariable("PppDirection").ValueInt == 1)
                || (arg.Variables.GetVariable("PppDirection").ValueInt == 3))
                return true;
            return false;
        }

        /// <summary>
        /// True for directions 1, 2 and 3 under RS232 protocol 4 or 5.
        /// </summary>
        [DtmFunction("PPP Mode")]
        [UsedVariables("CommunicationHardwareSel")]
        public bool IsPPP(DtmMethodArgument arg)
        {
            return (IsPPPDialOut(arg) || IsPPPDialIn(arg));
        }

        /// <summary>
        /// Manual address entry applies when bit 0 of IpOptions (DHCP) is clear, e.g. IpOptions 2
        /// gives true.
        /// </summary>
        [UsedVariables("IpOptions")]
        [DtmFunction("Manuelle IP-Adressvergabe")]
        public bool ManualIpAddress(DtmMethodArgument arg)
        {
            if ((arg.Variables.GetVariable("IpOptions").ValueInt & 1) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Manual DNS entry applies when bit 1 of IpOptions is clear, independent of bit 0.
        /// </summary>
        [UsedVariables("IpOptions")]
        [DtmFunction("Manuelle DNS Server-Adressvergabe")]
        public bool ManualDnsServerAddress(DtmMethodArgument arg)
        {
            if ((arg.Variables.GetVariable("IpOptions").ValueInt & 2) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits IpOptions into two local flags without shifting, so IpOptionDhcp is 0 or 1 and
        /// IpOptionAutoDns is 0 or 2. For example, IpOptions 3 gives 1 and 2, and IpOptions 2 gives
        /// 0 and 2. Higher bits are not mirrored.
        /// </summary>
        [UsedVariables("IpOptions,IpOptionDhcp,IpOptionAutoDns")]
        [DtmFunction("PostRead für lokale Variable IpOptionDhcp,IpOptionAutoDns")]
        public void GetIpOptions(DtmMethodArgument arg)
        {
            // The local flags are not flagged as changed; they only reflect IpOptions for editing.
            arg.Variables.GetVariable("IpOptionDhcp").ValueInt = arg.Variables.GetVariable("IpOptions").ValueInt & 1;
            arg.Variables.GetVariable("IpOptionAutoDns").ValueInt = arg.Variables.GetVariable("IpOptions").ValueInt & 2;
        }

        /// <summary>
        /// Folds the DHCP flag back into IpOptions and marks only IpOptions as offline-changed.
        /// </summary>
        [UsedVariables("IpOptions")]
        [DtmFunction("PostEdit für IP-Optionen")]
		public void ChangeIpOptionDhcp(DtmMethodArgument arg)
		{
			// Turning DHCP off sets IpOptions to 0, clearing the auto-DNS bit and any higher bits
			// as well, and resets the AutoDns mirror.
			if( arg.Variables.GetVariable("IpOptionDhcp").ValueInt == 0 ) // DHCP aus, ManualIpAddress aus, ManualDnsServerAddress aus
			{
				arg.Variables.GetVariable("IpOptions").ValueInt = 0;
                arg.Variables.GetVariable("IpOptionAutoDns").ValueInt = 0;
			}
            else // DHCP an
            {
                // Turning DHCP on also turns on automatic DNS: 0 becomes 3. The mirror is set to
                // 2, matching the unshifted value GetIpOptions uses.
                arg.Variables.GetVariable("IpOptions").ValueInt |= 1; // DHCP an
                arg.Variables.GetVariable("IpOptions").ValueInt |= 2;
                arg.Variables.GetVariable("IpOptionAutoDns").ValueInt = 2;
            }
            arg.Variables.GetVariable("IpOptions").SetOfflineChanged();
		}

        /// <summary>
        /// Reads the local flag, not IpOptions, so it reflects GetIpOptions or the user's latest
        /// edit.
        /// </summary>
        [DtmFunction("IP-Adresse automatisch beziehen(DHCP)")]
        [UsedVariables("IpOptionDhcp")]
        public bool IsIpOptionDhcp(DtmMethodArgument arg)
        {
            return (arg.Variables.GetVariable("IpOptionDhcp").ValueInt != 0);
        }

        /// <summary>
        /// Changes only bit 1 of IpOptions and leaves DHCP and higher bits alone, e.g. 3 with
        /// AutoDns 0 becomes 1.
        /// </summary>
        [UsedVariables("IpOptions")]
        [DtmFunction("PostEdit für IP-Optionen")]
		public void ChangeIpOptionAutoDns(DtmMethodArgument arg)
		{
			if( arg.Variables.GetVariable("IpOptionAutoDns").ValueInt == 0)
				arg.Variables.GetVariable("IpOptions").ValueInt &= ~2;
			else
				arg.Variables.GetVariable("IpOptions").ValueInt |= 2;
            arg.Variables.GetVariable("IpOptions").SetOfflineChanged();
		}

        /// <summary>
        /// Extracts the APN from the trimmed init string: text after the 16-character prefix
        /// "AT+CGDCONT=1,IP," becomes the APN, so "AT+CGDCONT=1,IP,internet" gives "internet". Any
        /// other init string, "AT" included, gives an empty APN.
        /// </summary>
        [DtmFunction("Pre-Edit für PppModemInitString")]
        [UsedVariables("PppModemInitString,PppModemApn")]
        public void SetPppModemApn(DtmMethodArgument arg)
        {
            string s = arg.Variables.GetVariable("PppModemInitString").ValueStr.Trim();
            if (s == "AT")
                arg.Variables.GetVariable("PppModemApn").ValueStr = "";
            // The prefix test is case-sensitive, so a lowercase init string yields an empty APN.
            if (s.StartsWith("AT+CGDCONT=1,IP,"))
                arg.Variables.GetVariable("PppModemApn").ValueStr = s.Substring(16);
            else
                arg.Variables.GetVariable("PppModemApn").ValueStr = "";
        }

        /// <summary>
        /// Rebuilds the init string from the trimmed APN, the reverse of SetPppModemApn: an empty
        /// APN gives "AT", otherwise the prefix plus the APN.
        /// </summary>
        [UsedVariables("PppModemInitString,PppModemApn")]
        [DtmFunction("Post-Edit für PppModemInitString")]
        public void ChangePppModemApn(DtmMethodArgument arg)
        {
            // Trimming means an APN of only spaces counts as empty.
            string s = arg.Variables.GetVariable("PppModemApn").ValueStr.Trim();
            if (s == "")
            {
                if (arg.Variables.GetVariable("PppModemInitString").ValueStr != "AT")
                {
                    arg.Variables.GetVariable("PppModemInitString").ValueStr = "AT";
                    arg.Variables.GetVariable("PppModemInitString").SetOfflineChanged();
                }
            }
            else
            {
                s = "AT+CGDCONT=1,IP," + s;
                // The init string is written and flagged only when it actually differs, so an
                // unchanged APN leaves it unmarked.
                if (arg.Variables.GetVariable("PppModemInitString").ValueStr != s)
                {
                    arg.Variables.GetVariable("PppModemInitString").ValueStr = s;
                    arg.Variables.GetVariable("PppModemInitString").SetOfflineChanged();
                }
            }
        }

        /// <summary>
        /// Virtual; the APN is editable only when the init string is "AT" or starts with the
        /// CGDCONT prefix, which are the forms the two APN methods can read and rebuild. The
        /// firmware must also be at least the composite version "N" for this device type. Other
        /// custom init strings keep the APN locked, so editing it cannot overwrite them.
        /// </summary>
        [DtmFunction("Enabled für PppModemApn")]
        [UsedVariables("PppModemInitString")]
        public virtual bool PppModemApnEnabled(DtmMethodArgument arg)
        {
            string s = arg.Variables.GetVariable("PppModemInitString").ValueStr.Trim();
            // Both the init string form and the firmware level must hold.
            if ((s == "AT" || s.StartsWith("AT+CGDCONT=1,IP,")) && (arg.Variables.GetVariable("FirmwareVersion").ValueInt >= CompatibleVersion(arg.Context.DeviceTypeId, "N").Composite))
                return true;
            else
                return false;
        }

        /// <summary>
        /// True only for Met6xx devices compatible with version "L" that use Ethernet; every other
        /// measuring type gives false.
        /// </summary>
        public bool IpInfosAvailable(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // The measuring type comes from parsing DeviceTypeId into a ZalvarenSubDeviceId.
            if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
            {
                if (!IsCompatibleVersion("L", arg.Variables))             
                    return false;
                if (!IsEthernetCommunication(arg))
                    return false;
                return true;
            }
            return false;
        }
    }
}
