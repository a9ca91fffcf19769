/*
 * Supplies device-type-specific rules for a family of devices told apart by DeviceTypeId strings:
 * firmware version gates, the SIL switch, default block setup, block-tree filtering and per-page
 * change status. A version-group letter is looked up in a per-family table to get a minimum, and
 * IsCompatibleVersion compares the device's FirmwareVersion integer against that minimum.
 * CheckSiUnit, CheckSilVersion, ApprovalWhgVisible, CheckProxyServerVisible and LtCount all depend
 * on that comparison. ChangeSil overwrites a fixed set of limit and output variables.
 * SetDefaultConfiguration calls ChangeSil for 161391 after the block defaults are created, so the
 * SIL values replace those defaults.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class MetScanPrMethods : DtmMethodsBase
    {
        /// <summary>
        /// The value is a single bit, 1 &lt;&lt; 12, so it can be combined with or tested against
        /// other flags using bitwise operators.
        /// </summary>
        public const int Met391SilParameterMask = 4096;

        /// <summary>
        /// Returns twelve counter variable names joined by commas, with no spaces and no trailing
        /// comma, so splitting on ',' gives exactly the twelve names in this order.
        /// </summary>
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            return "ChangeCounterAb," +
                   "ChangeCounterEb," +
                   "ChangeCounterFb," +
                   "ChangeCounterPb," +
                   "ChangeCounterMb," +
                   "ChangeCounterCb," +
                   "ChangeCounterTb," +
                   "ChangeCounterSb," +
                   "ChangeCounterLinTable," +
                   "ChangeCounterFile1," +
                   "ChangeCounterFile2," +
                   "ChangeCounterFile3";
        }

        /// <summary>
        /// Joins the dictionary text for key "31060", a ": " separator and the display-formatted
        /// value of CommunicationHardwareSel. The parameter item of the same name is passed so the
        /// value is formatted the way that parameter defines.
        /// </summary>
        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            return arg.Dictionary.Text("31060") + ": " + ZALVAREN.EddDtmSuite.Runtime.DocumentationUtil.FormattedVariableValue(arg.Variables.GetVariable("CommunicationHardwareSel"), arg.Context, arg.Variables, arg.ParameterList.Items.GetItemByName("CommunicationHardwareSel"), arg.Dictionary, 0, "");
        }

        #region Version
        /// <summary>
        /// Picks the version table for the device family and looks up the group letter in it. Type
        /// ids not listed here, including every "170…" id, keep the initial 0 minimum. For example,
        /// "160391" with group "R" goes to Met391Versions and yields the 1010020 entry, while
        /// "160761" and "160762" share the mobile table.
        /// </summary>
        public DeviceVersionInfo CompatibleVersion(string deviceTypeId, string versionGroup)
        {
            DeviceVersionInfo retVersion = new DeviceVersionInfo(0);

            switch (deviceTypeId)
            {
                case "160624":
                case "160625":
                case "160693":
                    retVersion = MetVersions(versionGroup);
                    break;
                case "160391":
                    retVersion = Met391Versions(versionGroup);
                    break;
                case "161391":
                    retVersion = Met1391Versions(versionGroup);
                    break;
                case "160662":
                    retVersion = Prad62Versions(versionGroup);
                    break;
                case "160761":
                case "160762":
                    retVersion = PlicsMobileVersions(versionGroup);
                    break;
            }
            return retVersion;
        }

        /// <summary>
        /// The family is taken from the SubDeviceType variable, not from the context. A device with
        /// no FirmwareVersion variable is treated as incompatible. Otherwise
        /// FirmwareVersion.ValueInt must be at least the Composite of the looked-up minimum. For
        /// example, group "Q" on 160624 selects the 1093001 entry from MetVersions.
        /// </summary>
        public bool IsCompatibleVersion(string versionGroup, InstanceVariables vars)
        {
            DeviceVersionInfo min = new DeviceVersionInfo(0);

            InstanceVariable firmwareVersion = vars.GetVariable("FirmwareVersion");
            if (firmwareVersion == null)
                return false;

            min = CompatibleVersion(vars.GetVariable("SubDeviceType").ValueStr, versionGroup);

            return firmwareVersion.ValueInt >= min.Composite;
        }

        /// <summary>
        /// Returns true only when SiUnit exists, equals 1 and the firmware reaches group "Q" for
        /// the device's family. A missing SiUnit, any other SiUnit value or older firmware all give
        /// false.
        /// </summary>
        [UsedVariables("SiUnit,FirmwareVersion")]
        [DtmFunction("Prüft ob das Gerät die Begrenzung auf SI-Einheiten unterstützt")]
        public override bool CheckSiUnit(DtmMethodArgument arg)
        {
            bool retVal = false;

            InstanceVariable siUnit = arg.Variables.GetVariable("SiUnit");

            if (siUnit != null && siUnit.ValueInt == 1
                && IsCompatibleVersion("Q", arg.Variables))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// The numbers rise strictly with the letter order, so a later group always demands newer
        /// firmware. There is no "P" entry. "P", any other unknown letter and null all fall to the
        /// 1000000 fallback rather than 0, so even unknown groups keep a minimum for these device
        /// types.
        /// </summary>
        public DeviceVersionInfo MetVersions(string versionGroup)
        {
            // B;1,02;10/2006
            // C;1,03;08/2007
            // D;1,04,2;04/2008
            // E;1,06;11/2009
            // F;1,07;03/2010
            // G;1,07,5;07/2010
            // H;1,07,51;10/2010
            // I;1.07,6;12/2010
            // J;1,07.7;12/2010
            // K;1,08;07/2011
            // L;1,08,3;02/2012
            // M;1,08,32;05/2012
            // N;1,09;09/2012
            // O;1,09,11;06/2013
            // Q; 1.09.31; 12/2013
            // R; 1.09.32; siehe Test-Vereinbarung
            // S; 1.09.40; 12/2014
            // T; 1.09.6; 11/2015
            // U; 1.09.61; 09/2016

            switch (versionGroup)
            {
                case "B":
                    return new DeviceVersionInfo(1020000);
                case "C":
                    return new DeviceVersionInfo(1030000);
                case "D":
                    return new DeviceVersionInfo(1042000);
                case "E":
                    return new DeviceVersionInfo(1060000);
                case "F":
                    return new DeviceVersionInfo(1070000);
                case "G":
                    return new DeviceVersionInfo(1075000);
                case "H":
                    return new DeviceVersionInfo(1075025);
                case "I":
                    return new DeviceVersionInfo(1076000);
                case "J":
                    return new DeviceVersionInfo(1077000);
                case "K":
                    return new DeviceVersionInfo(1080000);
                case "L":
                    return new DeviceVersionInfo(1083000);
                case "M":
                    return new DeviceVersionInfo(1083015);
                case "N":
                    return new DeviceVersionInfo(1090000);
                case "O":
                    return new DeviceVersionInfo(1091001);
                case "Q":
                    return new DeviceVersionInfo(1093001);
                case "R":
                    return new DeviceVersionInfo(1093020);
                case "S":
                    return new DeviceVersionInfo(1094001);
                case "T":
                    return new DeviceVersionInfo(1096000);
                case "U":
                    return new DeviceVersionInfo(1096001);
            }
            return new DeviceVersionInfo(1000000);
        }

        /// <summary>
        /// Only groups "O" to "U" carry a minimum, and the values rise with the letter. Earlier
        /// letters and unknown groups return 0, so the gate places no limit on them.
        /// </summary>
        public DeviceVersionInfo Met391Versions(string versionGroup)
        {
            switch (versionGroup)
            {
                case "O":
                    return new DeviceVersionInfo(1003001);
                case "P":
                    return new DeviceVersionInfo(1005000);
                case "Q":
                    return new DeviceVersionInfo(1010001);
                case "R":
                    return new DeviceVersionInfo(1010020);
                case "S":
                    return new DeviceVersionInfo(1020001);
                case "T":
                    return new DeviceVersionInfo(1040000);
                case "U":
                    return new DeviceVersionInfo(1040001);
            }

            return new DeviceVersionInfo(0);
        }

        /// <summary>
        /// Group "R" returns 0, the same as the fallback. So CheckSilVersion's "R" check sets no
        /// firmware minimum for 161391, while 160391 needs the 1010020 entry. Groups "S" to "U" use
        /// the same numbers as Met391Versions.
        /// </summary>
        public DeviceVersionInfo Met1391Versions(string versionGroup)
        {
            switch (versionGroup)
            {
                case "R":
                    return new DeviceVersionInfo(0);   // keine passende gefunden, Alle nicht freigegebenen nicht möglich
                case "S":
                    return new DeviceVersionInfo(1020001);
                case "T":
                    return new DeviceVersionInfo(1040000);
                case "U":
                    return new DeviceVersionInfo(1040001);
            }

            return new DeviceVersionInfo(0);
        }

        /// <summary>
        /// "T" and "U" share one minimum. Every other group, including those before "R", returns 0
        /// and so passes any firmware value of zero or more.
        /// </summary>
        public DeviceVersionInfo PlicsMobileVersions(string versionGroup)
        {
            switch (versionGroup)
            {
                case "R":
                    return new DeviceVersionInfo(1000007);
                case "S":
                    return new DeviceVersionInfo(1010000);
                case "T":
                case "U":
                    return new DeviceVersionInfo(1015000);

            }

            return new DeviceVersionInfo(0);
        }

        /// <summary>
        /// Only "G" and "L" to "U" give a nonzero minimum, and pairs share values: M/N, Q/R and
        /// S/T/U. "B" to "F" and "H" to "K" return 0. "P" and unknown letters fall through to
        /// 1000000, which is stricter than those zero entries.
        /// </summary>
        public DeviceVersionInfo Prad62Versions(string versionGroup)
        {
            switch (versionGroup)
            {
                case "B":
                    return new DeviceVersionInfo(0);
                case "C":
                    return new DeviceVersionInfo(0);
                case "D":
                    return new DeviceVersionInfo(0);
                case "E":
                    return new DeviceVersionInfo(0);
                case "F":
                    return new DeviceVersionInfo(0);
                case "G":
                    return new DeviceVersionInfo(1001000);
                case "H":
                    return new DeviceVersionInfo(0);
                case "I":
                    return new DeviceVersionInfo(0);
                case "J":
                    return new DeviceVersionInfo(0);
                case "K":
                    return new DeviceVersionInfo(0);
                case "L":
                    return new DeviceVersionInfo(1010000);
                case "M":
                    return new DeviceVersionInfo(1011000);
                case "N":
                    return new DeviceVersionInfo(1011000);
                case "O":
                    return new DeviceVersionInfo(1011001);
                case "Q":
                    return new DeviceVersionInfo(1020001);
                case "R":
                    return new DeviceVersionInfo(1020001);
                case "S":
                    return new DeviceVersionInfo(1030001);
                case "T":
                    return new DeviceVersionInfo(1030001);
                case "U":
                    return new DeviceVersionInfo(1030001);
            }
            return new DeviceVersionInfo(1000000);
        }
        #endregion Version

        /// <summary>
        /// Three conditions must all hold: the type data must carry ApprovalSil, the context's
        /// device type must be 160391 or 161391, and the firmware must reach group "R". Every other
        /// device type returns false, whatever its type data says.
        /// </summary>
        public override bool CheckSilVersion(DtmMethodArgument arg)
        {
            bool retVal = false;
            if (arg.Context.TypeData.ApprovalSil)
            {
                switch (arg.Context.DeviceTypeId)
                {
                    case "160391":
                    case "161391":
                        if (IsCompatibleVersion("R", arg.Variables))
                            retVal = true;
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// A silValue of 0 restores the non-SIL limits and output selections. Any other value, for
        /// example 1 or 3, takes the SIL branch. The given value is stored in ApprovalSil in both
        /// cases.
        /// </summary>
        public void ChangeSil(DtmMethodArgument arg, int silValue)
        {
            if (silValue == 0)
            {
                // The count limits are written without SetOfflineChanged, whereas each AbValueSel
                // write is followed by SetOfflineChanged on the same variable.
                arg.Variables.GetVariable("MaxRelaisCount").ValueInt = 6;
                arg.Variables.GetVariable("MaxPbCount").ValueInt = 4;
                arg.Variables.GetVariable("MaxDigitalInputCount").ValueInt = 4;
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 10).ValueInt = 1;
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 10).SetOfflineChanged();
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 11).ValueInt = 0;
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 11).SetOfflineChanged();
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 2).ValueInt = 1;
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 2).SetOfflineChanged();
            }
            else
            {
                // #17834: Kommunikationshardware auf NAMUR sLS setzen
                arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt = 8; 
                arg.Variables.GetVariable("CommunicationHardwareSel").SetOfflineChanged();
                // The hardware selection is written before this call, so ChangeCommHardware runs
                // with the new selection already in place.
                ChangeCommHardware(arg); // Anpassen der Eingänge die auf Flüssigkeit oder % Konzentration gestellt sind

                //Max PB-Blöcke auf 0 setzen
                arg.Variables.GetVariable("MaxPbCount").ValueInt = 0;
                // In SIL mode the limits become 0 PB blocks, 4 relays and 2 digital inputs,
                // against 4, 6 and 4 in the non-SIL branch.
                arg.Variables.GetVariable("MaxRelaisCount").ValueInt = 4;
                arg.Variables.GetVariable("MaxDigitalInputCount").ValueInt = 2;

                //Relais3 und 4 auf Füllstand Massendurchfluss und Energie(=Füllstand*Flussgeschwindigkeit*Heizwert*Querschnitt) setzen und Skalierung setzen
                for (int abNo = 10; abNo <= 11; abNo++)
                {
                    // Output blocks 10 and 11 get the same settings: value selection 4, unit "39",
                    // upper threshold 20 and lower threshold 4. Value selection and both
                    // thresholds are flagged as changed offline.
                    arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, abNo).ValueInt = 4;
                    arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, abNo).SetOfflineChanged();
                    // The unit is looked up with the string block type "AB" and written as a
                    // string. Unlike its neighbours, it is not flagged with SetOfflineChanged.
                    arg.Variables.GetVariable("AbUnitSel", "AB", abNo).ValueStr = "39";
                    arg.Variables.GetVariable("AbUpperThreshold", NamedVariableType.AB, abNo).ValueInt = 20;
                    arg.Variables.GetVariable("AbUpperThreshold", NamedVariableType.AB, abNo).SetOfflineChanged();
                    arg.Variables.GetVariable("AbLowerThreshold", NamedVariableType.AB, abNo).ValueInt = 4;
                    arg.Variables.GetVariable("AbLowerThreshold", NamedVariableType.AB, abNo).SetOfflineChanged();
                }

                //Ausgang 1 auf Leckstromkurve umschalten
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 2).ValueInt = 10;
                arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, 2).SetOfflineChanged();
            }

            // Written last and in both branches, with no SetOfflineChanged call.
            arg.Variables.GetVariable("ApprovalSil").ValueInt = silValue;
        }

        /// <summary>
        /// Returns true only for 160624 and 160625 whose type data carries ApprovalWhg. The listed
        /// types and any unlisted type return false.
        /// </summary>
        public override bool CheckWhg(DtmContext context, int version)
        {
            bool retVal = false;
            if (context.TypeData.ApprovalWhg)
            {
                switch (context.DeviceTypeId)
                {
                    case "160624":
                    case "160625":
                        retVal = true;
                        break;
                    case "160693":
                    case "160391":
                    case "161391":
                    case "160662":
                        retVal = false;
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// For 160624 and 160625 the option shows only while the firmware is below group "O" of
        /// MetVersions. A firmware of 1090000, below the 1091001 entry, shows it, and so does a
        /// device without a FirmwareVersion variable. Every other type hides it.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("WHG erlaubt")]
        public bool ApprovalWhgVisible(DtmMethodArgument arg)
        {
            switch (arg.Context.DeviceTypeId)
            {
                case "160624":
                case "160625":
                    if (IsCompatibleVersion("O", arg.Variables))
                        return false;
                    else
                        return true;
                case "160693":
                case "160391":
                case "161391":
                case "160662":
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Both conditions must hold: Ethernet communication, and firmware at or above group "S" of
        /// the device's family.
        /// </summary>
        [UsedVariables("")]
        [UsedFunctions("IsEthernetCommunication,IsCompatibleVersion")]
        [DtmFunction("Prüft ob das Gerät einen ProxyServer unterstützt")]
        public bool CheckProxyServerVisible(DtmMethodArgument arg)
        {
            bool retVal = false;
            if (IsEthernetCommunication(arg))
            {
                if (IsCompatibleVersion("S", arg.Variables))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Editable unless CheckIfDifDurchfluss reports true for the block.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("% Abgleich editierbar")]
        public bool GetFbAdjustPercentEnabled(DtmMethodArgument arg)
        {
            bool canEdit = true;
            if (CheckIfDifDurchfluss(arg))
                canEdit = false;
            return canEdit;
        }

        /// <summary>
        /// The page is read-only whenever IsSIL reports true.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("Seite Stromausgang editierbar?")]
        public bool StromausgangEnabled(DtmMethodArgument arg)
        {
            bool enabled = true;
            if (IsSIL(arg)) enabled = false;
            return enabled;
        }

        /// <summary>
        /// Shown for every context, whatever the device type.
        /// </summary>
        public override bool ConfigPageVisible(DtmContext context)
        {
            return true;
        }

        /// <summary>
        /// Builds the default block configuration for the device type in the context. Listed types
        /// use their own builder. Ids starting with "170" share one builder that is given the id.
        /// Any other id leaves devData unchanged.
        /// </summary>
        public override void SetDefaultConfiguration(DtmContext context, InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList)
        {
            switch (context.DeviceTypeId)
            {
                case "160624":
                    DefaultBlockConfigMet624 config624 = new DefaultBlockConfigMet624(devData, parList);
                    config624.CreateConfiguration();
                    break;

                case "160625":
                    DefaultBlockConfigMet625 config625 = new DefaultBlockConfigMet625(devData, parList);
                    config625.CreateConfiguration();
                    break;

                case "160693":
                    DefaultBlockConfigScan693 config693 = new DefaultBlockConfigScan693(devData, parList);
                    config693.CreateConfiguration();
                    break;

                case "160391":
                case "161391":
                    DefaultBlockConfigMet391 config391 = new DefaultBlockConfigMet391(devData, parList);
                    config391.CreateConfiguration();
                    // Bei Gerätetyp 161391 zusätzlich SIL-Einstellungen durchführen
                    DtmMethodArgument arg = new DtmMethodArgument(devData);

                    // The argument is built from devData alone, with no context. For 161391 the
                    // stored ApprovalSil is passed to ChangeSil, so even a value of 0 rewrites the
                    // relay, PB and output settings the builder just made.
                    if (context.DeviceTypeId == "161391")
                        ChangeSil(arg, devData.GetVariable("ApprovalSil").ValueInt);
                    break;

                case "160662":
                    DefaultBlockConfigPrad662 config662 = new DefaultBlockConfigPrad662(devData, parList);
                    config662.CreateConfiguration();
                    break;

                case "160761":
                case "160762":
                    DefaultBlockConfigPlicsmobile configMUT = new DefaultBlockConfigPlicsmobile(devData, parList);
                    configMUT.CreateConfiguration();
                    break;

                default:
                    // After the shared builder runs, MaxMstCount is set only for these four ids: 1
                    // for 170610 and 170611, 5 for 170620 and 0 for 170621. Other "170…" ids keep
                    // whatever the builder left.
                    if (context.DeviceTypeId.StartsWith("170"))
                    {
                        DefaultBlockConfigPrad config170 = new DefaultBlockConfigPrad(devData, parList, context.DeviceTypeId);
                        config170.CreateConfiguration();

                        switch (context.DeviceTypeId)
                        {
                            case "170610":
                                devData.GetVariable("MaxMstCount").ValueInt = 1;
                                break;
                            case "170620":
                                devData.GetVariable("MaxMstCount").ValueInt = 5;
                                break;
                            case "170611":
                                devData.GetVariable("MaxMstCount").ValueInt = 1;
                                break;
                            case "170621":
                                devData.GetVariable("MaxMstCount").ValueInt = 0;
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Brings older configurations up to date by creating any CB block from 1 to MaxCbCount
        /// that is missing. A block counts as missing when it has no CbType variable. 160662 and
        /// all other types are left untouched, and a MaxCbCount of 0 creates nothing.
        /// </summary>
        public override void UpdateBlockConfig(DtmContext context, InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList)
        {
            switch (context.DeviceTypeId)
            {
                case "160624":
                case "160625":
                case "160693":
                case "160391":
                case "161391":
                case "160761":
                case "160762":
                    // Prüfen ob der CB-Block vorhanden ist (noch nicht bei #19609)
                    for (int i = 1; i <= devData.GetVariable("MaxCbCount").ValueInt; i++)
                    {
                        if (devData.GetVariable("CbType", NamedVariableType.CB, i) == null)
                        {
                            // Block neu erstellen und anlegen
                            BlockBuilder bb = new BlockBuilder(devData, parList);
                            bb.CreateBlock(i, GetNewCbBlock(i));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides whether block blockNo of blockType is shown as a child of parentBlockNo in the
        /// block tree. Device types not listed in either case return false for every block.
        /// </summary>
        public override bool BlockArrayNodeFilter(int blockNo, string blockType, string blockPhys, InstanceVariables devData, int parentBlockNo, DtmContext context)
        {
            bool retVal = false;
            switch (context.DeviceTypeId)
            {
                case "160624":
                case "160625":
                case "160693":
                case "160391":
                case "161391":
                case "160761":
                case "160762":
                    switch (blockType)
                    {
                        case "AB":
                            // FB zu dem AB gehört anhand der Relais-Referenz holen
                            InstanceVariable abSourceBlock = devData.GetVariable("AbSourceBlock", NamedVariableType.AB, blockNo);
                            // The fault-relay test below parses AbType without a null check, while
                            // the source-block test further down checks both variables for null
                            // first.
                            InstanceVariable abType = devData.GetVariable("AbType", NamedVariableType.AB, blockNo); //(#14978 Bei MET391/SIL3 MT ausblenden)
                            //Kein Baum ist gesetzt und zum Relais passt die Eingangsmessstelle (kann auch AUS sein)
                            if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")
                                if (blockNo == GetPossibleFaultRelaisAb(new DtmMethodArgument(devData, context, null)))
                                {
                                    int currentMt = int.Parse(abType.ValueStr);
                                    if (currentMt == 6)  //MT wird für Fehlermeldungen verwendet(also keine Fehlerstromkurve wo der Eingangstyp verändert werden kann)))
                                        retVal = true;
                                }
                            // The source block is matched by comparing strings, so the
                            // AbSourceBlock text must equal parentBlockNo written out as digits.
                            // For example, AB 5 with AbSourceBlock "3", parent 3, physical type
                            // "current" and AbType "10" is shown, while AbType "1" would hide it.
                            if (!retVal && abSourceBlock != null && abType != null && abSourceBlock.ValueStr == parentBlockNo.ToString())
                            {
                                int mtType = int.Parse(abType.ValueStr);
                                //Weitere Bäume können als Baumknoten verwendet werden
                                switch (blockPhys)
                                {
                                    // Under "relais", only types 1, 13 and 8 return true. Under
                                    // "current", only 3 and 10. Under "dis", only 5. Any other
                                    // physical type returns true for every AbType.
                                    case "relais":
                                        switch (mtType)
                                        {
                                            //Falls Eingang auf Strom oder %0/4mA oder Flüssigk. dann im Tree ausblenden
                                            //--> Falls current aber Mehrfachstromkurve: nur die Kurve als weiteren Knoten anzeigen, nicht MT
                                            case 1:  //Strom darf nicht angezeigt werden
                                            case 13:  //Strom %0/4mA darf nicht angezeigt werden
                                            case 8:  //Flüssigkeit
                                                retVal = true;
                                                break;
                                        }
                                        break;
                                    case "current":
                                        if (mtType == 3 || mtType == 10)
                                            retVal = true;
                                        break;
                                    case "dis":
                                        if (mtType == 5)
                                            retVal = true;
                                        break;
                                    default:
                                        retVal = true;
                                        break;
                                }
                            }
                            break;
                        case "PB":
                            // PB-Block, welcher auf diesen FB zeigt
                            InstanceVariable pbSourceBlock = devData.GetVariable("PbSourceBlock", NamedVariableType.PB, blockNo);
                            if (pbSourceBlock != null && pbSourceBlock.ValueStr == parentBlockNo.ToString())
                                retVal = true;
                            break;
                        case "FB":
                            // FB aktiv erreichbar?
                            if (context.DeviceTypeId == "160693")
                            {
                                // On 160693 the FB is shown when bit blockNo - 1 of FbList is set,
                                // so FB 1 reads bit 0. Other types in this group show every FB.
                                ByteArray byteArray = new ByteArray(devData.GetVariable("FbList").ValueStr);
                                retVal = byteArray.GetBit(blockNo - 1);
                            }
                            else
                            {
                                retVal = true;
                            }
                            break;
                        case "TB":
                            // TB wird schon beim Trendinhalt-Neuanlegen verwendet
                            InstanceVariable trendActive = devData.GetVariable("TrendActive", NamedVariableType.TB, blockNo);
                            if ((trendActive != null) && (trendActive.ValueInt == 1))
                                retVal = true;
                            break;
                    }
                    break;

                case "160662":
                    // For 160662, links are compared by item number rather than by raw block
                    // number. Different FB block numbers that map to the same item count as the
                    // same parent.
                    int parentItem = ItemNoFromBlockNo(parentBlockNo, "FB", context.DeviceTypeId);
                    switch (blockType)
                    {
                        case "AB":
                            // FB zu dem AB gehört anhand der Relais-Referenz holen
                            InstanceVariable abSourceBlock = devData.GetVariable("AbSourceBlock", NamedVariableType.AB, blockNo);
                            if (abSourceBlock != null && ItemNoFromBlockNo(abSourceBlock.ValueInt, "FB", context.DeviceTypeId) == parentItem)
                                retVal = true;
                            break;
                        case "PB":
                            // PB-Block, welcher auf diesen FB zeigt
                            InstanceVariable pbSourceBlock = devData.GetVariable("PbSourceBlock", NamedVariableType.PB, blockNo);
                            if (pbSourceBlock != null && ItemNoFromBlockNo(pbSourceBlock.ValueInt, "FB", context.DeviceTypeId) == parentItem)
                                retVal = true;
                            break;
                        case "FB":
                            // FB aktiv erreichbar?
                            ByteArray byteArray = new ByteArray(devData.GetVariable("FbList").ValueStr);
                            // Every FB on 160662 is filtered by FbList, using bit blockNo - 1.
                            retVal = byteArray.GetBit(blockNo - 1);
                            break;
                    }
                    break;
            }
            return retVal;
        }


        /// <summary>
        /// Requires both a MET or PradC device and an online connection.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("SimulationVisible")]
        public bool SimulationVisible(DtmMethodArgument arg)
        {
            //for prad (#20954) and met (#20948) => but not for scan
            return (IsMET(arg) || IsPradC(arg)) && IsOnline(arg);
        }

        /// <summary>
        /// Clears both flags, then passes them by ref to each variable or block that the named page
        /// edits. Unlisted pages go to the base class.
        /// </summary>
        public override void GetChangedStatusForPage(ref bool modifed, ref bool invalid, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Page pg, InstanceVariables devData, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters paramList, int blockNo)
        {
            modifed = false;
            invalid = false;
            int ebNo = 0;
            switch (pg.Name)
            {
                case "InputMetScan":
                    // The input page is opened on an FB, so the EB to check is the one its
                    // FbSourceBlock points to. The C62 page instead receives the EB number
                    // directly.
                    ebNo = devData.GetVariable("FbSourceBlock", NamedVariableType.FB, blockNo).ValueInt;
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("EbSensorAddress", NamedVariableType.EB, ebNo));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("EbValueSel", NamedVariableType.EB, ebNo));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("FbSourceBlock", NamedVariableType.FB, blockNo));
                    break;
                case "C62Input":
                    ebNo = blockNo;
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("EbSensorAddress", NamedVariableType.EB, ebNo));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("EbValueSel", NamedVariableType.EB, ebNo));
                    break;
                case "OutputsMetScan":
                    // Output blocks are scanned from 2 and PB blocks from 1. Each one whose source
                    // block maps to the same item number as this FB adds its source-block
                    // variable. AB 1 is left out here and is checked by StoermeldeRelaisPage.
                    int itemNo = ItemNoFromBlockNo(blockNo, "FB", context.DeviceTypeId);
                    for (int abNo = 2; abNo <= devData.GetVariable("MaxAbCount").ValueInt; abNo++)
                    {
                        InstanceVariable relSourceBlock = devData.GetVariable("AbSourceBlock", NamedVariableType.AB, abNo);
                        if (relSourceBlock != null)
                            if (itemNo == ItemNoFromBlockNo(relSourceBlock.ValueInt, "FB", context.DeviceTypeId))
                                GetChangedStatusForVariable(ref modifed, ref invalid, relSourceBlock);
                    }
                    for (int pbNo = 1; pbNo <= devData.GetVariable("MaxPbCount").ValueInt; pbNo++)
                    {
                        InstanceVariable stromSourceBlock = devData.GetVariable("PbSourceBlock", NamedVariableType.PB, pbNo);
                        if (stromSourceBlock != null)
                            if (itemNo == ItemNoFromBlockNo(stromSourceBlock.ValueInt, "FB", context.DeviceTypeId))
                                GetChangedStatusForVariable(ref modifed, ref invalid, stromSourceBlock);
                    }
                    break;
                case "DisplayMetScanPrPage":
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("MenuLanguageSel"));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("PlicscomPageIdSel"));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("Backlight"));
                    // Only output blocks whose AbType is 5 contribute, here with their value
                    // selection. DisplayC62 starts at AB 18 and checks AbSourceBlock instead.
                    for (int abNo = 2; abNo <= devData.GetVariable("MaxAbCount").ValueInt; abNo++)
                    {
                        if (devData.GetVariable("AbType", NamedVariableType.AB, abNo) != null)
                            if (devData.GetVariable("AbType", NamedVariableType.AB, abNo).ValueInt == 5)
                                GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("AbValueSel", NamedVariableType.AB, abNo));
                    }
                    break;
                case "DisplayC62":
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("MenuLanguageSel"));
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("PlicscomPageIdSel"));
                    for (int abNo = 18; abNo <= devData.GetVariable("MaxAbCount").ValueInt; abNo++)
                    {
                        if (devData.GetVariable("AbType", NamedVariableType.AB, abNo) != null)
                            if (devData.GetVariable("AbType", NamedVariableType.AB, abNo).ValueInt == 5)
                                GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("AbSourceBlock", NamedVariableType.AB, abNo));
                    }
                    break;
                case "StoermeldeRelaisPage":
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("AbAlarmSelection", NamedVariableType.AB, 1));
                    break;
                case "C62Messstelle":
                case "ScanMstPage":
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("FbList"));
                    break;
                case "DeviceTrendList":
                    // TB numbers run from 0 to MaxTbCount - 1, whereas MB numbers below run from 1
                    // to MaxMbCount.
                    for (int tbItemNo = 0; tbItemNo < devData.GetVariable("MaxTbCount").ValueInt; tbItemNo++)
                        GetChangedStatusForBlock(ref modifed, ref invalid, devData, "TB", tbItemNo);
                    break;
                case "EventList":
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("MbList"));
                    for (int mbNo = 1; mbNo <= devData.GetVariable("MaxMbCount").ValueInt; mbNo++)
                        GetChangedStatusForBlock(ref modifed, ref invalid, devData, "MB", mbNo);
                    break;
                case "TrendMemoryManagement":
                    for (int tbItemNo = 0; tbItemNo < devData.GetVariable("MaxTbCount").ValueInt; tbItemNo++)
                        GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("TrendMaxMemory", NamedVariableType.TB, tbItemNo));
                    break;
                case "LinearisierungTabelle":
                    int ltNo = blockNo;
                    // A blockNo below 128 is treated as an FB, and its linearisation selection
                    // gives the table number. A blockNo of 128 or more is used as the table number
                    // itself. For example, FB 4 whose FbLinearisationTypeSel is 2 checks LinTabX
                    // of LT 2, while 130 checks LT 130.
                    if (blockNo < 128)
                        ltNo = devData.GetVariable("FbLinearisationTypeSel", NamedVariableType.FB, blockNo).ValueInt;
                    GetChangedStatusForVariable(ref modifed, ref invalid, devData.GetVariable("LinTabX", NamedVariableType.LT, ltNo));
                    break;
                default:
                    base.GetChangedStatusForPage(ref modifed, ref invalid, pg, devData, context, paramList, blockNo);
                    break;
            }
        }

        /// <summary>
        /// Returns the same display name for every context.
        /// </summary>
        public override string GetCompactMvDisplayName(DtmContext context)
        {
            return "compactMsValDisplayMet";
        }

        /// <summary>
        /// 160391 and 161391 depend on IsCommunicationHart. Every other device type id returns
        /// true.
        /// </summary>
        [DtmFunction("HART Eingänge erlaubt")]
        [UsedVariables("CommunicationHardwareSel")]
        public bool DeviceWithHartInput(DtmMethodArgument arg)
        {
            //Geräte mit HART-Eingang: 160391, 161391
            //Geräte mit NAMUR-EingANG: 160624, 160625, 160693
            //Für Geräte mit HART-Eingang muss HART Communication Hardware vorhanden sein also nur auf diese Geräten diese Seite anzeigen falls WHG-Version!
            if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391")
                return IsCommunicationHart(arg);
            else // Alle Met Devices mit NAMUR-Eingang anzeigen!
                return true;
        }

        /// <summary>
        /// Returns the number of linearisation tables for the SubDeviceType. 160662 and unlisted
        /// types give 0.
        /// </summary>
        public int LtCount(InstanceVariables vars)
        {
            int count = 0;
            switch (vars.GetVariable("SubDeviceType").ValueStr)
            {
                case "160624":
                case "160625":
                case "160391":
                case "161391":
                    // These types use MaxLtCount when that variable exists and fall back to 3 when
                    // it does not.
                    if (vars.GetVariable("MaxLtCount") != null)
                        count = vars.GetVariable("MaxLtCount").ValueInt;
                    else
                        count = 3;
                    break;
                case "160693":
                    // For 160693 the count is 15 when the firmware reaches group "I" of
                    // MetVersions (the 1076000 entry) and 3 otherwise. The result is also written
                    // back to MaxLtCount, so calling this changes device data.
                    if (IsCompatibleVersion("I", vars))
                        count = 15;
                    else
                        count = 3;
                    vars.GetVariable("MaxLtCount").ValueInt = count;
                    break;
                case "160662":
                    count = 0;
                    break;
            }
            return count;
        }
    }
}
