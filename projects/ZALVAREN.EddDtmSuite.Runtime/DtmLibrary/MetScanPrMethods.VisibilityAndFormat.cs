/*
 * Supplies the device-specific callbacks that the DTM runtime calls for this device family. These
 * are unit, format and measured-value selection lists, show/enable predicates for parameters,
 * range validators for PPP settings, decimal-place lookups and the text for reset questions. Every
 * method reads what it needs from the DtmMethodArgument it is given: Variables for instance data,
 * Context for device type, user and lock state, and Dictionary for texts. None of them keeps state
 * of its own. Most predicates first gate on IsCompatibleVersion with a letter. The relay
 * predicates then look only at AB blocks 8 to 11 and at relay modes 14 to 17. Unit lists are
 * always passed through CheckSiLimited before UnitList turns the codes into labelled items.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    using System;
    using System.Diagnostics;
    using System.Xml;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.Text;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    public partial class MetScanPrMethods : DtmMethodsBase
    {
        /// <summary>
        /// Builds the unit choices for one measured quantity. The switch picks a code array by
        /// messgroesse, and for quantities 0, 1, 2 and 5 a passing version check swaps in a longer
        /// array. The array is then filtered and each remaining code becomes an item whose key is
        /// the code as text. Example: messgroesse 1 on an "O"-compatible device starts from the
        /// seven codes 61, 62, 63, 60, 64, 65, 125; other devices get only 61, 62, 63. Any quantity
        /// not listed (6, 8, 9, negatives, above 10) gives the single code 0.
        /// </summary>
        [UsedFunctions("MetScanPrMethods.IsCompatibleVersion,CheckSiLimited")]
        [DtmFunction(
            "")]
        [UsedVariables("")]
        public override SelectionList SkalierungsMehListe(DtmMethodArgument arg, int messgroesse, string mode)
        {
            SelectionList result = new SelectionList();
            // This starting value never reaches the output, because every switch branch, including
            // default, assigns refListe.
            int[] refListe = new int[] { 0 };

            ZalvarenSubDeviceId interpreter = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            // The version checks run on the instance registered for the context's function
            // namespace, not on this. Because of the `as` cast, that instance must be a
            // MetScanPrMethods, or functions is null when cases 0, 1, 2 and 5 call it.
            MetScanPrMethods functions =
                DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

            switch (messgroesse)
            {
                case 0:
                    if (functions.IsCompatibleVersion("S", arg.Variables))
                    {
                        // With the "S" version, quantity 0 offers three extra codes beyond 57 and
                        // 251.
                        refListe = new int[] { 57, 251, 240, 241, 242 };
                    }
                    else
                    {
                        refListe = new int[] { 57, 251 };
                    }

                    break;
                case 1:
                    if (functions.IsCompatibleVersion("O", arg.Variables))
                    {
                        refListe = new int[] { 61, 62, 63, 60, 64, 65, 125 };
                    }
                    else
                    {
                        refListe = new int[] { 61, 62, 63 };
                    }

                    break;
                case 2:
                    if (functions.IsCompatibleVersion("O", arg.Variables))
                    {
                        // The six codes kept without the "O" version are the first six of this
                        // extended list, in the same order. FbTotalizerUnitList uses the same
                        // split.
                        refListe = new int[] { 41, 236, 43, 113, 40, 112, 46, 42, 111, 124, 110 };
                    }
                    else
                    {
                        refListe = new int[] { 41, 236, 43, 113, 40, 112 };
                    }

                    break;
                case 3:
                    refListe = new int[] { 49, 48, 45, 47, 44 };
                    break;
                case 4:
                    refListe = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13 };
                    break;
                case 5:
                    if (functions.IsCompatibleVersion("O", arg.Variables))
                    {
                        // The "O" list has 44 codes and the fallback 18; the order of the array is
                        // the order shown to the user.
                        refListe = new int[]
                        {
                            24, 17, 138, 25, 28, 131, 19, 29, 80, 81, 82,
                            83, 22, 16, 136, 235, 23, 26, 15, 130, 27, 132,
                            133, 134, 135, 137, 18, 30, 31, 70, 71, 72, 73,
                            74, 75, 76, 84, 85, 86, 87, 88, 77, 78, 79
                        };
                    }
                    else
                    {
                        refListe = new int[]
                        {
                            24, 17, 138, 28, 131, 19, 80, 81, 82,
                            22, 16, 136, 26, 15, 130, 73, 74, 75
                        };
                    }

                    break;
                case 7:
                    refListe = new int[] { 32, 33, 35 };
                    break;
                case 10:
                    refListe = new int[] { 92, 96, 91, 95, 97, 94, 93, 98, 99, 101, 103, 102, 105, 106, 104, 90 };
                    break;
                default:
                    // Code 0 still goes through CheckSiLimited and UnitList, so an unknown
                    // quantity can still yield one item rather than an empty list.
                    refListe = new int[] { 0 };

                    break;

            } // switch Messgroesse

            // Filtering happens after the version choice, so both the short and the long list are
            // subject to it. Only the codes that CheckSiLimited returns become items, in the order
            // it returns them.
            refListe = this.CheckSiLimited(refListe, arg);

            // One UnitList is built for the current device type and reused for every code.
            // FbTotalizerUnitList instead builds it without the device type id.
            UnitList einheit = new UnitList(2, arg.Context.DeviceTypeId);

            // build the return
            for (int j = 0; j < refListe.Length; j++)
            {
                // The item key is the decimal text of the unit code, for example "61", and the
                // label is whatever einheit.Unit returns for that code.
                result.Items.Add(new SelctionListItem(refListe[j].ToString(), einheit.Unit(refListe[j])));
            }

            return result;
        }

        /// <summary>
        /// Fixed list of five totalizer display formats. Key n stands for n digits after the point,
        /// and every pattern keeps nine digit places in total, for example "2" gives "#######.##".
        /// </summary>
        [UsedVariables("")]
        [DtmFunction(
            "Nachkommastellen Summenzähler")]
        public SelectionList FbTotalizerDecimalPointSelList()
        {
            SelectionList result = new SelectionList();

            result.Items.Add(new SelctionListItem("0", "#########"));
            result.Items.Add(new SelctionListItem("1", "########.#"));
            result.Items.Add(new SelctionListItem("2", "#######.##"));
            result.Items.Add(new SelctionListItem("3", "######.###"));
            result.Items.Add(new SelctionListItem("4", "#####.####"));

            return result;
        }

        /// <summary>
        /// Totalizer unit choices. The "O" list is the 11 extended codes of SkalierungsMehListe
        /// quantity 2 followed by the 7 extended codes of quantity 1, 18 in all. Otherwise only the
        /// 6 basic quantity-2 codes are used. The list then goes through CheckSiLimited like the
        /// scaling list.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction(
            "Totalizer Einheiten")]
        public SelectionList FbTotalizerUnitList(DtmMethodArgument arg)
        {
            SelectionList result = new SelectionList();
            int[] refListe;

            if (this.IsCompatibleVersion("O", arg.Variables))
            {
                refListe = new int[]
                {
                    41, 236, 43, 113, 40, 112, 46, 42, 111,
                    124, 110, 61, 62, 63, 60, 64, 65, 125
                };
            }
            else
            {
                refListe = new int[] { 41, 236, 43, 113, 40, 112 };
            }

            refListe = this.CheckSiLimited(refListe, arg);

            for (int i = 0; i < refListe.Length; i++)
            {
                // A new UnitList is created for each code and without the device type id, unlike
                // SkalierungsMehListe, which passes arg.Context.DeviceTypeId.
                UnitList einheit = new UnitList(2);
                result.Items.Add(new SelctionListItem(refListe[i].ToString(), einheit.Unit(refListe[i])));
            }

            return result;
        }

        /// <summary>
        /// Maps a scaling unit code to the totalizer unit it sums into by grouping related codes
        /// onto one target. Example: 17, 24 and 138 all give 41, and 235 gives 40. Every non-zero
        /// result is one of the 18 codes of the extended FbTotalizerUnitList. A code not listed
        /// here, for example 46, returns 0.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction(
            "Totalizer Einheiten")]
        public int ChangeTotalizerUnit(int skalUnit)
        {
            int unitTot;
            switch (skalUnit)
            {
                case 17:
                case 24:
                case 41:
                case 138:
                    unitTot = 41;
                    break;
                case 19:
                case 28:
                case 29:
                case 43:
                case 131:
                    unitTot = 43;
                    break;
                case 16:
                case 22:
                case 23:
                case 31:
                case 40:
                case 42:
                case 136:
                case 235:
                    unitTot = 40;
                    break;
                case 15:
                case 26:
                case 27:
                case 112:
                case 130:
                    unitTot = 112;
                    break;
                case 61:
                case 73:
                case 74:
                case 75:
                case 76:
                    unitTot = 61;
                    break;
                case 63:
                case 80:
                case 81:
                case 82:
                case 83:
                    unitTot = 63;
                    break;
                case 62:
                case 77:
                case 78:
                case 79:
                    unitTot = 62;
                    break;
                case 64:
                case 84:
                case 85:
                case 86:
                    unitTot = 64;
                    break;
                case 65:
                case 87:
                case 88:
                    unitTot = 65;
                    break;
                // These four codes are their own totalizer unit and are returned unchanged, for
                // example 125 returns 125.
                case 60:
                case 113:
                case 125:
                case 236:
                    unitTot = skalUnit;
                    break;
                default:
                    unitTot = 0;
                    break;
            }

            return unitTot;
        }

        /// <summary>
        /// Measured-value choices for the process control system output. Device type "160662" gets
        /// an empty list; its choices come from PbValueSelectionC62List. All other types get values
        /// 0 to 3 with dictionary texts.
        /// </summary>
        [DtmFunction(
            "Messwertauswahl PLS")]
        public SelectionList PbValueSelectionList(DtmMethodArgument arg)
        {
            SelectionList result = new SelectionList();

            if (arg.Context.DeviceTypeId == "160662")
            {
                // do nothing
            }
            else
            {
                result.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("3804")));
                result.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("9")));
                result.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("11")));
                result.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("10")));

                // only for Totalizer Values
                if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391")
                {
                    if (arg.Variables.GetVariable("FbType", "FB", 1).ValueInt == 8 &&
                        arg.Variables.GetVariable("FbTotalizerEnabled", "FB", 1).ValueInt == 1)
                    {
                        result.Items.Add(new SelctionListItem(19, arg.Dictionary.Text("userA_sId_55")));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counterpart of PbValueSelectionList for device type "160662" only; every other type gets
        /// an empty list. The item values are derived from the FB block that the current PB block
        /// takes as its source, not fixed at 0 to 3.
        /// </summary>
        [DtmFunction(
            "Messwertauswahl PLS für C62")]
        public SelectionList PbValueSelectionC62List(DtmMethodArgument arg)
        {
            SelectionList result = new SelectionList();

            // only C62
            if (arg.Context.DeviceTypeId == "160662")
            {
                // PbSourceBlock is read from the PB block given by arg.BlockNo, so the list
                // differs per PB block.
                int pbSourceBlockNo =
                    arg.Variables.GetVariable("PbSourceBlock", "PB", arg.BlockNo).ValueInt;

                // The source block is turned into an FB item number and back into a block number.
                // The values offered are based on the number BlockNoFromItemNo returns, not on
                // PbSourceBlock directly.
                int itemNo = this.ItemNoFromBlockNo(pbSourceBlockNo, "FB", "160662");
                int blockNo = this.BlockNoFromItemNo(itemNo, "FB", "", "160662");
                // Below 13, the block gets four values offset from blockNo, using the same four
                // texts as PbValueSelectionList. Example: blockNo 5 gives 7 for text "3804", 6 for
                // "9", 5 for "11" and 8 for "10". From 13 upward only blockNo itself is offered,
                // with text "3804".
                if (blockNo < 13)
                {
                    result.Items.Add(new SelctionListItem(blockNo + 2, arg.Dictionary.Text("3804")));
                    result.Items.Add(new SelctionListItem(blockNo + 1, arg.Dictionary.Text("9")));
                    result.Items.Add(new SelctionListItem(blockNo, arg.Dictionary.Text("11")));
                    result.Items.Add(new SelctionListItem(blockNo + 3, arg.Dictionary.Text("10")));
                }
                else
                {
                    result.Items.Add(new SelctionListItem(blockNo, arg.Dictionary.Text("3804")));
                }
            }

            return result;
        }

        /// <summary>
        /// Fixed list of five decimal formats for the process control value; key n means n digits
        /// after the point, for example "3" gives "#.###".
        /// </summary>
        [UsedVariables("")]
        [DtmFunction(
            "Nachkommastellen PLS")]
        public SelectionList PbDecimalPointSelList()
        {
            SelectionList result = new SelectionList();

            result.Items.Add(new SelctionListItem("0", "#"));
            result.Items.Add(new SelctionListItem("1", "#.#"));
            result.Items.Add(new SelctionListItem("2", "#.##"));
            result.Items.Add(new SelctionListItem("3", "#.###"));
            result.Items.Add(new SelctionListItem("4", "#.####"));

            return result;
        }

        /// <summary>
        /// Lists the six relay 3 and 4 parameters handled in SIL mode. Item values are the
        /// SilParameters members, 1 to 6, and texts come from dictionary keys userB_sId_370 to
        /// userB_sId_375 in the same order.
        /// </summary>
        [DDExportableList]
        [UsedVariables("")]
        [DtmFunction(
            "")]
        public override SelectionList SilParameterList(DtmMethodArgument arg)
        {
            SelectionList result = new SelectionList();

            result.Items.Add(new SelctionListItem((int)SilParameters.AusgangsbetriebsartRel3, arg.Dictionary.Text("userB_sId_370")));
            result.Items.Add(new SelctionListItem((int)SilParameters.AusgangsbetriebsartRel4, arg.Dictionary.Text("userB_sId_371")));
            result.Items.Add(new SelctionListItem((int)SilParameters.ObererSchaltpunktRel3, arg.Dictionary.Text("userB_sId_372")));
            result.Items.Add(new SelctionListItem((int)SilParameters.ObererSchaltpunktRel4, arg.Dictionary.Text("userB_sId_373")));
            result.Items.Add(new SelctionListItem((int)SilParameters.UntererSchaltpunktRel3, arg.Dictionary.Text("userB_sId_374")));
            result.Items.Add(new SelctionListItem((int)SilParameters.UntererSchaltpunktRel4, arg.Dictionary.Text("userB_sId_375")));

            return result;
        }

        /// <summary>
        /// Gives the scaled values at 0 % and 100 % for the FB block in arg.BlockNo, together with
        /// its scaling unit selection. Returns false if reading any of the three variables throws.
        /// The ref parameters are written in the order percent0, percent100, scalingUnit. A failure
        /// while reading FbScalingUnitSel therefore leaves both percent values already overwritten
        /// while false is returned.
        /// </summary>
        public override bool Scaled0And100PercentValues(
            DtmMethodArgument arg,
            ref double percent0,
            ref double percent100,
            ref int scalingUnit)
        {
            bool result = true;

            ZalvarenSubDeviceId interpreter = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes measType = interpreter.MeasType;

            try
            {
                // Umrechnung von Scale Min bzw. Max Wert auf 0% bzw. 100%
                double percent_0 = 0;
                double percent_100 = 100;

                double scaleMin = arg.Variables.GetVariable(
                    "FbScalingMin", "FB", arg.BlockNo).ValueDbl;
                double scaleMax = arg.Variables.GetVariable(
                    "FbScalingMax", "FB", arg.BlockNo).ValueDbl;

                // With percent_0 = 0 and percent_100 = 100 the two formulas come down to percent0
                // = scaleMin and percent100 = scaleMax. Example: scaleMin 2 and scaleMax 10 give 2
                // - (8 / 100 * 0) = 2, then 2 + 100 * 8 / 100 = 10.
                percent0 = scaleMin - ((scaleMax - scaleMin) / (percent_100 - percent_0) * percent_0);
                percent100 = percent0 + (100 * (scaleMax - scaleMin) / (percent_100 - percent_0));

                scalingUnit = arg.Variables.GetVariable(
                    "FbScalingUnitSel", "FB", arg.BlockNo).ValueInt;

            }
            catch (Exception e)
            {
                // The error is only written to debug output under the category "P3Functions"; the
                // caller learns of it through the false result alone.
                Debug.WriteLine("Scaled0And100PercentValues Error: " + e.Message, "P3Functions");
                result = false;
            }

            return result;
        }

        [UsedVariables("")]
        [DtmFunction(
            "")]
        public bool DeviceLocked(DtmMethodArgument arg)
        {
            // DeviceLocked and DeviceNotLocked always return opposite values for the same context.
            return !arg.Context.DeviceUnLocked;
        }

        [UsedVariables("")]
        [DtmFunction(
            "")]
        public bool DeviceNotLocked(DtmMethodArgument arg)
        {
            return arg.Context.DeviceUnLocked;
        }

        [DtmFunction(
            "")]
        [UsedVariables("AbRelaisModeSel")]
        public bool AbFalseSignalFunctionSelEnabled(DtmMethodArgument arg)
        {
            // Only AB blocks 8 to 11 can be disabled here. Any other block, or a missing
            // AbRelaisModeSel variable, leaves the selection enabled.
            if (arg.BlockNo >= 8 && arg.BlockNo <= 11)
            {
                InstanceVariable var = arg.Variables.GetVariable("AbRelaisModeSel", "AB", arg.BlockNo);
                if (var != null)
                {
                    // Relay modes 14 to 17 disable this selection. The same four modes make the
                    // pump-switching fields visible in PumpSwitchingForceVisible,
                    // AbSwitchOffDelayVisible and DisplayGraphPunpControlVisible, but this method
                    // has no version check.
                    if (var.ValueInt == 14 || var.ValueInt == 15 ||
                        var.ValueInt == 16 || var.ValueInt == 17)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Proxy Server active
        /// </summary>
        /// <param name="arg">All necessary parameters</param>
        /// <returns>True or False</returns>
        [UsedVariables("ProxyServerActive")]
        [DtmFunction(
            "")]
        public bool ProxyServerAciveEnabled(DtmMethodArgument arg)
        {
            // Only an integer value of exactly 1 counts as active; any other value returns false.
            return arg.Variables.GetVariable("ProxyServerActive").ValueInt == 1 ? true : false;
        }

        /// <summary>
        /// Mail server Tls Port anzeigen
        /// </summary>
        /// <param name="arg">All necessary Parameters</param>
        /// <returns>Show ?</returns>
        [DtmFunction(
            "Port für TLS sichtbar")]
        [UsedFunctions("IsCompatibleVersion,IsZalvarenService,IsCommunication")]
        [UsedVariables("")]
        public bool MailServerTlsPortVisible(DtmMethodArgument arg)
        {
            // All three conditions must hold. Because of &&, IsZalvarenService is only evaluated
            // when the "T" version check passes, and IsCommunication only after both have passed.
            if (this.IsCompatibleVersion("T", arg.Variables) && this.IsZalvarenService(arg))
            {
                if (this.IsCommunication(arg))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mail server TLS anwählbar
        /// </summary>
        /// <param name="arg">All necessary Parameters</param>
        /// <returns>Show ?</returns>
        [DtmFunction(
            "TLS anwählbar?")]
        [UsedVariables("")]
        [UsedFunctions("IsCompatibleVersion")]
        public bool MailServerTlsActiveVisible(DtmMethodArgument arg)
        {
            // Depends on the "T" version alone, so the TLS selection can be visible while
            // MailServerTlsPortVisible hides the port field.
            if (this.IsCompatibleVersion("T", arg.Variables))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [DtmFunction(
            "LUCOM-Mobilfunkrouter anwählbar?")]
        [UsedFunctions("IsCompatibleVersion,IsEthernetCommunication")]
        [UsedVariables("")]
        public bool LucomRouterActiveVisible(DtmMethodArgument arg)
        {
            // The router selection needs the "U" version and Ethernet communication; unlike
            // LucomRouterAdditionalVisible it does not need IsZalvarenService.
            if (this.IsCompatibleVersion("U", arg.Variables) && this.IsEthernetCommunication(arg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [DtmFunction(
            "LUCOM-Mobilfunkrouter Einstellungen sichtbar?")]
        [UsedFunctions("IsCompatibleVersion,IsZalvarenService,IsEthernetCommunication")]
        [UsedVariables("LucomRouterActive")]
        public bool LucomRouterAdditionalVisible(DtmMethodArgument arg)
        {
            // The router details appear only when the router selection itself would be visible,
            // the Zalvaren service check passes and LucomRouterActive holds the string "1". The
            // value is compared as text through ValueStr, not as an integer.
            if (
                this.IsCompatibleVersion("U", arg.Variables) &&
                this.IsZalvarenService(arg) &&
                this.IsEthernetCommunication(arg) &&
                arg.Variables.GetVariable("LucomRouterActive").ValueStr == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [DtmFunction(
            "")]
        [UsedVariables("AbRelaisModeSel")]
        public bool PumpSwitchingForceVisible(DtmMethodArgument arg)
        {
            // The force option is shown only on "S"-compatible devices, for AB blocks 8 to 11,
            // when that relay runs in mode 14 to 17. A missing AbRelaisModeSel variable hides it.
            if (this.IsCompatibleVersion("S", arg.Variables) && arg.BlockNo >= 8 && arg.BlockNo <= 11)
            {
                InstanceVariable var = arg.Variables.GetVariable("AbRelaisModeSel", "AB", arg.BlockNo);
                if (var != null)
                {
                    if (var.ValueInt == 14 || var.ValueInt == 15 ||
                        var.ValueInt == 16 || var.ValueInt == 17)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [DtmFunction(
            "")]
        [UsedVariables("AbPumpSwitchingForce")]
        public bool AbPumpSwitchingForceTimeVisible(DtmMethodArgument arg)
        {
            if (this.IsCompatibleVersion("S", arg.Variables) && arg.BlockNo >= 8 && arg.BlockNo <= 11)
            {
                InstanceVariable var = arg.Variables.GetVariable("AbPumpSwitchingForce", "AB", arg.BlockNo);
                if (var != null)
                {
                    // Any non-zero AbPumpSwitchingForce value counts as switched on, so the time
                    // field is shown.
                    if (var.ValueInt != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [UsedVariables("AbRelaisModeSel,AbPumpSwitchingForce")]
        [DtmFunction(
            "")]
        public bool AbSwitchOffDelayVisible(DtmMethodArgument arg)
        {
            // The switch-off delay is hidden in one case only: an "S"-compatible device, AB block
            // 8 to 11, relay mode 14 to 17 and AbPumpSwitchingForce non-zero. Every other path,
            // including a missing mode variable, returns true.
            if (this.IsCompatibleVersion("S", arg.Variables) && arg.BlockNo >= 8 && arg.BlockNo <= 11)
            {
                InstanceVariable var = arg.Variables.GetVariable("AbRelaisModeSel", "AB", arg.BlockNo);
                if (var != null)
                {
                    if (var.ValueInt == 14 || var.ValueInt == 15 ||
                        var.ValueInt == 16 || var.ValueInt == 17)
                    {
                        if (arg.Variables.GetVariable("AbPumpSwitchingForce", "AB", arg.BlockNo).ValueInt != 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true as soon as any relay of the device is in mode 14 to 17 on an "S"-compatible
        /// device. Relays are walked by item number 1..abCount and mapped to their AB block through
        /// BlockNoFromItemNo with "relais".
        /// </summary>
        public bool DisplayGraphPunpControlVisible(DtmMethodArgument arg)
        {
            if (this.IsCompatibleVersion("S", arg.Variables))
            {
                int abCount = 4;
                // Device type "161391" checks only relays 1 and 2; all other types check relays 1
                // to 4.
                if (arg.Context.DeviceTypeId == "161391")
                {
                    abCount = 2;
                }

                for (int i = 1; i <= abCount; i++)
                {
                    int blockNo = this.BlockNoFromItemNo(i, "AB", "relais", arg.Context.DeviceTypeId);
                    InstanceVariable var = arg.Variables.GetVariable("AbRelaisModeSel", "AB", blockNo);

                    if (var != null)
                    {
                        if (var.ValueInt == 14 || var.ValueInt == 15 ||
                            var.ValueInt == 16 || var.ValueInt == 17)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        [DtmFunction(
            "")]
        [UsedVariables("Rs232ProtocollSel")]
        public bool AdditionalATVisible(DtmMethodArgument arg)
        {
            // Requires all three: the "S" version, the ServiceAndEngineeringTools user and an
            // RS-232 protocol selection equal to CommProtocols.PPP_VVO (4).
            if (this.IsCompatibleVersion("S", arg.Variables))
            {
                if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
                {
                    if (arg.Variables.GetVariable("Rs232ProtocollSel").ValueInt == (int)CommProtocols.PPP_VVO)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks arg.ValueToCheck against the RangeMin/RangeMax properties of the PppRetry
        /// parameter, with both bounds inclusive. It then marks the PppRetry variable's Status
        /// valid or invalid, without writing the value itself. On failure it puts a range message
        /// into arg.OutParameter. Example: range 0..10 and input "11" give false, invalidModified
        /// and the userC_sId_31 text filled with "0...10".
        /// </summary>
        [UsedVariables("PppRetry")]
        [DtmFunction(
            "Überprüfung auf Grenzwerte für Wahlwiederholung (Dial-out)")]
        public bool ValidationPppRetry(DtmMethodArgument arg)
        {
            Parameter par = arg.ParameterList.Items.GetItemByName("PppRetry");

            // Both bounds come through GetPropertyValue as strings, with "0" and "1" passed as the
            // last argument for min and max. They must parse with IntParse, since this happens
            // outside the try block.
            int rangeMin = IntParse((string)par.GetPropertyValue(
                "RangeMin", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "0"));
            int rangeMax = IntParse((string)par.GetPropertyValue(
                "RangeMax", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "1"));

            // The stored value is only a placeholder; it is replaced by the parsed input, or
            // ignored once parsing fails.
            int alterWert = arg.Variables.GetVariable("PppRetry").ValueInt;

            bool validationOk = true;
            try
            {
                // An exception from IntParse, for example for non-numeric text, marks the input
                // invalid without throwing to the caller.
                alterWert = IntParse(arg.ValueToCheck);
            }
            catch
            {
                validationOk = false;
            }

            // Grenzwertüberprüfung
            if (validationOk)
            {
                if (alterWert < rangeMin || alterWert > rangeMax)
                {
                    validationOk = false;
                }
            }

            if (validationOk)
            {
                arg.Variables.GetVariable("PppRetry").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            }
            else
            {
                arg.Variables.GetVariable("PppRetry").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

                // The message lists the bounds as "min...max". The "0.###" format prints these
                // integers without decimals, for example "1...255".
                arg.OutParameter = arg.Dictionary.Text(
                    "userC_sId_31",
                    string.Format("{0:0.###}", rangeMin) + "..." + string.Format("{0:0.###}", rangeMax));
            }

            return validationOk;
        }

        /// <summary>
        /// Same steps as ValidationPppRetry, applied to the PppIdleTimeIn parameter and variable:
        /// inclusive range from the parameter, status set on the variable, userC_sId_31 message on
        /// failure.
        /// </summary>
        [DtmFunction(
            "Überprüfung auf Grenzwerte für Idle-Time (Dial-in)")]
        [UsedVariables("PppIdleTimeIn")]
        public bool ValidationPppIdleTimeIn(DtmMethodArgument arg)
        {
            Parameter par = arg.ParameterList.Items.GetItemByName("PppIdleTimeIn");

            int rangeMin = IntParse((string)par.GetPropertyValue(
                "RangeMin", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "0"));
            int rangeMax = IntParse((string)par.GetPropertyValue(
                "RangeMax", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "1"));

            int alterWert = arg.Variables.GetVariable("PppIdleTimeIn").ValueInt;

            bool validationOk = true;
            try
            {
                alterWert = IntParse(arg.ValueToCheck);
            }
            catch
            {
                validationOk = false;
            }

            // Grenzwertüberprüfung
            if (validationOk)
            {
                if (alterWert < rangeMin || alterWert > rangeMax)
                {
                    validationOk = false;
                }
            }

            if (validationOk)
            {
                arg.Variables.GetVariable("PppIdleTimeIn").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            }
            else
            {
                arg.Variables.GetVariable("PppIdleTimeIn").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

                arg.OutParameter = arg.Dictionary.Text(
                    "userC_sId_31",
                    string.Format("{0:0.###}", rangeMin) + "..." + string.Format("{0:0.###}", rangeMax));
            }

            return validationOk;
        }

        /// <summary>
        /// Same steps as ValidationPppRetry, applied to the PppIdleTimeOut parameter and variable.
        /// </summary>
        [UsedVariables("PppIdleTimeOut")]
        [DtmFunction(
            "Überprüfung auf Grenzwerte für Idle-Time (Dial-out)")]
        public bool ValidationPppIdleTimeOut(DtmMethodArgument arg)
        {
            Parameter par = arg.ParameterList.Items.GetItemByName("PppIdleTimeOut");

            int rangeMin = IntParse((string)par.GetPropertyValue(
                "RangeMin", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "0"));
            int rangeMax = IntParse((string)par.GetPropertyValue(
                "RangeMax", arg.Context, arg.Variables, arg.Dictionary, string.Empty, 0, "1"));

            int alterWert = arg.Variables.GetVariable("PppIdleTimeOut").ValueInt;

            bool validationOk = true;
            try
            {
                alterWert = IntParse(arg.ValueToCheck);
            }
            catch
            {
                validationOk = false;
            }

            // Grenzwertüberprüfung
            if (validationOk)
            {
                if (alterWert < rangeMin || alterWert > rangeMax)
                {
                    validationOk = false;
                }
            }

            if (validationOk)
            {
                arg.Variables.GetVariable("PppIdleTimeOut").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            }
            else
            {
                arg.Variables.GetVariable("PppIdleTimeOut").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

                arg.OutParameter = arg.Dictionary.Text(
                    "userC_sId_31",
                    string.Format("{0:0.###}", rangeMin) + "..." + string.Format("{0:0.###}", rangeMax));
            }

            return validationOk;
        }

        /// <summary>
        /// Parses the child list XML once and passes it to GetEbInfos for every EB block, each time
        /// with a fresh argument that carries that block's number. An empty string does nothing.
        /// Text that fails to load, including null, is written to debug output under the DTM system
        /// tag, and the method returns before any block is handled.
        /// </summary>
        public override void PrintPreparation(DtmMethodArgument arg, string sChildList)
        {
            if (sChildList != "")
            {
                XmlDocument docOut = new XmlDocument();
                try
                {
                    docOut.LoadXml(sChildList);
                }
                catch (Exception e)
                {
                    Debug.Write("Error in ChildList:" + e.Message + "\n" + sChildList, arg.Context.DtmSystemTag);
                    return;
                }

                // The Variables must contain an "EB" group. Each ebArg shares Variables, Context
                // and Dictionary with arg and differs only in the block number.
                for (int i = 0; i < arg.Variables.Groups["EB"].Blocks.Count; i++)
                {
                    DtmMethodArgument ebArg = new DtmMethodArgument(
                        arg.Variables,
                        arg.Context,
                        arg.Dictionary,
                        arg.Variables.Groups["EB"].Blocks[i].BlockNoInt,
                        null);
                    GetEbInfos(ebArg, docOut);
                }
            }
        }

        /// <summary>
        /// Eine Unit wird durchgeschickt und die Anzahl der Stellen nach dem
        /// Komma wird zurückgegeben
        /// </summary>
        /// <param name="arg">Alle Parameter</param>
        /// <param name="mehX">Gewünschte Einheit</param>
        /// <param name="dzpStandard">Der Defaultwert</param>
        /// <returns>Anzahl Nachkommastellen</returns>
        [DtmFunction(
            "Formatierung für die angegebene Einheit")]
        [UsedVariables("")]
        public override int FormatInfo(DtmMethodArgument arg, int mehX, int dzpStandard)
        {
            // Returns the digits after the decimal point for unit code mehX, counted from a base
            // of 4. Example: code 8 gives 2, code 11 gives 0, and an unlisted code gives 4. A
            // non-zero dzpStandard replaces the base for codes 44, 45, 47, 48 and 49 and the fixed
            // value for code 153. Example: code 48 gives 2 by default but 1 when dzpStandard is 3.
            // Codes 57 and 106 always give 2, and code 39 always 3.
            int formatInfo = 0;

            int formatStandard = 4;
            int sijumbaFormatInterpret = 2;

            int formatErrorValue = 4;

            if (dzpStandard != 0)
            {
                sijumbaFormatInterpret = dzpStandard;
                formatErrorValue = dzpStandard;
            }

            switch (mehX)
            {
                case 8:
                    formatInfo = formatStandard - 2;
                    break;
                case 7:
                    formatInfo = formatStandard;
                    break;
                case 6:
                    formatInfo = formatStandard;
                    break;
                case 11:
                    formatInfo = formatStandard - 4;
                    break;
                case 12:
                    formatInfo = formatStandard - 1;
                    break;
                case 237:
                    formatInfo = formatStandard;
                    break;
                case 1:
                    formatInfo = formatStandard - 1;
                    break;
                case 3:
                    formatInfo = formatStandard - 1;
                    break;
                case 4:
                    formatInfo = formatStandard - 3;
                    break;
                case 2:
                    formatInfo = formatStandard;
                    break;
                case 5:
                    formatInfo = formatStandard - 1;
                    break;
                case 9:
                    formatInfo = formatStandard - 3;
                    break;
                case 10:
                    formatInfo = formatStandard;
                    break;
                case 153:
                    formatInfo = sijumbaFormatInterpret;
                    break;
                case 49:
                    formatInfo = formatErrorValue - 3;
                    break;
                case 48:
                    formatInfo = formatErrorValue - 2;
                    break;
                case 45:
                    formatInfo = formatErrorValue;
                    break;
                case 47:
                    formatInfo = formatErrorValue - 1;
                    break;
                case 44:
                    formatInfo = formatErrorValue;
                    break;
                case 57:
                    formatInfo = 2;
                    break;
                case 106:
                    formatInfo = 2;
                    break;
                case 39:
                    formatInfo = 3;
                    break;
                default:
                    formatInfo = formatStandard;
                    break;
            }

            // With the base fixed at 4 and offsets of at most -4, only the dzpStandard path can go
            // negative. Example: dzpStandard 1 with code 49 gives 1 - 3 = -2, which is clamped to
            // 0 here.
            if (formatInfo < 0)
            {
                formatInfo = 0;
            }

            return formatInfo;
        }

        /// <summary>
        /// Reads the decimal places configured for the FB block in arg.BlockNo. A block number of 0
        /// or below, or any exception while reading, returns 4.
        /// </summary>
        [DtmFunction(
            "Formatierung für die angegebene Einheit")]
        [UsedVariables("")]
        public override int FormatInfoScaling(DtmMethodArgument arg, int dzpStandard)
        {
            try
            {
                if (arg.BlockNo > 0)
                {
                    return arg.Variables.GetVariable("FbScalingFormat", "FB", arg.BlockNo).ValueInt;
                }
                else
                {
                    return 4;
                }
            }
            catch
            {
                return 4;
            }
        }

        /// <summary>
        /// Picks the decimal places for a trend (TB) block. Selection 3 uses the scaling format.
        /// Any other selection uses the unit format for the TB block's TrendValueUnit, and both go
        /// through the shorter overloads. FormatInfoScaling reads FbScalingFormat from the FB block
        /// that has the same number as this TB block.
        /// </summary>
        public override int TrendValueFormat(DtmMethodArgument arg)
        {
            int format = 4;
            int trendSelect = arg.Variables.GetVariable("TrendValueSel", "TB", arg.BlockNo).ValueInt;

            if (trendSelect == 3)
            {
                format = this.FormatInfoScaling(arg);
            }
            else
            {
                int mehSelect = arg.Variables.GetVariable("TrendValueUnit", "TB", arg.BlockNo).ValueInt;
                format = this.FormatInfo(arg, mehSelect);
            }

            return format;
        }

        public override string ResetQuestionText(
            string resetInfo, 
            InstanceVariables devData, 
            TextProvider dictionary, 
            DtmContext context)
        {
            // resetInfo must be XML whose root element has an integer "id" attribute. A load or
            // parse failure here is not caught and reaches the caller.
            XmlDocument resetInfoXmlDoc = new XmlDocument();
            resetInfoXmlDoc.LoadXml(resetInfo);
            int resetId = int.Parse(resetInfoXmlDoc.DocumentElement.GetAttribute("id"));
            string resetQuestion = string.Empty;

            // Ids 4 and 18 share one text; any id not listed leaves the question as an empty
            // string.
            switch (resetId)
            {
                case 4:
                case 18:
                    resetQuestion = dictionary.Text("6121");
                    break;

                case 1:
                    resetQuestion = dictionary.Text("6122");
                    break;

                case 6:
                    resetQuestion = dictionary.Text("180");
                    break;

                case 2000:
                    resetQuestion = dictionary.Text("userC_sId_45");
                    break;

                case 21:
                    resetQuestion = dictionary.Text("userC_sId_185");
                    break;

                case 1500:
                    resetQuestion = dictionary.Text("6407");
                    break;

                case 23:
                    resetQuestion = dictionary.Text("UserC_sId_1a");
                    break;
            }

            return resetQuestion;
        }

        /// <summary>
        /// Member values do not follow declaration order: temp is 3, and flow and well are 1 and 2.
        /// </summary>
        public enum FbApp
        {
            standard = 0,
            temp = 3,
            flow = 1,
            well = 2
        }

        public enum Rs232StoppBits
        {
            sbit1 = 0,
            sbit1d5 = 1,
            sbit2 = 2
        }

        /// <summary>
        /// The values are selection codes, not bit counts: a cast to int gives 2 for dbit7 and 3
        /// for dbit8.
        /// </summary>
        public enum Rs232DataBits
        {
            dbit7 = 2,
            dbit8 = 3
        }

        public enum Rs232Parity
        {
            Even = 2,
            None = 0,
            Odd = 1
        }

        /// <summary>
        /// Values are codes rather than rates: a cast to int gives 15 for bd9600, not 9600.
        /// </summary>
        public enum Rs232Baudrates
        {
            bd1200 = 9,
            bd2400 = 12,
            bd4800 = 13,
            bd9600 = 15,
            bd19200 = 16,
            bd38400 = 17,
            bd57600 = 21
        }

        /// <summary>
        /// Rs232ProtocollSel is compared against the integer value of these members, as
        /// AdditionalATVisible does with PPP_VVO.
        /// </summary>
        public enum CommProtocols
        {
            ZALVAREN = 0,
            ASCII = 1,
            PPP_VVO = 4,
            PPP = 5
        }

        public enum PPPDirection
        {
            In = 2,
            Out = 1,
            Both = 3
        }

        public enum SmsModems
        {
            UserDef = 0,
            Phoenix = 1,
            Siemens = 2
        }

        public enum CommHardware
        {
            None = 8,
            Rs232 = 9,
            Ethernet = 12
        }

        /// <summary>
        /// In SIL mode the SIL CPU holds relays 3 and 4 (AB 10 and 11, see ChangeSil); their
        /// parameters go through the SIL parameter path, not the block download.
        /// </summary>
        public bool IsSilCpuParameter(string blockType, int blockNo, bool isSil)
        {
            // Example: ("AB", 10, true) returns true, while ("AB", 9, true) and ("AB", 10, false)
            // return false. Any block type other than "AB" returns false.
            return isSil && blockType == "AB" && (blockNo == 10 || blockNo == 11);
        }

        /// <summary>
        /// The integer values 1 to 6 are the item values offered by SilParameterList. They
        /// alternate relay 3 and relay 4 for each parameter.
        /// </summary>
        public enum SilParameters
        {
            AusgangsbetriebsartRel3 = 1,
            AusgangsbetriebsartRel4 = 2,
            ObererSchaltpunktRel3 = 3,
            ObererSchaltpunktRel4 = 4,
            UntererSchaltpunktRel3 = 5,
            UntererSchaltpunktRel4 = 6
        }

        public enum MbSearchFilter
        {
            notConfigured = 0,
            allConfigured = 1,
            webVV = 2,
            mail = 3,
            sms = 4
        }
    }
}
