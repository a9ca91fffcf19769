/*
 * Builds an XML skeleton of live-value slots for one device and returns it as a string. DynList
 * starts a fresh document under a DynValues root with simulation and commError set to "0". It then
 * appends fixed SB_001 and DeviceStatus blocks, one EB_ block per usable end value and one MST_
 * block per active measuring point, plus AB_ and PB_ blocks for two device type ids. Each block is
 * named by a prefix and a three-digit number and holds child elements whose value attributes start
 * empty or preset. The document is kept in a field, so UpdateDynList can return it, and the static
 * SetDeviceStatus fills DeviceStatus/STATUS from SB_001/STATUS and the MstSTATUS children of MST_
 * blocks.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;

using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Holds the inputs passed into every DtmMethodArgument it creates, plus the document produced
    /// by the most recent DynList call.
    /// </summary>
    public class DynValuesPradList
    {
        /// <summary>
        /// Read directly for block checks and settings (EbType, MaxMstCount, PbUnitSel,
        /// PbDecimalPointWord) and also handed to each DtmMethodArgument.
        /// </summary>
        private InstanceVariables devData;
        private Parameters parList;
        private DtmContext context;
        private TextProvider dictionary;

        /// <summary>
        /// Replaced on every DynList call and returned by UpdateDynList; it stays null until
        /// DynList has run once.
        /// </summary>
        XmlDocument dynVarList;

        /// <summary>
        /// Only stores the references; nothing is read from them until DynList runs.
        /// </summary>
        public DynValuesPradList(DtmContext context, InstanceVariables devData, Parameters parList, TextProvider dictionary)
        {
            this.devData= devData;
            this.parList= parList;
            this.context= context;
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Appends blocks in a fixed order, which becomes the document order: SB_001, DeviceStatus,
        /// EB_, MST_, then AB_ and PB_ for the matching device types.
        /// </summary>
        public string DynList()
        {
            // A new document on each call keeps repeated calls from piling blocks onto the
            // previous result.
            dynVarList = new XmlDocument();
            dynVarList.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");

            DtmMethodArgument arg;
            MetScanPrMethods methods;

            XmlElement newNode, curNode;
            string curDomain = "";

            // The `as` cast gives null if the namespace resolves to another method class, and the
            // first IsMstActive call needs a non-null value, so FunctionNameSpace must map to
            // MetScanPrMethods.
            methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

            //---------- process values -----------------------

            UnitList unitList = new UnitList(2);

            // SystemBase 001
            {
                // SB_001
                newNode = dynVarList.CreateElement("SB_001");
                newNode.SetAttribute("enabled", "1");
                dynVarList.DocumentElement.AppendChild(newNode);

                // The parent is looked up again by path after it is appended; SelectSingleNode
                // returns the first matching child of DynValues.
                curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

                    // STATUS
                    newNode = dynVarList.CreateElement("STATUS");
                    newNode.SetAttribute("enabled", "1");
                    // SetDeviceStatus later reads status and valueStr of this node; valueStr is
                    // only parsed when status is exactly "0", and it must then hold an integer.
                    newNode.SetAttribute("idx", "");
                    newNode.SetAttribute("valueStr", "");
                    newNode.SetAttribute("valueStrFm", "");
                    newNode.SetAttribute("status", "");
                    newNode.SetAttribute("nameId", "");
                    curNode.AppendChild(newNode);

                curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

                    // SIGNAL
                    newNode = dynVarList.CreateElement("SIGNAL");
                    newNode.SetAttribute("enabled", "1");
                    newNode.SetAttribute("idx", "");
                    newNode.SetAttribute("valueStr", "");
                    newNode.SetAttribute("valueStrFm", "");
                    newNode.SetAttribute("status", "");
                    newNode.SetAttribute("nameId", "");
                    newNode.SetAttribute("unitCode", "");
                    newNode.SetAttribute("unitStr", "");
                    curNode.AppendChild(newNode);

                    // CHANGECOUNTER_EB
                    curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

                    newNode = dynVarList.CreateElement("CHANGECOUNTER_EB");
                    newNode.SetAttribute("enabled", "1");
                    newNode.SetAttribute("idx", "");
                    newNode.SetAttribute("valueStr", "");
                    newNode.SetAttribute("valueStrFm", "");
                    newNode.SetAttribute("status", "");
                    newNode.SetAttribute("nameId", "");
                    curNode.AppendChild(newNode);

                // DeviceStatus
                newNode = dynVarList.CreateElement("DeviceStatus");
                // DeviceStatus and its STATUS start disabled, and STATUS starts with valueStrFm
                // "---". SetDeviceStatus writes the same "---" while SB_001/STATUS has no status
                // of "0".
                newNode.SetAttribute("enabled", "0");
                dynVarList.DocumentElement.AppendChild(newNode);

                curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus");

                    // STATUS
                    newNode = dynVarList.CreateElement("STATUS");
                    newNode.SetAttribute("enabled", "0");
                    newNode.SetAttribute("valueStr", "");
                    newNode.SetAttribute("valueStrFm", "---");
                    newNode.SetAttribute("status", "");
                    newNode.SetAttribute("nameId", "");
                    curNode.AppendChild(newNode);
            }

            // Endbewerte EB

            curDomain = "EB";
            int ifmEB;
            // Items 1 to 3 are tried, and each one's number is the index handed to
            // DtmMethodArgument and IsMstActive.
            for (ifmEB= 1; ifmEB <= 3; ifmEB++)
            {
                arg= new DtmMethodArgument(devData, context, dictionary, ifmEB, parList);
                if (methods.IsMstActive(arg) == false)
                    continue;

                // The extra Input3Selection check applies only to this device type id and item 3;
                // every other combination goes straight to the block lookup.
                if(
                    (arg.Context.DeviceTypeId == "170620") &&
                    (ifmEB == 3)
                ) {
                    // we need to know whether this is a TEB
                    // the TEB is configured and we can trust on this variable
                    if(arg.Variables.GetVariable("Input3Selection").ValueInt == 13 )
                    continue;
                }

                {
                    int iBlockNo;
                    InstanceVariable v;

                    string fields;
                    string[] subfields;
                    int isubfields;

                    // Item number and block number can differ. If this returns 2 for item 1, the
                    // element is "EB_002" while its child's label stays "1".
                    iBlockNo = methods.BlockNoFromItemNo(ifmEB, "EB", "", arg.Context.DeviceTypeId);

                    // An item is skipped when no EbType variable exists in domain EB for its
                    // block, so only blocks with that variable get an element.
                    v= devData.GetVariable("EbType", curDomain, iBlockNo);
                    if(v == null)
                        continue;

                    // Holds a single field name, so the split yields one child. A ';'-separated
                    // list here would create one child per entry.
                    fields = "STATISTIK";

                    // EB_00?
                    newNode = dynVarList.CreateElement("EB_"+ iBlockNo.ToString("000"));
                    newNode.SetAttribute("enabled", "1");
                    dynVarList.DocumentElement.AppendChild(newNode);

                    subfields = fields.Split(new char[]{';'});
                    for(isubfields=0; isubfields < subfields.Length; isubfields++)
                    {
                        // The lookup by name returns the first EB_ element with that number. If
                        // two items mapped to the same block, both children would land under the
                        // first one.
                        curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/EB_"+ iBlockNo.ToString("000"));

                            newNode = dynVarList.CreateElement(subfields[isubfields]);
                            // The label holds the item number (1 to 3), not the block number used
                            // in the element name.
                            newNode.SetAttribute("label", ifmEB.ToString() );
                            newNode.SetAttribute("enabled", "1");
                            newNode.SetAttribute("idx", "");
                            newNode.SetAttribute("valueStr", "");
                            newNode.SetAttribute("valueStrFm", "---");
                            newNode.SetAttribute("status", "");
                            newNode.SetAttribute("nameId", "");
                            newNode.SetAttribute("unitCode", "");
                            newNode.SetAttribute("unitStr", "");
                            curNode.AppendChild(newNode);
                        }
                    }  // for
            }


            // Messstellen MST
            curDomain = "FB";
            int iMstNo;
            // The upper bound is read from MaxMstCount again on every pass, and that variable must
            // exist. A value of 0 or less produces no MST_ blocks.
            for(iMstNo=1; iMstNo <= devData.GetVariable("MaxMstCount").ValueInt; iMstNo++)
            {
                arg = new DtmMethodArgument(devData, context, dictionary, iMstNo, parList);
                
                // this is also true for IWT; a DevType which does not support MST at all will be skipped anyway
                if (methods.IsMstActive(arg) == false)
                    continue;

                // do it
                {
                    // MST_00?
                    newNode = dynVarList.CreateElement("MST_" + iMstNo.ToString("000"));
                    // The MST_ element is appended before its field list is chosen, so every
                    // active point gets a block, even for types with only status fields.
                    newNode.SetAttribute("enabled", "1");
                    dynVarList.DocumentElement.AppendChild(newNode);

                    string fields;
                    curDomain = "FB";
                    // Picks the child list by device type id. For "160662" and iMstNo 5 the list
                    // is "MW_schalt;STATUS;MstSTATUS", giving MST_005 with three children, while
                    // points 1 to 3 get the six-field list. Unlisted ids take the default
                    // seven-field list, which holds both MW_skal and MW_schalt.
                    switch (context.DeviceTypeId)
                    {
                        case "160662": //DC64, DC62:
                            if (iMstNo < 4)
                                fields = "MW_phys;MW_proz;MW_linproz;MW_skal;STATUS;MstSTATUS";
                            else
                                fields = "MW_schalt;STATUS;MstSTATUS";
                            break;
                        case "170610": //USLSXX, USLSXX-D
                        case "170620": //UWLSXX, UWLSXX-D.
                            if (iMstNo < 4)
                                fields = "MW_phys;MW_proz;MW_linproz;MW_skal;STATUS;MstSTATUS";
                            else
                                fields = "MW_schalt;STATUS;MstSTATUS";
                            break;
                        case "160611": //1436771 FTL62, 1436772 FTL65
                            fields = "MW_phys;MW_proz;MW_linproz;MW_skal;STATUS;MstSTATUS";
                            break;
                        case "160621": // 1436774 FTL64
                            fields = "STATUS;MstSTATUS";
                            break;
                        default:
                            fields = "MW_phys;MW_proz;MW_linproz;MW_skal;MW_schalt;STATUS;MstSTATUS";
                            break;
                    }

                    curDomain = "FB";
                    string[] subfields = fields.Split(new char[] { ';' });
                    for (int isubfields = 0; isubfields < subfields.Length; isubfields++)
                    {
                        curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_" + iMstNo.ToString("000"));

                        newNode = dynVarList.CreateElement(subfields[isubfields]);
                        newNode.SetAttribute("enabled", "1");
                        newNode.SetAttribute("idx", "");
                        newNode.SetAttribute("valueStr", "");
                        newNode.SetAttribute("valueStrFm", "");
                        newNode.SetAttribute("status", "");

                        // Adds field-specific attributes. MW_proz and MW_linproz get unit code 57
                        // with its text from unitList and formatInfo "2". MW_phys and MW_skal get
                        // only a nameId, and MW_schalt gets unitCode "0" with an empty unitStr.
                        // STATUS and MstSTATUS get no nameId, unitCode or unitStr at all.
                        switch (subfields[isubfields])
                        {
                            case "MW_phys":
                                newNode.SetAttribute("nameId", "3804");
                                break;
                            case "MW_proz":
                                newNode.SetAttribute("unitCode", "57"); // %
                                newNode.SetAttribute("unitStr", unitList.Unit(57));
                                newNode.SetAttribute("formatInfo", "2");
                                newNode.SetAttribute("nameId", "9");
                                break;
                            case "MW_linproz":
                                newNode.SetAttribute("unitCode", "57"); // %
                                newNode.SetAttribute("unitStr", unitList.Unit(57));
                                newNode.SetAttribute("formatInfo", "2");
                                newNode.SetAttribute("nameId", "11");
                                break;
                            case "MW_skal":
                                newNode.SetAttribute("nameId", "10");
                                break;
                            case "MW_schalt":
                                newNode.SetAttribute("unitCode", "0");
                                newNode.SetAttribute("unitStr", "");
                                break;
                            case "STATUS":
                                break;
                            case "MstSTATUS":
                                break;
                            case "SensorSTATUS":
                                newNode.SetAttribute("nameId", "editor_sId_121022_162704");
                                break;
                        }
                        // The child is attached only after all of its attributes are set.
                        curNode.AppendChild(newNode);
                    }
                }
            }


            // ------------- additional data --------

            if (context.DeviceTypeId == "170611")
            {
                // AB_002
                newNode = dynVarList.CreateElement("AB_002");
                // Only device type id "170611" gets this single AB_002 block. Its MW_phys and
                // STATUS children start with valueStr "0" and valueStrFm "---" instead of empty
                // values.
                newNode.SetAttribute("enabled", "1");
                dynVarList.DocumentElement.AppendChild(newNode);

                curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/AB_002");

                newNode = dynVarList.CreateElement("MW_phys");
                newNode.SetAttribute("enabled", "1");
                newNode.SetAttribute("idx", "");
                newNode.SetAttribute("valueStr", "0");
                newNode.SetAttribute("valueStrFm", "---");
                newNode.SetAttribute("status", "");
                newNode.SetAttribute("nameId", "");
                newNode.SetAttribute("unitCode", "39"); // mA
                // The unit text is written literally here instead of being looked up through
                // unitList as the MST percent fields are.
                newNode.SetAttribute("unitStr", "mA");
                curNode.AppendChild(newNode);

                curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/AB_002");

                newNode = dynVarList.CreateElement("STATUS");
                newNode.SetAttribute("enabled", "1");
                newNode.SetAttribute("idx", "");
                newNode.SetAttribute("valueStr", "0");
                newNode.SetAttribute("valueStrFm", "---");
                newNode.SetAttribute("status", "");
                newNode.SetAttribute("nameId", "");
                curNode.AppendChild(newNode);
                
            }

            // For "160662", alarm blocks AB_001 to AB_010 and parameter blocks PB_001 to PB_006
            // follow the MST_ blocks.
            if (context.DeviceTypeId == "160662")
            {
                // 10x Alarmbausteine
                for (int iAlarm = 1; iAlarm <= 10; iAlarm++)
                {
                    string sblock = "AB_" + iAlarm.ToString("000");
                    string fields = "";

                    // Cases 5 to 7 neither create an element nor set fields, so AB_005 to AB_007
                    // never appear. Cases 1 and 8 to 10 get "MW_schalt;STATUS", and cases 2 to 4
                    // get "MW_phys;STATUS". For example, iAlarm 9 gives AB_009 with MW_schalt and
                    // STATUS children.
                    switch (iAlarm)
                    {
                        case 1:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_schalt;STATUS";
                            break;
                        case 2:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_phys;STATUS";
                            break;
                        case 3:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_phys;STATUS";
                            break;
                        case 4:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_phys;STATUS";
                            break;
                        case 5:
                            break;

                        case 6:
                            break;

                        case 7:
                            break;

                        case 8:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_schalt;STATUS";
                            break;
                        case 9:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_schalt;STATUS";
                            break;
                        case 10:
                            newNode = dynVarList.CreateElement(sblock);
                            newNode.SetAttribute("enabled", "1");
                            dynVarList.DocumentElement.AppendChild(newNode);

                            fields = "MW_schalt;STATUS";
                            break;
                    }

                    // Without this check, the skipped alarm numbers would split into one empty
                    // name, and there would be no parent element to select.
                    if (fields != "")
                    {
                        string[] subfields = fields.Split(new char[] { ';' });
                        for (int isubfields = 0; isubfields < subfields.Length; isubfields++)
                        {
                            curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/" + sblock);

                            newNode = dynVarList.CreateElement(subfields[isubfields]);
                            newNode.SetAttribute("enabled", "1");
                            newNode.SetAttribute("idx", "");
                            newNode.SetAttribute("valueStr", "");
                            newNode.SetAttribute("valueStrFm", "");
                            newNode.SetAttribute("status", "");
                            newNode.SetAttribute("nameId", "");
                            newNode.SetAttribute("unitCode", "");
                            newNode.SetAttribute("unitStr", "");
                            curNode.AppendChild(newNode);
                        }
                    }
                }

                // PAR
                curDomain = "PB";
                // Reuses iMstNo as the block counter. Each PB_ block starts disabled ("0") while
                // its children are enabled ("1").
                for (iMstNo = 1; iMstNo <= 6; iMstNo++)
                {
                    // PB_00?
                    newNode = dynVarList.CreateElement("PB_" + iMstNo.ToString("000"));
                    newNode.SetAttribute("enabled", "0");
                    dynVarList.DocumentElement.AppendChild(newNode);

                    string fields = "MW_phys;STATUS";
                    string[] subfields = fields.Split(new char[] { ';' });
                    for (int isubfields = 0; isubfields < subfields.Length; isubfields++)
                    {
                        curNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/PB_" + iMstNo.ToString("000"));

                        newNode = dynVarList.CreateElement(subfields[isubfields]);
                        newNode.SetAttribute("enabled", "1");
                        newNode.SetAttribute("idx", "");
                        newNode.SetAttribute("valueStr", "");
                        newNode.SetAttribute("valueStrFm", "");
                        newNode.SetAttribute("status", "");
                        newNode.SetAttribute("nameId", "");

                        // Unit and format come from domain PB at the block number, so MW_phys and
                        // STATUS in one block carry the same unit. PbUnitSel and
                        // PbDecimalPointWord must exist for blocks 1 to 6.
                        newNode.SetAttribute("unitCode", devData.GetVariable("PbUnitSel", curDomain, iMstNo).ValueStr);
                        // unitCode takes the variable's string form, while unitStr is looked up
                        // from its integer form.
                        newNode.SetAttribute("unitStr", unitList.Unit(devData.GetVariable("PbUnitSel", curDomain, iMstNo).ValueInt));
                        newNode.SetAttribute("formatInfo", devData.GetVariable("PbDecimalPointWord", curDomain, iMstNo).ValueStr);

                        curNode.AppendChild(newNode);
                    }
                }
            }

            //----- final string -----------
            return (dynVarList.InnerXml.ToString());
        }

        /// <summary>
        /// Returns the document built by the most recent DynList call without rebuilding it, so
        /// DynList must have run first.
        /// </summary>
        public string UpdateDynList(int dynVersion)
        {
            return (dynVarList.InnerXml.ToString());
        }

        /// <summary>
        /// Static, so it works on any document with the DynList layout and rewrites only the
        /// valueStr and valueStrFm attributes of DeviceStatus/STATUS.
        /// </summary>
        public static void SetDeviceStatus(
            XmlDocument dynVarList, 
            DtmContext context, 
            ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary
        )
        {
            XmlElement statusNode;
            XmlElement sbNode;

            string val;

            // Both nodes must exist. A document from DynList always contains them.
            statusNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus/STATUS");
            sbNode = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");

            // Only a status of exactly "0" lets the SB_001 value count. Any other value, including
            // the empty string DynList starts with, sets "0" and "---".
            if (sbNode.GetAttribute("status") == "0")
            {
                // valueStr must be an integer string here, because int.Parse throws otherwise.
                int statI = int.Parse(sbNode.GetAttribute("valueStr"));
                if (statI == 0)
                {
                    // For zero, text "5" and value "0" are written first, and an MST alarm found
                    // below may overwrite both.
                    statusNode.SetAttribute("valueStrFm", dictionary.Text("5"));
                    statusNode.SetAttribute("valueStr", "0");

                    // look for an higher alarm
                    foreach (XmlNode nd in dynVarList.SelectNodes("DynValues/*/MstSTATUS"))
                    {
                        if (nd.ParentNode.Name.StartsWith("MST_") == false)
                            continue;

                        // Each MstSTATUS under an MST_ block must carry a valueStr attribute,
                        // which DynList always sets.
                        val = nd.Attributes.GetNamedItem("valueStr").Value;
                        if(val == "0" || val == "29")   // 0=digital out(ok); 29=inventory/sim
                        {
                            continue;
                        }

                        statusNode.SetAttribute("valueStrFm", dictionary.Text("149"));                        
                        statusNode.SetAttribute("valueStr", val);
                        break;
                    }
                }
                else
                {
                    statusNode.SetAttribute("valueStr", sbNode.GetAttribute("valueStr"));
                    // A nonzero SB value is copied raw and shown as "E" plus at least three
                    // digits: 7 becomes "E007" and 1234 becomes "E1234".
                    statusNode.SetAttribute("valueStrFm", "E" + statI.ToString("000"));
                }
            }
            else
            {
                statusNode.SetAttribute("valueStr", "0");
                statusNode.SetAttribute("valueStrFm","---");
            }
        }
    }
}
