/*
 * Builds an XML list of a device's dynamic values, grouped into status, measurement, output and
 * trend blocks, and keeps that list in step with the device's current instance variables. DynList
 * creates a DynValues root with one child element per group. Each group holds entries with empty
 * or "0" values and "---" as formatted text, and the method returns the list as a string.
 * UpdateDynList takes such a list as an XmlDocument, changes it in place, and returns it as a
 * string. It decides for each indexed group whether it is enabled by reading a type or activity
 * variable, and it refreshes unit and format attributes on enabled measurement and output entries.
 * SetDeviceStatus reads the SB_001 status entry and the measurement channels' MstSTATUS entries
 * and writes a summary into DeviceStatus/STATUS. Both methods depend on the element names and the
 * three-digit group suffixes that DynList produces, so the list has to be built by DynList before
 * either of them runs.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Holds the device data, parameter list, context and text provider given at construction, and
    /// DynList and UpdateDynList read them from these fields. SetDeviceStatus is static, uses none
    /// of the fields, and works only on the document and the text provider it is passed.
    /// </summary>
    public class DynValuesMetList
    {
        /// <summary>
        /// Instance variables are looked up by name, block name and index, as in
        /// GetVariable("EbType", "EB", idx). The Max*Count variables read from here decide how many
        /// groups of each kind DynList builds.
        /// </summary>
        InstanceVariables devData;
        /// <summary>
        /// The parameter list is only passed into the indexed DtmMethodArgument objects that
        /// DynList builds for the EB and MST checks.
        /// </summary>
        Parameters parList;
        /// <summary>
        /// The context supplies DeviceTypeId, which selects optional groups and unit handling in
        /// both methods, and FunctionNameSpace, which selects the method set in DynList.
        /// </summary>
        DtmContext context;
        /// <summary>
        /// The text provider is only passed into the DtmMethodArgument objects used for the device
        /// method checks in DynList.
        /// </summary>
        TextProvider dictionary;
        /// <summary>
        /// Stores the four references and reads nothing from them. The device data is queried only
        /// when DynList or UpdateDynList runs.
        /// </summary>
        public DynValuesMetList(DtmContext context, InstanceVariables devData, Parameters parList, TextProvider dictionary)
        {
            this.devData = devData;
            this.parList = parList;
            this.context = context;
            this.dictionary = dictionary;
        }

        //------------------------------------------------------------------
        public string DynList()
        {
            // Builds the groups in a fixed order: SB_001, DeviceStatus, the optional Totalizer_001
            // and ElectronicTemp_001, NetworkInfo, SimCardInfo, the optional SIL_CPU, and then the
            // EB_, MST_, AB_, PB_ and TB_ groups. Device type, firmware version checks and the
            // device variables read during the build decide which groups and entries are created.
            DtmMethodArgument args;
            MetScanPrMethods met;
            XmlElement root_debug;
            XmlElement node;
            XmlDocument doc = new XmlDocument();
            // The root keeps the simulation and communication-error flags at "0". All groups are
            // appended below it as direct children.
            doc.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");

            // Later this holds a change counter variable name. The AB loop passes it to
            // GetVariable to test whether an output block exists at an index.
            string dynVarListDebugStr = "";
            // Holds the block name passed to GetVariable. It is reassigned before each block
            // section: "EB", "FB", "AB", "PB" and then "TB".
            string rcname = "";
            // The method set is chosen by the context's function namespace. The calls below assume
            // it is a MetScanPrMethods instance.
            met = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

            // One UnitList serves every group built here. Unit(code) turns a numeric unit code
            // into the text stored in unitStr, for example Unit(57) for the percentage entries.
            UnitList units = new UnitList(2); 
            //---------------------------------------------------------------
            //* 001
            node = doc.CreateElement("SB_001");
            // SB_001 is built enabled, and UpdateDynList's "SB_" case also always enables it. Its
            // entries therefore stay part of every refreshed list.
            node.SetAttribute("enabled",  "1");
            doc.DocumentElement.AppendChild(node);
            // Each group is appended first and then looked up by path so its entries can be added
            // to it.
            root_debug = (XmlElement)doc.SelectSingleNode("DynValues/SB_001");
            // SetDeviceStatus reads this entry. Its status attribute decides whether a summary is
            // made, and its valueStr must then parse as an integer.
            node = doc.CreateElement("STATUS");
            node.SetAttribute("enabled",       "1");
            node.SetAttribute("idx",           "");
            node.SetAttribute("valueStr",      "");
            node.SetAttribute("valueStrFm",    "---");
            node.SetAttribute("status",        "");
            node.SetAttribute("nameId",    "");
            node.SetAttribute("unitCode",      "");
            node.SetAttribute("unitStr",       "");
            // pnr and the i attributes are stored as given. STATUS entries in other groups use the
            // same pnr 72 with different i values: EB uses i2 "1", MST uses "2" and AB uses "3".
            node.SetAttribute("pnr",               "72");
            node.SetAttribute("i1",                "1");
            node.SetAttribute("i2",                "0");
            root_debug.AppendChild(node);

            // SystemTime and the time entries after it are built without an enabled attribute.
            // UpdateDynList adds enabled "1" to every child of SB_001, except on the early-return
            // path for device type 160662.
            node = doc.CreateElement("SystemTime");
            node.SetAttribute("valueStr",      "");
            node.SetAttribute("valueStrFm",    "---");
            node.SetAttribute("status",        "");
            root_debug.AppendChild(node);

            // Starts at "0" instead of empty. timeUploadCount and timeFormat are written here as
            // fixed values, and no method in this class changes them later.
            node = doc.CreateElement("SystemTimeDifference");
            node.SetAttribute("valueStr",      "0");
            node.SetAttribute("valueStrFm",    "---");
            node.SetAttribute("status",        "");
            node.SetAttribute("timeUploadCount",    "123");
            node.SetAttribute("timeFormat",    "0");
            root_debug.AppendChild(node);

            // Like SystemTimeDifference, this entry starts with a numeric "0" value and a "---"
            // display text.
            node = doc.CreateElement("OnTime");
            node.SetAttribute("valueStr",      "0");
            node.SetAttribute("valueStrFm",    "---");
            node.SetAttribute("status",        "");
            root_debug.AppendChild(node);


            // This change counter entry has enabled and idx attributes like STATUS, but no unit or
            // parameter fields.
            node = doc.CreateElement("CHANGECOUNTER_EB");
            node.SetAttribute("enabled",       "1");
            node.SetAttribute("idx",           "");
            node.SetAttribute("valueStr",          "");
            node.SetAttribute("valueStrFm",        "");
            node.SetAttribute("status",            "");
            node.SetAttribute("nameId",     "");
            root_debug.AppendChild(node);


            //------------------------------------------------------------------
            //* DEVICE STATUS
            node = doc.CreateElement("DeviceStatus");
            // DeviceStatus is built disabled. UpdateDynList skips it by name, so this flag is kept
            // across updates.
            node.SetAttribute("enabled",  "0");
            doc.DocumentElement.AppendChild(node);

            root_debug = (XmlElement)doc.SelectSingleNode("DynValues/DeviceStatus");
            // This entry is where SetDeviceStatus writes its result, replacing valueStr and
            // valueStrFm. It is built disabled like its group.
            node = doc.CreateElement("STATUS");
            node.SetAttribute("enabled",       "0");
            node.SetAttribute("valueStr",      "");
            node.SetAttribute("valueStrFm",    "---");
            node.SetAttribute("status",        "");
            node.SetAttribute("nameId",    "");
            root_debug.AppendChild(node);

            // Totalizer and SIL groups exist only for device types 160391 and 161391. The
            // electronics temperature group exists for 161391 only.
            if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")
            {
                // Totalizer_001 is built enabled. UpdateDynList's "Tot" case keeps it as it is, so
                // its MW_phys entry stays disabled there too.
                node = doc.CreateElement("Totalizer_001");
                node.SetAttribute("enabled",   "1");
                doc.DocumentElement.AppendChild(node);
                root_debug = (XmlElement)doc.SelectSingleNode("DynValues/Totalizer_001");
                node = doc.CreateElement("MW_phys");
                node.SetAttribute("enabled",       "0");
                node.SetAttribute("valueStr",      "");
                node.SetAttribute("valueStrFm",    "---");
                node.SetAttribute("status",        "");
                node.SetAttribute("nameId",    "textA_sId_55");
                node.SetAttribute("unitCode",      "");
                node.SetAttribute("unitStr",       "---");
                root_debug.AppendChild(node);
            }

            // These arguments carry no index and are used only by the SIM card check below. The EB
            // and MST loops replace them with indexed arguments.
            args = new DtmMethodArgument(devData, context, dictionary);
            if (context.DeviceTypeId == "161391")
            {
                // Uses the same entry layout as the totalizer, with its own nameId text key.
                // UpdateDynList's "Ele" case keeps the flags as they were built.
                node = doc.CreateElement("ElectronicTemp_001");
                node.SetAttribute("enabled", "1");
                doc.DocumentElement.AppendChild(node);
                root_debug = (XmlElement)doc.SelectSingleNode("DynValues/ElectronicTemp_001");
                node = doc.CreateElement("MW_phys");
                node.SetAttribute("enabled", "0");
                node.SetAttribute("valueStr", "");
                node.SetAttribute("valueStrFm", "---");
                node.SetAttribute("status", "");
                node.SetAttribute("nameId", "textB_sId_205");
                node.SetAttribute("unitCode", "");
                node.SetAttribute("unitStr", "---");
                root_debug.AppendChild(node);
            }


            //------------------------------------------------------------------
            //* NETWORK status
            node = doc.CreateElement("NetworkInfo");
            // NetworkInfo is built disabled and is skipped by name in UpdateDynList, so its
            // entries keep enabled "0" there.
            node.SetAttribute("enabled", "0");
            doc.DocumentElement.AppendChild(node);

            root_debug = (XmlElement)doc.SelectSingleNode("DynValues/NetworkInfo");
            // Nine network entries, 0 to 8, are indexed through i2. Entries 0 to 6 are shown as IP
            // addresses and 7 and 8 as times.
            for (int i = 0; i <= 8; i++)
            {
                // The entry names ip_info_data_0 to ip_info_data_8 are never parsed for an index.
                // UpdateDynList only takes indexes from direct children of the root, and it skips
                // this group.
                node = doc.CreateElement("ip_info_data_" + i);
                node.SetAttribute("enabled",       "0");
                node.SetAttribute("valueStr",      "");
                node.SetAttribute("valueStrFm",    "---");
                node.SetAttribute("status",        "");
                node.SetAttribute("nameId",    "");
                if (i < 7)
                    node.SetAttribute("type", "ipAddress");
                else
                    node.SetAttribute("type", "time");
                
                node.SetAttribute("idx",           "");
                node.SetAttribute("pnr",               "98");
                node.SetAttribute("i1",                "1");
                // i2 carries the loop counter. For example, ip_info_data_7 gets i2 "7" and type
                // "time", while ip_info_data_6 gets i2 "6" and type "ipAddress".
                node.SetAttribute("i2",                i.ToString());
                root_debug.AppendChild(node);
            }

            //------------------------------------------------------------------
            //* SimCard info
            node = doc.CreateElement("SimCardInfo");
            // The group element is created even when no SIM data is available, so the list always
            // contains a SimCardInfo element, which may have no children.
            node.SetAttribute("enabled", "0");
            doc.DocumentElement.AppendChild(node);

            // SIM card entries are only added when the firmware matches version "U" and the device
            // reports that SIM data is available. Otherwise the group stays empty.
            if (met.IsCompatibleVersion("U", devData) && met.SimCardInfoAvailable(args))
            {
                root_debug = (XmlElement)doc.SelectSingleNode("DynValues/SimCardInfo");
                // The two SIM entries have no enabled, nameId or unit attributes, only a value, a
                // display text and a status.
                node = doc.CreateElement("SIMCARD_ID");
                node.SetAttribute("valueStr", "");
                node.SetAttribute("valueStrFm", "---");
                node.SetAttribute("status", "");
                root_debug.AppendChild(node);

                node = doc.CreateElement("SIMCARD_STATIONARYDATA");
                node.SetAttribute("valueStr", "");
                node.SetAttribute("valueStrFm", "---");
                node.SetAttribute("status", "");
                root_debug.AppendChild(node);
            }

            //------------------------------------------------------------------
            //* SIL
            if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")
            {
                // SIL_CPU is built disabled and UpdateDynList skips it by name.
                node = doc.CreateElement("SIL_CPU");
                node.SetAttribute("enabled",   "0");
                doc.DocumentElement.AppendChild(node);

                root_debug = (XmlElement)doc.SelectSingleNode("DynValues/SIL_CPU");
                // This entry writes unit code "39" and the text "mA" directly instead of asking
                // UnitList. It also carries the simulation attributes and enables simulation.
                node = doc.CreateElement("MW_phys");
                node.SetAttribute("enabled",       "0");
                node.SetAttribute("valueStr",      "0");
                node.SetAttribute("valueStrFm",    "---");
                node.SetAttribute("status",        "");
                node.SetAttribute("nameId",    "3502");
                node.SetAttribute("unitCode",      "39");
                node.SetAttribute("unitStr",       "mA");
                node.SetAttribute("simulation", "0");
                node.SetAttribute("simulationValue", "0");
                node.SetAttribute("simulationEnabled", "1");
                root_debug.AppendChild(node);
                // SilState starts at "0" and has no nameId. Its unit fields are empty and "---".
                node = doc.CreateElement("SilState");
                node.SetAttribute("enabled", "0");
                node.SetAttribute("valueStr", "0");
                node.SetAttribute("valueStrFm", "---");
                node.SetAttribute("status", "");
                node.SetAttribute("unitCode", "");
                node.SetAttribute("unitStr", "---");
                root_debug.AppendChild(node);
            }


            //------------------------------------------------------------------
            //* 006
            rcname = "EB";

            dynVarListDebugStr = "EbChangeCounter";
            // EB
            for (int idx = 1; idx <= devData.GetVariable("MaxEbCount").ValueInt; idx++)
            {
                // Each index gets its own argument object carrying idx and the parameter list, so
                // IsMstActive checks that index.
                args = new DtmMethodArgument(devData, context, dictionary, idx, parList);
                // For example, with a MaxEbCount of 20, indices 11 to 14 and 16 are always
                // considered, and 15 only if IsMstActive returns true for it. With a MaxEbCount of
                // 12, only 11 and 12 of the fixed ones are reached.
                if ((idx == 16) || (met.IsMstActive(args)) || (idx >= 11 && idx <= 14))
                {
                    // EbType is read from the "EB" block at the same index as the group that will
                    // be built.
                    InstanceVariable var = devData.GetVariable("EbType", rcname, idx);

                    // A listed index whose EbType variable is missing gets no group at all.
                    if (var == null)
                    {
                        continue;
                    }

                    // The EbType value picks the child entries. 4 adds a statistics entry, 1 adds
                    // a switch value before STATUS, and any other value gives STATUS only.
                    string tagextension = "STATUS";
                    if (var.ValueInt == 4)
                        tagextension = "STATUS;STATISTIK";
                    if (var.ValueInt == 1)
                        tagextension = "MW_schalt;STATUS";
                    // The index is formatted as three digits because UpdateDynList parses the last
                    // three characters of the group name back into the index.
                    node = doc.CreateElement("EB_" + idx.ToString("000"));
                    node.SetAttribute("enabled",   "1");
                    doc.DocumentElement.AppendChild(node);
                    // For example, EbType 4 splits into "STATUS" and "STATISTIK", so that group
                    // gets two children in that order, and EbType 1 gives "MW_schalt" followed by
                    // "STATUS".
                    string[] variables = tagextension.Split(';');
                    for (int i = 0; i < variables.Length; i++)
                    {

                        // This looks up the group just appended by name. It relies on each EB_
                        // name being unique in the document.
                        root_debug = (XmlElement)doc.SelectSingleNode("DynValues/EB_" + idx.ToString("000"));
                        // Every EB entry starts with the same empty value and unit fields. Only
                        // STATISTIK and STATUS get extra attributes below, so an EB MW_schalt
                        // entry has no pnr or unit values.
                        node = doc.CreateElement(variables[i]);
                        node.SetAttribute("enabled", "1");
                        node.SetAttribute("idx", "");
                        node.SetAttribute("valueStr", "");
                        node.SetAttribute("valueStrFm", "---");
                        node.SetAttribute("status", "");
                        node.SetAttribute("nameId", "");
                        node.SetAttribute("unitCode", "");
                        node.SetAttribute("unitStr", "");
                        if (variables[i] == "STATISTIK")
                            node.SetAttribute("label", idx.ToString());
                        if (variables[i] == "STATUS")
                        {
                            node.SetAttribute("pnr", "72");
                            node.SetAttribute("i1", "n");
                            node.SetAttribute("i2", "1");
                        }
                        // simulationEnabled is set on every EB entry, including STATUS and
                        // STATISTIK.
                        node.SetAttribute("simulationEnabled", "1");
                        root_debug.AppendChild(node);
                    }
                }
            }

            // Measurement groups are only created for active channels. UpdateDynList later
            // switches these on or off from FbType.
            for (int idx = 1; idx <= devData.GetVariable("MaxMstCount").ValueInt; idx++)
            {
                // A new indexed argument is built for each channel, so IsMstActive checks this
                // channel's index.
                args = new DtmMethodArgument(devData, context, dictionary, idx, parList);
                if (met.IsMstActive(args))
                {
                    // MST groups are only created for active channels, so the numbers can have
                    // gaps. For example, MST_001 and MST_003 can exist without MST_002.
                    node = doc.CreateElement("MST_" + idx.ToString("000"));
                    node.SetAttribute("enabled", "1");
                    doc.DocumentElement.AppendChild(node);
                    // This is the default entry list, and entries are appended in this order.
                    string tagextension = "MW_phys;MW_proz;MW_linproz;MW_skal;STATUS;MstSTATUS";
                    // Device type 160662 adds a switch value from channel 4 upward. Its unit
                    // fields stay empty, as in the cases below.
                    if ((context.DeviceTypeId == "160662") && (idx >= 4))
                        tagextension = "MW_phys;MW_proz;MW_linproz;MW_skal;MW_schalt;STATUS;MstSTATUS";
                    // Firmware matching version "R" also gets a sensor status entry at the end of
                    // each channel.
                    if (met.IsCompatibleVersion("R", devData))
                        tagextension = tagextension + ";SensorSTATUS";
                    // Measurement channel settings are read from the FB block with the same index.
                    rcname = "FB";
                    // For example, device 160662 at channel 5 with firmware matching "R" yields
                    // eight entries, in this order: MW_phys, MW_proz, MW_linproz, MW_skal,
                    // MW_schalt, STATUS, MstSTATUS, SensorSTATUS.
                    string[] variables = tagextension.Split(';');
                    for (int i = 0; i < variables.Length; i++)
                    {
                        // The group lookup is repeated for each entry and finds the same MST_
                        // element each time, because the name is unique in the document.
                        root_debug = (XmlElement)doc.SelectSingleNode("DynValues/MST_" + idx.ToString("000"));

                        node = doc.CreateElement(variables[i]);
                        node.SetAttribute("enabled", "1");
                        node.SetAttribute("idx", "");
                        node.SetAttribute("valueStr", "");
                        node.SetAttribute("valueStrFm", "---");
                        node.SetAttribute("status", "");
                        switch (variables[i])
                        {
                            case "MW_schalt":
                                if (context.DeviceTypeId == "160662")
                                {
                                    node.SetAttribute("unitCode", "");
                                    node.SetAttribute("unitStr", "");
                                    node.SetAttribute("formatInfo", "");
                                }
                                else
                                {
                                    // Units are looked up by the selected unit code, and the code
                                    // is also stored as text so the display can compare it later.
                                    node.SetAttribute("unitCode", devData.GetVariable("FbUnitSel", rcname, idx).ValueStr);
                                    node.SetAttribute("unitStr", units.Unit(devData.GetVariable("FbUnitSel", rcname, idx).ValueInt));
                                    node.SetAttribute("formatInfo", devData.GetVariable("FbAdjustFormat", rcname, idx).ValueStr);
                                }
                                // MW_schalt gets the same nameId and parameter fields as MW_phys
                                // below.
                                node.SetAttribute("nameId", "3804");
                                node.SetAttribute("pnr", "27");
                                node.SetAttribute("i1", "0");
                                node.SetAttribute("i2", "meh");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "2");
                                node.SetAttribute("simulation", "0");
                                node.SetAttribute("simulationValue", "0");
                                node.SetAttribute("simulationEnabled", "1");
                                break;
                            case "MW_proz":
                                // MW_proz uses the fixed unit code 57 both as unitCode and as i2.
                                // UpdateDynList does not refresh it, so these values stay as
                                // written.
                                node.SetAttribute("unitCode", "57");
                                node.SetAttribute("unitStr", units.Unit(57));
                                node.SetAttribute("formatInfo", "2");
                                node.SetAttribute("nameId", "9");
                                node.SetAttribute("pnr", "27");
                                node.SetAttribute("i1", "1");
                                node.SetAttribute("i2", "57");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "2");
                                node.SetAttribute("simulation", "0");
                                node.SetAttribute("simulationValue", "0");
                                node.SetAttribute("simulationEnabled", "1");
                                break;
                            case "MW_linproz":
                                // MW_linproz keeps unit code 57 like MW_proz but uses i2 "106" and
                                // i1 "2".
                                node.SetAttribute("unitCode", "57");
                                node.SetAttribute("unitStr", units.Unit(57));
                                node.SetAttribute("formatInfo", "2");
                                node.SetAttribute("nameId", "11");
                                node.SetAttribute("pnr", "27");
                                node.SetAttribute("i1", "2");
                                node.SetAttribute("i2", "106");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "2");
                                node.SetAttribute("simulation", "0");
                                node.SetAttribute("simulationValue", "0");
                                node.SetAttribute("simulationEnabled", "1");
                                break;
                            case "MW_skal":
                                if (context.DeviceTypeId == "160662")
                                {
                                    node.SetAttribute("unitCode", "");
                                    node.SetAttribute("unitStr", "");
                                    node.SetAttribute("formatInfo", "");
                                }
                                else
                                {
                                    // The scaling unit and format come from FbScalingUnitSel and
                                    // FbScalingFormat. UpdateDynList reads the same variables when
                                    // it refreshes MW_skal in an enabled group.
                                    node.SetAttribute("unitCode", devData.GetVariable("FbScalingUnitSel", rcname, idx).ValueStr);
                                    node.SetAttribute("unitStr", units.Unit(devData.GetVariable("FbScalingUnitSel", rcname, idx).ValueInt));
                                    node.SetAttribute("formatInfo", devData.GetVariable("FbScalingFormat", rcname, idx).ValueStr);
                                }
                                node.SetAttribute("nameId", "10");
                                node.SetAttribute("pnr", "27");
                                node.SetAttribute("i1", "3");
                                node.SetAttribute("i2", "250");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "2");
                                node.SetAttribute("simulation", "0");
                                node.SetAttribute("simulationValue", "0");
                                node.SetAttribute("simulationEnabled", "1");
                                break;
                            case "MW_phys":
                                if (context.DeviceTypeId == "160662")
                                {
                                    node.SetAttribute("unitCode", "");
                                    node.SetAttribute("unitStr", "");
                                    node.SetAttribute("formatInfo", "");

                                }
                                else
                                {
                                    // These are the same variables UpdateDynList rereads for
                                    // MW_phys, so a later unit change reaches the list once
                                    // UpdateDynList runs.
                                    node.SetAttribute("unitCode", devData.GetVariable("FbUnitSel", rcname, idx).ValueStr);
                                    node.SetAttribute("unitStr", units.Unit(devData.GetVariable("FbUnitSel", rcname, idx).ValueInt));
                                    node.SetAttribute("formatInfo", devData.GetVariable("FbAdjustFormat", rcname, idx).ValueStr);
                                }

                                // MW_phys and MW_schalt share identical nameId, pnr and i
                                // attributes. Only the element name tells them apart.
                                node.SetAttribute("nameId", "3804");
                                node.SetAttribute("pnr", "27");
                                node.SetAttribute("i1", "0");
                                node.SetAttribute("i2", "meh");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "2");
                                node.SetAttribute("simulation", "0");
                                node.SetAttribute("simulationValue", "0");
                                node.SetAttribute("simulationEnabled", "1");
                                break;
                            case "STATUS":
                                // The MST STATUS entry gets no nameId or unit attributes, unlike
                                // the EB and AB STATUS entries, which set them empty.
                                node.SetAttribute("pnr", "72");
                                node.SetAttribute("i1", "n");
                                node.SetAttribute("i2", "2");
                                break;
                            case "MstSTATUS":
                                // SetDeviceStatus inspects the valueStr of this entry. It starts
                                // empty here.
                                node.SetAttribute("pnr", "157");
                                node.SetAttribute("i1", "n");
                                break;
                            case "SensorSTATUS":
                                // SensorSTATUS is named by a text key instead of a numeric nameId,
                                // and it is the only MST entry with i4 "1".
                                node.SetAttribute("nameId", "textA_sId_121022_162704");
                                node.SetAttribute("pnr", "225");
                                node.SetAttribute("i1", "0");
                                node.SetAttribute("i2", "0");
                                node.SetAttribute("i3", "n");
                                node.SetAttribute("i4", "1");
                                break;
                        }
                        root_debug.AppendChild(node);
                    }
                }
            }

            dynVarListDebugStr = "AbChangeCounter";
            rcname = "AB";
            // AB 
            for (int idx = 1; idx <= devData.GetVariable("MaxAbCount").ValueInt; idx++)
                if (devData.GetVariable(dynVarListDebugStr, rcname, idx) != null)
                {
                    node = doc.CreateElement("AB_" + idx.ToString("000"));
                    node.SetAttribute("enabled", "1");
                    doc.DocumentElement.AppendChild(node);

                    root_debug = (XmlElement)doc.SelectSingleNode("DynValues/AB_" + idx.ToString("000"));

                    // AbType 1, 6, 8 and 13 are treated as switching outputs and the rest as
                    // analog outputs in mA (unit code 39). Simulation is allowed for switching
                    // outputs other than 6, and for analog types 3 and 10 only.
                    int abtype = devData.GetVariable("AbType", rcname, idx).ValueInt;
                    switch (abtype)
                    {
                        case 1:
                        case 6:
                        case 8:
                        case 13:
                            node = doc.CreateElement("MW_schalt");
                            node.SetAttribute("enabled", "1");
                            node.SetAttribute("idx", "");
                            node.SetAttribute("valueStr", "");
                            node.SetAttribute("valueStrFm", "---");
                            node.SetAttribute("status", "");
                            node.SetAttribute("nameId", "");
                            node.SetAttribute("unitCode", "");
                            node.SetAttribute("unitStr", "");
                            node.SetAttribute("pnr", "27");
                            node.SetAttribute("i1", "0");
                            // Switching outputs get i2 "250" and empty unit fields. The analog
                            // branch below uses i2 "39" together with unit code 39.
                            node.SetAttribute("i2", "250");
                            node.SetAttribute("i3", "n");
                            node.SetAttribute("i4", "3");
                            node.SetAttribute("simulation", "0");
                            node.SetAttribute("simulationValue", "0");
                            // Within the switching types, only 6 turns simulation off. For
                            // example, types 1, 8 and 13 all get simulationEnabled "1".
                            if (abtype == 6)
                                node.SetAttribute("simulationEnabled", "0");
                            else
                                node.SetAttribute("simulationEnabled", "1");
                            root_debug.AppendChild(node);
                            break;
                        default:
                            node = doc.CreateElement("MW_phys");
                            node.SetAttribute("enabled", "1");
                            node.SetAttribute("idx", "");
                            node.SetAttribute("valueStr", "");
                            node.SetAttribute("valueStrFm", "---");
                            node.SetAttribute("status", "");
                            node.SetAttribute("nameId", "");
                            node.SetAttribute("unitCode", "39");
                            node.SetAttribute("unitStr", units.Unit(39));
                            node.SetAttribute("formatInfo", "2");
                            node.SetAttribute("pnr", "27");
                            node.SetAttribute("i1", "0");
                            node.SetAttribute("i2", "39");
                            node.SetAttribute("i3", "n");
                            node.SetAttribute("i4", "3");
                            node.SetAttribute("simulation", "0");
                            node.SetAttribute("simulationValue", "0");
                            if (abtype == 3 || abtype == 10)
                                node.SetAttribute("simulationEnabled", "1");
                            else
                                node.SetAttribute("simulationEnabled", "0");
                            root_debug.AppendChild(node);
                            break;
                    }
                    // Every AB group gets this STATUS entry after its value entry, whatever the
                    // output type.
                    node = doc.CreateElement("STATUS");
                    node.SetAttribute("enabled", "1");
                    node.SetAttribute("idx", "");
                    node.SetAttribute("valueStr", "");
                    node.SetAttribute("valueStrFm", "---");
                    node.SetAttribute("status", "");
                    node.SetAttribute("nameId", "");
                    node.SetAttribute("unitCode", "");
                    node.SetAttribute("unitStr", "");
                    node.SetAttribute("pnr", "72");
                    node.SetAttribute("i1", "n");
                    node.SetAttribute("i2", "3");
                    root_debug.AppendChild(node);
                    // Only AbType 1 and 13 also get a relay statistics entry, tagged with the
                    // output index.
                    switch (devData.GetVariable("AbType", rcname, idx).ValueInt)
                    {
                        case 1:
                        case 13:
                            node = doc.CreateElement("RelaisStatistic");
                            node.SetAttribute("enabled", "1");
                            // idx holds the plain output index, for example "13", while every
                            // other entry built in this method leaves idx empty.
                            node.SetAttribute("idx", idx.ToString());
                            node.SetAttribute("valueStr", "");
                            node.SetAttribute("valueStrFm", "---");
                            node.SetAttribute("status", "");
                            node.SetAttribute("nameId", "6394");
                            node.SetAttribute("unitCode", "");
                            node.SetAttribute("unitStr", "");
                            root_debug.AppendChild(node);
                            break;
                        default:
                            break;
                    }
                }

            rcname = "PB";
            // Every index from 1 to MaxPbCount gets a group. Unlike EB, MST and AB, PB groups have
            // no presence or activity test here.
            for (int idx = 1; idx <= devData.GetVariable("MaxPbCount").ValueInt; idx++)
            {
                // Output groups start disabled. UpdateDynList enables them from PbSourceBlock.
                node = doc.CreateElement("PB_" + idx.ToString("000"));
                node.SetAttribute("enabled", "0");
                doc.DocumentElement.AppendChild(node);

                string tagextension = "MW_phys;STATUS";
                string[] variables = tagextension.Split(';');
                for (int i = 0; i < variables.Length; i++)
                {
                    root_debug = (XmlElement)doc.SelectSingleNode("DynValues/PB_" + idx.ToString("000"));
                    node = doc.CreateElement(variables[i]);
                    node.SetAttribute("enabled", "1");
                    node.SetAttribute("idx", "");
                    node.SetAttribute("valueStr", "");
                    node.SetAttribute("valueStrFm", "---");
                    node.SetAttribute("status", "");
                    node.SetAttribute("nameId", "");
                    // MW_phys and STATUS both take the unit and decimal format of their block, so
                    // a PB STATUS entry carries units too. UpdateDynList rewrites these three
                    // attributes on both entries when the group is enabled.
                    node.SetAttribute("unitCode", devData.GetVariable("PbUnitSel", rcname, idx).ValueStr);
                    node.SetAttribute("unitStr", units.Unit(devData.GetVariable("PbUnitSel", rcname, idx).ValueInt));
                    node.SetAttribute("formatInfo", devData.GetVariable("PbDecimalPointWord", rcname, idx).ValueStr);
                    root_debug.AppendChild(node);
                }
            }
            rcname = "TB";
            // Trend groups are numbered from 0 to MaxTbCount-1, unlike the other groups, which
            // start at 1. For example, a MaxTbCount of 4 gives TB_000 to TB_003.
            for (int idx = 0; idx <= devData.GetVariable("MaxTbCount").ValueInt - 1; idx++)
            {
                // Trend groups start disabled and are enabled from TrendActive. Each entry here is
                // a DynVar element that carries its name in the "name" attribute.
                node = doc.CreateElement("TB_" + idx.ToString("000"));
                node.SetAttribute("enabled", "0");
                doc.DocumentElement.AppendChild(node);

                // Six trend entries are built for each group. Each starts with valueStr "0" and
                // has no unit fields.
                string tagextension = "TrendAction;TrendCount;TrendStatus;MW_COUNTMAX;MW_START;MW_END";
                string[] variables = tagextension.Split(';');
                for (int i = 0; i < variables.Length; i++)
                {
                    root_debug = (XmlElement)doc.SelectSingleNode("DynValues/TB_" + idx.ToString("000"));
                    // All trend entries share the element name DynVar, so within a group they
                    // differ only by their name attribute.
                    node = doc.CreateElement("DynVar");
                    node.SetAttribute("enabled", "1");
                    node.SetAttribute("name", variables[i]);
                    node.SetAttribute("idx", "");
                    node.SetAttribute("valueStr", "0");
                    node.SetAttribute("valueStrFm", "---");
                    node.SetAttribute("status", "");
                    root_debug.AppendChild(node);
                }
            }


            // The document was loaded without an XML declaration, so the returned string starts
            // directly with the DynValues element.
            return doc.InnerXml.ToString();
        }

        /// <summary>
        /// Processes each root group in document order. It decides from the current device
        /// variables whether the group is enabled and copies that flag onto all its children. For
        /// enabled MST and PB groups it also rewrites unit and format attributes. dynVersion only
        /// matters for PB groups. The passed document itself is changed, and the returned string is
        /// its serialized form.
        /// </summary>
        public string UpdateDynList(int dynVersion, XmlDocument dynVarListDoc)
        {
            // A new UnitList is built for each call and turns unit codes into text in the same way
            // as in DynList.
            UnitList units = new UnitList(2);

            // Only direct children of DynValues are visited. Their entries are handled in the
            // inner loops below.
            foreach (XmlElement node in dynVarListDoc.SelectNodes("DynValues/*"))
            {
                // These groups have no index suffix, so they keep the enabled state set when the
                // list was built.
                if ((node.Name == "DeviceStatus") || (node.Name == "NetworkInfo") || (node.Name == "SimCardInfo") || (node.Name == "SIL_CPU"))
                    continue;
                // Every group name handled here ends in a three-digit index, e.g. "EB_012" gives
                // 12 and "EB_", and "MST_003" gives 3 and "MST". A root child without that suffix
                // throws a FormatException, so the groups without an index are skipped just above.
                int groupidx = int.Parse(node.Name.Substring(node.Name.Length - 3));
                // The first three characters pick the rule. For measurement groups this is "MST"
                // without the underscore, which is why that case label differs from the others.
                string type = node.Name.Substring(0, 3);
                // A group whose prefix matches no case below keeps false and is disabled along
                // with all its children.
                bool enabled = false;
                switch (type)
                {
                    // SB_ groups are always enabled, so each of their children is set to enabled
                    // "1" below unless the device type is 160662.
                    case "SB_":
                        enabled = true;
                        break;

                    case "Tot":
                    case "Ele":
                        // Totalizer and electronics temperature groups keep the enabled state set
                        // when the list was built; their entries name no parameter to read.
                        continue;

                    case "EB_":
                        // A group is active only when its type variable exists and is nonzero. A
                        // missing variable disables it and causes no error.
                        if ((devData.GetVariable("EbType", "EB", groupidx) != null) && (devData.GetVariable("EbType", "EB", groupidx).ValueInt != 0))
                            enabled = true;
                        break;

                    // MST groups follow FbType in the FB block at the same index. For example,
                    // MST_003 reads FbType at FB index 3.
                    case "MST":
                        if ((devData.GetVariable("FbType", "FB", groupidx) != null) && (devData.GetVariable("FbType", "FB", groupidx).ValueInt != 0))
                            enabled = true;
                        break;

                    // AB groups follow AbType. An AbType of 0 disables a group that DynList
                    // created because its change counter existed.
                    case "AB_":
                        {
                            if ((devData.GetVariable("AbType", "AB", groupidx) != null) && (devData.GetVariable("AbType", "AB", groupidx).ValueInt != 0))
                                enabled = true;
                        }
                        break;

                    case "PB_":
                        {
                            // Output groups are only switched on for list version 2 when they have
                            // a nonzero source block. With any other version they are always
                            // disabled.
                            if (
                                (dynVersion == 2)
                                && (devData.GetVariable("PbSourceBlock", "PB", groupidx) != null)
                                && (devData.GetVariable("PbSourceBlock", "PB", groupidx).ValueInt != 0)
                                )
                                enabled = true;
                        }
                        break;

                    // TB groups read TrendActive at their zero-based index, so TB_000 checks index
                    // 0.
                    case "TB_":
                        if ((devData.GetVariable("TrendActive", "TB", groupidx) != null) && (devData.GetVariable("TrendActive", "TB", groupidx).ValueInt != 0))
                            enabled = true;
                        break;
                }
                if (enabled)
                {
                    node.SetAttribute("enabled", "1");
                    // For device type 160662 only the group flag is set. Its child entries keep
                    // their current enabled state and the empty unit fields they were built with.
                    if (context.DeviceTypeId == "160662")
                    {
                        continue;
                    }
                    // Enabling a group also enables every child and refreshes its unit and format
                    // from the current settings. Units may have changed since DynList built the
                    // entries.
                    foreach (XmlElement element in node.SelectNodes("*"))
                    {
                        // Every child of an enabled group gets enabled "1". This includes entries
                        // that DynList built disabled or without the attribute, such as the time
                        // entries under SB_001.
                        element.SetAttribute("enabled", "1");
                        switch (type)
                        {
                            // Among MST entries, only MW_phys and MW_skal get new unit and format
                            // values. All others keep what DynList wrote.
                            case "MST":
                                switch (element.Name)
                                {
                                    case "MW_phys":
                                        element.SetAttribute("unitCode", devData.GetVariable("FbUnitSel", "FB", groupidx).ValueStr);
                                        element.SetAttribute("unitStr", units.Unit(devData.GetVariable("FbUnitSel", "FB", groupidx).ValueInt));
                                        element.SetAttribute("formatInfo", devData.GetVariable("FbAdjustFormat", "FB", groupidx).ValueStr);
                                        break;
                                    case "MW_skal":
                                        element.SetAttribute("unitCode", devData.GetVariable("FbScalingUnitSel", "FB", groupidx).ValueStr);
                                        element.SetAttribute("unitStr", units.Unit(devData.GetVariable("FbScalingUnitSel", "FB", groupidx).ValueInt));
                                        element.SetAttribute("formatInfo", devData.GetVariable("FbScalingFormat", "FB", groupidx).ValueStr);
                                        break;
                                }
                                break;
                            // Enabled AB entries only get the enabled flag. Their unit attributes
                            // stay as DynList built them.
                            case "AB_":
                                break;
                            // Each PB child, MW_phys and STATUS alike, gets the current unit code,
                            // unit text and decimal format of its block.
                            case "PB_":
                                element.SetAttribute("unitCode", devData.GetVariable("PbUnitSel", "PB", groupidx).ValueStr);
                                element.SetAttribute("unitStr", units.Unit(devData.GetVariable("PbUnitSel", "PB", groupidx).ValueInt));
                                element.SetAttribute("formatInfo", devData.GetVariable("PbDecimalPointWord", "PB", groupidx).ValueStr);
                                break;
                        }
                    }
                }
                else
                {
                    // A disabled group disables all of its children, so none of its values are
                    // shown.
                    node.SetAttribute("enabled", "0");
                    foreach (XmlElement element in node.SelectNodes("*"))
                        element.SetAttribute("enabled", "0");
                }
            }
            // Returns the changed document as a string. The caller's XmlDocument holds the same
            // changes.
            return dynVarListDoc.InnerXml.ToString();
        }

        /// <summary>
        /// Combines the overall device status with the measurement channel statuses into the
        /// DeviceStatus/STATUS entry of a list built by DynList. It only changes that entry's
        /// valueStr and valueStrFm.
        /// </summary>
        public static void SetDeviceStatus(XmlDocument dynVarList, DtmContext context, TextProvider dictionary)
        {
            // Both STATUS entries are created by DynList, so this expects a list built there. A
            // missing node leads to a NullReferenceException.
            XmlElement target = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus/STATUS");
            XmlElement source = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");

            // Values are only read once the device status entry reports "allDataLoaded". Before
            // that, the summary is shown as "0" with the placeholder "---".
            if (source.GetAttribute("status") == "allDataLoaded")
            {
                // valueStr must hold an integer at this point, or int.Parse throws.
                int receivedDevStatus = int.Parse(source.GetAttribute("valueStr"));
                // For example, a valueStr of "0" takes this branch and checks the channels, while
                // "7" goes to the else branch.
                if (receivedDevStatus == 0)
                {
                    // With device status 0 the text is OK unless a measurement channel reports
                    // otherwise below.
                    target.SetAttribute("valueStrFm", dictionary.Text("5"));            //_sId_5
                    // The OK text with "0" stays in place unless a channel status below differs.
                    target.SetAttribute("valueStr", "0");

                    // Only MstSTATUS entries under MST_ groups count. The first one whose value is
                    // neither "0" nor "29" replaces the OK text and its code becomes the device
                    // status. Later groups are not checked once one has been found.
                    foreach (XmlNode node in dynVarList.SelectNodes("DynValues/*/MstSTATUS"))
                    {
                        // The XPath matches MstSTATUS under any root group, and this check limits
                        // the scan to MST_ groups.
                        if (!node.ParentNode.Name.StartsWith("MST_"))
                            continue;
                        // DynList always sets valueStr on MstSTATUS, so the named item is present
                        // in lists built there.
                        string mstStatus = node.Attributes.GetNamedItem("valueStr").Value;
                        // For example, with channel statuses "0", "29" and "5" in document order,
                        // the first two are skipped and "5" sets valueStr "5" together with the
                        // not-OK text.
                        if ((mstStatus == "0") || (mstStatus == "29"))
                            continue;
                        else
                        {
                            target.SetAttribute("valueStrFm", dictionary.Text("149"));            //_sId_149, not OK
                            target.SetAttribute("valueStr", mstStatus);
                            break;
                        }
                    }
                }
                else
                {
                    // The raw status text is copied as it stands, while the formatted text is
                    // built from the parsed integer.
                    target.SetAttribute("valueStr", source.GetAttribute("valueStr"));  
                    // A nonzero device status is shown as "E" plus three digits, e.g. 7 becomes
                    // "E007".
                    target.SetAttribute("valueStrFm", "E" + receivedDevStatus.ToString("000"));
                }
            }
            else
            {
                // When data is not yet loaded, both fields are reset. Any earlier summary in the
                // entry is overwritten.
                target.SetAttribute("valueStr", "0");  
                target.SetAttribute("valueStrFm", "---");
            }
        }
        
    }

}
