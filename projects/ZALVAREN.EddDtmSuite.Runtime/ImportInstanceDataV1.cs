/*
 * Imports device instance data from an older XML export into a new set of instance variables.
 * OpenImportFileV1 reads a file whose root is a "vvoexport" wrapper and hands the inner XML to
 * SetXmlData. SetXmlData keeps that XML in oldData and reads the device type and DTM version from
 * it. SetXmlData must succeed before ImportXmlV1 is called, because ImportXmlV1 reads oldData's
 * root element and uses deviceTypeId to load the device description. ImportXmlV1 then uses a
 * per-family conversion document, which maps new variable names to old element names, to fill
 * device-level variables and rebuild blocks. It also imports linearisation tables and remaps
 * selection codes, and it rescales unit-dependent values for pressure and level devices.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System.IO;
    using System.Xml;


    /// <summary>
    /// An instance holds one loaded old document at a time, shared by SetXmlData and ImportXmlV1,
    /// and reports failures only through LastError.
    /// </summary>
    public class ImportInstanceDataV1
    {
        /// <summary>
        /// Holds the inner VVODeviceParameter document; each SetXmlData call reloads it in place
        /// with LoadXml.
        /// </summary>
        private XmlDocument oldData;
        /// <summary>
        /// Holds the message of the most recent failure; the constructor starts it as "" and a
        /// later successful call leaves it unchanged.
        /// </summary>
        private string sError;
        private string deviceTypeId;
        /// <summary>
        /// Not set in the constructor, so DtmVersion stays null until SetXmlData finds a
        /// dtm_version element.
        /// </summary>
        private string sDtmVersion;

        public ImportInstanceDataV1()
        {
            deviceTypeId = "";
            sError = "";
            oldData = new XmlDocument();
            // With no resolver, external resources referenced by the loaded XML are not fetched
            // during loading.
            oldData.XmlResolver = null;
        }

        #region properties
        public string LastError
        {
            get { return sError; }
            set { sError = value; }
        }
        #endregion properties

        #region Converter V1
        /// <summary>
        /// The ordinal of each member is the number of an old "BTnn" section and the member name is
        /// the key of the matching group in deviceData.Groups. For example, FB = 3 pairs BT03 with
        /// group "FB". ImportXmlV1 loops from 1 to count, so SB (0) is never visited and count (8)
        /// is only the upper bound; inserting a member before count shifts every later pairing.
        /// </summary>
        public enum OldBtBlockNoToNewBlockId
        {
            SB,
            EB,
            FB,
            AB,
            LT,
            PB,
            MB,
            TB,
            count
        }
        /// <summary>
        /// Returns false with LastError set when the content cannot be parsed, has no root or has a
        /// root other than "vvoexport". The StreamReader is created outside the try block, so an
        /// error while opening the file reaches the caller as an exception.
        /// </summary>
        public bool OpenImportFileV1(string filePath)
        {
            XmlDocument newData = new XmlDocument();
            newData.XmlResolver = null;
            TextReader textReader = new StreamReader(filePath);
            try
            {
                newData.Load(textReader);
            }
            catch(Exception e)
            {
                sError = "Invalid Instance Data "+e.Message;
                return false;
            }
            if (newData.DocumentElement == null)
            {
                sError = "Invalid Instance Data"; return false;
            }
            if (newData.DocumentElement.Name != "vvoexport")
            {
                sError = "Invalid Instance Data"; return false;
            }
            // The wrapper's inner XML becomes a new document, so the wrapper must contain exactly
            // one root element, which SetXmlData then checks.
            return SetXmlData(newData.DocumentElement.InnerXml);
        }

        /// <summary>
        /// Parses the given XML into oldData and returns true only if its root is
        /// VVODeviceParameter and a device_type_id element exists. LoadXml is not guarded, so
        /// malformed XML throws to the caller instead of setting LastError.
        /// </summary>
        public bool SetXmlData(string oldDataXml)
        {
            oldData.LoadXml(oldDataXml);
            if (oldData.DocumentElement == null)
            {
                sError = "Invalid Instance Data"; return false;
            }
            if (oldData.DocumentElement.Name != "VVODeviceParameter")
            {
                sError = "Invalid Instance Data"; return false;
            }

            // The version is looked up first directly under the root and then under BTN; finding
            // it in neither place is not an error.
            XmlElement xmlEle = oldData.SelectSingleNode("VVODeviceParameter/dtm_version") as XmlElement;
            if (xmlEle == null)
                xmlEle = oldData.SelectSingleNode("VVODeviceParameter/BTN/dtm_version") as XmlElement;
            if (xmlEle != null)
                sDtmVersion = xmlEle.GetAttribute("val");


            // Same two-place lookup as for the version, but here a missing element fails the call.
            // An element without a "val" attribute still succeeds, with deviceTypeId becoming "".
            xmlEle = oldData.SelectSingleNode("VVODeviceParameter/device_type_id") as XmlElement;
            if (xmlEle == null)
                xmlEle = oldData.SelectSingleNode("VVODeviceParameter/BTN/device_type_id") as XmlElement;
            if (xmlEle != null)
                deviceTypeId = xmlEle.GetAttribute("val");
            else
            {
                sError = "Invalid Instance Data"; return false;
            }
            return true;
        }

        public string DeviceTypeId
        {
            get { return deviceTypeId; }
        }

        public string DtmVersion
        {
            get { return sDtmVersion; }
        }

        /// <summary>
        /// Writes old values into the variables of deviceData and of its block groups, then runs
        /// the post-processing steps in order. It returns false only when the conversion document
        /// cannot be loaded; otherwise it returns true. Exceptions during block import are caught
        /// and logged, and processing continues.
        /// </summary>
        public bool ImportXmlV1(ref InstanceVariables deviceData, DtmContext context)
        {
            // sNofound lists mapped names whose old element is absent, and sNewfound lists new
            // names with no entry in the conversion table; both are only written to the debug
            // output.
            string sNofound = "";
            string sNewfound = "";
            // Receives the device type read through the conversion mapping; it later drives the
            // measuring-type decisions through ZalvarenSubDeviceId.
            string sDevicetypeId = "";
            XmlElement xmlEle;
            XmlDocument converter = loadConversion(context);
            if (converter == null) return false;
            // The description is loaded for the type read by SetXmlData; its parameter list
            // decides which device-level variables get a value.
            DeviceDescription.Parameters devDescParameters = VariableHandling.LoadParameterData(deviceTypeId, context);
            string xmlPath = "VVODeviceParameter/";

            // Version "300" exports keep device-level values under BTN. The block sections at BTnn
            // are still read from directly under the root.
            if (oldData.DocumentElement.GetAttribute("version") == "300" ) 
            {
              xmlPath = "VVODeviceParameter/BTN/";
            }

            bool bLinTabII = false;
            XmlNode xmlNode = null;
            XmlElement xmlPar1 = null;
            string sEleName;
            try
            {
                // Collects the names of the root's element children as "- name" entries. Each name
                // matched later is removed, so the entries left over are reported as unused.
                // Collection stops at the first child that is not an element.
                xmlNode = oldData.SelectSingleNode("VVODeviceParameter");
                xmlPar1 = xmlNode.FirstChild as XmlElement;
            }
            catch (Exception le)
            {
                sEleName = le.Message;
            }
            System.Collections.Specialized.StringCollection diag = new System.Collections.Specialized.StringCollection();
            while (xmlPar1 != null)
            {
                diag.Add("- " + xmlPar1.Name);
                xmlPar1 = xmlPar1.NextSibling as XmlElement;
            }

            // Device-level pass: each variable is matched to an old element through the conversion
            // table entry whose newName equals the variable ID.
            foreach (InstanceVariable inVar1 in deviceData.Variables)
            {
                string sNewname = inVar1.ID;
                string sOldName = "";
                switch (sNewname)
                {
                    // Top-level LinTabX/LinTabY arrays are not mapped here. Their presence selects
                    // the single-table import after this pass instead of the per-block tables.
                    case "LinTabX":
                    case "LinTabY":
                        bLinTabII = true;
                        continue;
                }
                xmlEle = converter.SelectSingleNode("VVOMSTE/DeviceData/parameter[@newName=\"" + sNewname + "\"]") as XmlElement;
                if (xmlEle != null)
                {
                    sOldName = xmlEle.GetAttribute("name");
                    xmlPar1 = oldData.SelectSingleNode(xmlPath + sOldName) as XmlElement;
                    if (xmlPar1 != null)
                    {
                        // The device type is captured only when some variable is mapped to the old
                        // element device_type_id.
                        if (sOldName == "device_type_id")
                            sDevicetypeId = xmlPar1.GetAttribute("val");

                        // A variable whose name is not in the device description receives no
                        // value. It is also not added to sNofound, but its old name stays in diag.
                        Parameter par1 = devDescParameters.Items.GetItemByName(sNewname);
                        if (par1 != null)
                        {
                            switch (par1.DtmDataType)
                            {
                                case InstanceVariables.InstanceDataTypes.DateTime:
                                    // For DateTime parameters every dot is stripped from the old
                                    // value, so "1.2.3" becomes "123".
                                    inVar1.ValueStr = xmlPar1.GetAttribute("val").Replace(".", "");
                                    break;
                                default:
                                    inVar1.ValueStr = xmlPar1.GetAttribute("val");
                                    break;
                            }
                            // A missing "stat" attribute yields "", which convertStat maps to
                            // defaultData.
                            inVar1.Status = convertStat(xmlPar1.GetAttribute("stat"));
                            diag.Remove("- " + sOldName);
                        }
                    }
                    else sNofound = sNofound + sNewname + " \r\n";
                }
                else sNewfound = sNewfound + sNewname + " \r\n";
            }

            try
            {
                // Block pass: for each old BTnn section the matching blocks are created in the
                // group named by the enum, and their variables are then filled from the old block
                // element.
                var blockBuilder = new BlockBuilder(deviceData, devDescParameters);
                string paramPath = "";
                xmlEle = null;
                // blockType 1 to 7 gives section names BT01 to BT07 through ToString("00"); for
                // example, 5 gives "BT05", which is read into group "PB".
                for (int blockType = 1; blockType < (int)OldBtBlockNoToNewBlockId.count; blockType++)
                {
                    BlockGroup newUserChannels = deviceData.Groups[((OldBtBlockNoToNewBlockId)blockType).ToString()];
                    paramPath = "VVODeviceParameter/BT" + blockType.ToString("00");
                    xmlEle = oldData.SelectSingleNode(paramPath) as XmlElement;
                    if (xmlEle != null)
                    {
                        XmlNodeList blocks = xmlEle.ChildNodes;
                        foreach (XmlElement block in blocks)
                        {
                            // Only children named "B" plus a three-digit number are blocks. "B005"
                            // parses to 5 and 5.ToString("000") is "005", so it passes; "B5" or
                            // "B0005" do not round-trip and are skipped.
                            int blockNo = DtmMethodsBase.IntParse(block.Name.Remove(0, 1));
                            if (block.Name.StartsWith("B") && block.Name.Remove(0, 1) == blockNo.ToString("000"))
                            {
                                int iSourceBlockType = -1;
                                int iSourceBlockNo = -1;
                                int iAnalogBlocktyp = 0;
                                // The old element names come from the group's block type in lower
                                // case, for example "ab_typ" and "ab_quellbaustein"; -1 marks a
                                // missing element or an empty value.
                                XmlElement xmlElemTyp = block.SelectSingleNode(newUserChannels.BlockType.ToLower() + "_typ") as XmlElement;
                                XmlElement xmlElemSourceblock = block.SelectSingleNode(newUserChannels.BlockType.ToLower() + "_quellbaustein") as XmlElement;
                                XmlElement xmlAnalogBlocktyp = null;
                                if ( xmlElemTyp != null && xmlElemTyp.GetAttribute("val") !=  "" )
                                    iSourceBlockType = DtmMethodsBase.IntParse(xmlElemTyp.GetAttribute("val"));

                                if (xmlElemSourceblock != null && xmlElemSourceblock.GetAttribute("val") != "")
                                    iSourceBlockNo = DtmMethodsBase.IntParse(xmlElemSourceblock.GetAttribute("val"));

                                // Without either value no block is created, except for TB blocks,
                                // which are created in any case. The lookup below still runs, so
                                // values go into a block with that number only if the group
                                // already has one.
                                if (iSourceBlockType<0 && iSourceBlockNo<0 && newUserChannels.BlockType != "TB")
                                    Debug.WriteLine("No \"" + newUserChannels.BlockType.ToLower() + "_typ\" and \"" + newUserChannels.BlockType.ToLower() + "_quellbaustein\" is defined for Block " 
                                        + newUserChannels.BlockType + " " + blockNo, "ImportXmlV1");
                                else
                                {
                                    // Each block type gets its own factory arguments. Types not
                                    // listed, such as LT, are never created here, but existing
                                    // blocks with the number are still filled below.
                                    switch (newUserChannels.BlockType)
                                    {
                                        case "AB":
                                            // AB blocks also use the value of "ab_ausgang_ba",
                                            // which stays 0 when the element is absent.
                                            xmlAnalogBlocktyp = block.SelectSingleNode("ab_ausgang_ba") as XmlElement;
                                            if (xmlAnalogBlocktyp != null)
                                                iAnalogBlocktyp = DtmMethodsBase.IntParse( xmlAnalogBlocktyp.GetAttribute("val"));
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewAbBlock(iSourceBlockType, iAnalogBlocktyp, iSourceBlockNo, context));
                                            break;
                                        case "EB":
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewEbBlock(iSourceBlockType));
                                            break;
                                        case "FB":
                                            string tag = "";
                                            // FB blocks take their tag from the old "mb_tag"
                                            // element, or "" when it is absent.
                                            XmlElement xmlTag = block.SelectSingleNode("mb_tag") as XmlElement;
                                            if (xmlTag != null)
                                                tag = xmlTag.GetAttribute("val");
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewFbBlock(iSourceBlockType, iSourceBlockNo, tag));
                                            break;
                                        case "MB":
                                            // MB blocks use "mb_ba" in the same way that AB blocks
                                            // use "ab_ausgang_ba".
                                            xmlAnalogBlocktyp = block.SelectSingleNode("mb_ba") as XmlElement;
                                            if (xmlAnalogBlocktyp != null)
                                                iAnalogBlocktyp = DtmMethodsBase.IntParse(xmlAnalogBlocktyp.GetAttribute("val"));
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewMbBlock(iSourceBlockType, iAnalogBlocktyp));
                                            break;
                                        case "PB":
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewPbBlock(iSourceBlockNo));
                                            break;
                                        case "TB":
                                            blockBuilder.CreateBlock(blockNo, MetScanPrMethods.GetNewTbBlock("0"));
                                            break;
                                        default:
                                            //cannot be made here
                                            break;
                                    }
                                }

                                // Blocks are keyed by the unpadded number, so old "B005" is looked
                                // up as "5".
                                Block newBlock = newUserChannels.Blocks[blockNo.ToString()];
                                if (newBlock == null)
                                {
                                    Debug.WriteLine("Block " + newUserChannels.BlockType + " " + blockNo + " is NULL", "ImportXmlV1");
                                }
                                else
                                {
                                    foreach (InstanceVariable inVar1 in newBlock.Variables)
                                    {
                                        string sNewName = inVar1.ID;
                                        string sOldName = "";
                                        // Block variables use the same conversion table, but the
                                        // old element is searched relative to the block element.
                                        // There is no DateTime handling and no device-description
                                        // check here.
                                        xmlEle = converter.SelectSingleNode("VVOMSTE/DeviceData/parameter[@newName=\"" + sNewName + "\"]") as XmlElement;
                                        if (xmlEle != null)
                                        {
                                            sOldName = xmlEle.GetAttribute("name");
                                            xmlPar1 = block.SelectSingleNode(sOldName) as XmlElement;
                                            if (xmlPar1 != null)
                                            {
                                                inVar1.ValueStr = xmlPar1.GetAttribute("val");
                                                inVar1.Status = convertStat(xmlPar1.GetAttribute("stat"));
                                                // Block children are not root children, so this
                                                // removal only affects diag when an old name matches
                                                // a root-level element name.
                                                diag.Remove("- " + sOldName);
                                            }
                                            else sNofound = sNofound + newUserChannels.BlockType + "\\" + newBlock.BlockNo + "\\" + sNewName + " \r\n";
                                        }
                                        else sNewfound = sNewfound + newUserChannels.BlockType + "\\" + newBlock.BlockNo + "\\" + sNewName + " \r\n";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception le )
            {
                Debug.WriteLine( le.Message );
            }
            if (sNofound.Length > 0)
                Debug.WriteLine("import Parameter nicht gefunden: " + sNofound);
            if (sNewfound.Length > 0)
                Debug.WriteLine("Parameter ist nicht in der Liste: " + sNewfound);

            // Old elements handled by the dedicated steps below (order texts, linearisation
            // curves, PPP user name) are left out of the unused list.
            if (diag.Count > 0)
            {
                string USERCHANNELBLOCKID = "";
                foreach (string pName in diag)
                {
                    if( pName.StartsWith("- bestelltext_"))
                        continue;
                    if (pName.StartsWith("- linearisierungskurve_"))
                        continue;
                    if (pName.StartsWith("- ppp_username"))
                        continue;
                    USERCHANNELBLOCKID = USERCHANNELBLOCKID + pName + " \r\n";
                }
                Debug.WriteLine("nicht verwendete alte Parameter: " + USERCHANNELBLOCKID);
            }

            // The sub-device ID is built from the type read through the mapping, not from
            // deviceTypeId.
            var subDeviceId = new ZalvarenSubDeviceId(sDevicetypeId);
            var lPlics = new PlicsMethods();

            // With top-level tables only curve 128 is imported, into the top-level
            // LinTabX/LinTabY. Otherwise curves 128 to 143, which makes 16 tables, go into LT
            // blocks with the same numbers.
            if (bLinTabII)
            {
                xmlEle = oldData.SelectSingleNode(xmlPath + "linearisierungskurve_128") as XmlElement;
                if (xmlEle != null)
                {
                    importLintab(0, xmlEle.GetAttribute("val"), xmlEle.GetAttribute("stat"), deviceData);
                    // The post-read step for the table runs only if the device has a
                    // LinearisationType variable.
                    if (deviceData.GetVariable("LinearisationType") != null)
                        lPlics.PostReadLinTable(new DtmMethodArgument(deviceData, context, null));
                }
            }
            else
            {
                for (int i = 128; i < 144; i++)
                {
                    xmlEle = oldData.SelectSingleNode(xmlPath + "linearisierungskurve_" + i) as XmlElement;
                    if (xmlEle != null)
                        importLintab(i, xmlEle.GetAttribute("val"), xmlEle.GetAttribute("stat"), deviceData);
                }
            }
            
            InstanceVariable ivar = deviceData.GetVariable("CommunicationHardwareSel");
            if (ivar != null)
            {
                // Only the old codes 0, 1 and 4 are remapped; any other value is kept as imported.
                switch( ivar.ValueInt)
                {
                    case 0:
                        ivar.ValueInt = 8; //ProfibusPA
                        break;
                    case 1:
                        ivar.ValueInt = 9; // Foundation_Fieldbus
                        break;
                    case 4:
                        ivar.ValueInt = 12; //Hartifa
                        break;
                }
            }

            ivar = deviceData.GetVariable("PppUserNameIn");
            if (ivar != null)
            {
                // The user name is read directly from its old element, and its status is copied
                // along with the value.
                xmlEle = oldData.SelectSingleNode(xmlPath + "ppp_username") as XmlElement;
                if (xmlEle != null)
                {
                    ivar.ValueStr = xmlEle.GetAttribute("val");
                    ivar.Status = convertStat(xmlEle.GetAttribute("stat"));
                }
            }

            // Order texts bestelltext_00 to bestelltext_19 hold two columns separated by "~".
            // "X~Y" sets column A to "X" and column B to "Y". A value without exactly one
            // separator, such as "X" or "a~b~c", writes "" to both columns. Element i of each
            // column array is used, and the status is always set to validModified.
            for (int i = 0; i < 20; i++)
            {
                xmlEle = oldData.SelectSingleNode(xmlPath + "bestelltext_" + i.ToString("00")) as XmlElement;
                if (xmlEle != null)
                {
                    string sOldVal = xmlEle.GetAttribute("val");
                    string[] sOldValArray = sOldVal.Split('~');
                    string sNewDbVal = "";
                    string sNewArchVal = "";
                    if (sOldValArray.Length == 2)
                    {
                        sNewDbVal = sOldValArray[0];
                        sNewArchVal = sOldValArray[1];
                    }
                    ivar = deviceData.GetVariable("DeviceDetailsColA", "", 0, i);
                    if (ivar != null)
                    {
                        ivar.ValueStr = sNewDbVal;
                        ivar.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    }
                    ivar = deviceData.GetVariable("DeviceDetailsColB", "", 0, i);
                    if (ivar != null)
                    {
                        ivar.ValueStr = sNewArchVal;
                        ivar.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    }
                }
            }

            // The scaling unit group step runs only on devices that have ScalingUnitGroupSel.
            ivar = deviceData.GetVariable("ScalingUnitGroupSel");
            if (ivar != null)
                lPlics.SetScalingUnitGroupSel(new DtmMethodArgument(deviceData, context, null));

            // bisPress and bisLevel cover disjoint measuring types, so at most one of them is
            // true; for other types neither branch of the conversions below runs.
            bool bisPress = (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs
                             || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel);

            bool bisLevel = (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son
                             || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex
                             || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls);

            // Stays 1 unless a pressure device has a Density variable, and is used as the density
            // argument of the pressure conversions below.
            double dDensity =1;

            if (bisPress)
            {
                ivar = deviceData.GetVariable("Density");
                if (ivar != null)
                {
                    // dDensity keeps the value read before Density is converted below, so later
                    // pressure conversions use the value in unit 96.
                    dDensity = ivar.ValueDbl;
                    ivar = deviceData.GetVariable("DensityUnitSel");
                    if (ivar != null && ivar.ValueInt != 96)
                        deviceData.GetVariable("Density").ValueDbl = UnitConversionTable.ConvertUnit(dDensity, 96, ivar.ValueInt);
                }
            }

            //Calibration variables  in new device factory data unit are for all devices in factory unit
            //(include ZalvarenReg/Meas for Press (kPa) and for Levl (Meter)

            InstanceVariable ivarUnit = deviceData.GetVariable("DeviceUnit");
            // Pressure devices convert four adjust values from unit 7 to the device unit, passing
            // the density; level devices convert only max and min, from unit 45 and without
            // density.
            if (ivarUnit != null)
            {
                if (bisPress)
                {
                    var varname = deviceData.GetVariable("AdjustMaxPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 7, ivarUnit.ValueInt, dDensity);
                    varname = deviceData.GetVariable("AdjustMinPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 7, ivarUnit.ValueInt, dDensity);
                    varname = deviceData.GetVariable("AdjustZeroPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 7, ivarUnit.ValueInt, dDensity);
                    varname = deviceData.GetVariable("AdjustSpanPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 7, ivarUnit.ValueInt, dDensity);
                }

                if (bisLevel)
                {
                    var varname = deviceData.GetVariable("AdjustMaxPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 45, ivarUnit.ValueInt);
                    varname = deviceData.GetVariable("AdjustMinPhysical");
                    if (varname != null)
                        varname.ValueDbl = UnitConversionTable.ConvertUnit(
                            varname.ValueDbl, 45, ivarUnit.ValueInt);
                }

            }

            ivar = deviceData.GetVariable("Offset");
            if (ivar != null)
            {
                if (bisPress)
                {
                    // The converted offset is also copied to OffsetDeviceVal when that variable
                    // exists.
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl,
                        7, ivarUnit.ValueInt, dDensity);
                    if(deviceData.GetVariable("OffsetDeviceVal") != null)
                        deviceData.GetVariable("OffsetDeviceVal").ValueDbl = ivar.ValueDbl;
                }
            }
            if (bisLevel)
            {
                // Level devices convert both offset variables from unit 45 to the device unit.
                ivar = deviceData.GetVariable("MeasValueOffset");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45,
                        ivarUnit.ValueInt);

                ivar = deviceData.GetVariable("CalibrationOffset");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45,
                        ivarUnit.ValueInt);
            }
            if (bisLevel)
            {
                // The measuring range limits of level devices are converted from unit 45 as well.
                ivar = deviceData.GetVariable("MeasRangeMax");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
                ivar = deviceData.GetVariable("MeasRangeMin");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
            }
            // The cable length is converted from unit 45 for every measuring type, as long as
            // DeviceUnit exists.
            ivar = deviceData.GetVariable("CableLength");
            if (ivar != null && ivarUnit != null)
                ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);

            if (bisLevel)
            {
                // All four peak value variables of level devices are converted from unit 45.
                ivar = deviceData.GetVariable("PeakMeasValMax");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
                ivar = deviceData.GetVariable("PeakMeasValMin");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
                ivar = deviceData.GetVariable("PeakMeasValMax2");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
                ivar = deviceData.GetVariable("PeakMeasValMin2");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
            }

            if (bisLevel)
            {
                // The operation range limits of level devices are converted from unit 45.
                ivar = deviceData.GetVariable("OperationRangeMax");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);
                ivar = deviceData.GetVariable("OperationRangeMin");
                if (ivar != null)
                    ivar.ValueDbl = UnitConversionTable.ConvertUnit(ivar.ValueDbl, 45, ivarUnit.ValueInt);

            }

            // Trend values are converted into TrendValueUnit rather than DeviceUnit. Pressure
            // devices convert from unit 7 with density; every other type, level or not, converts
            // from unit 45.
            InstanceVariable ivaru = deviceData.GetVariable("TrendValueUnit");
            if (ivaru != null)
            {
                InstanceVariable ivari = deviceData.GetVariable("TrendTriggerDifference");
                if (ivari != null)
                    if (bisPress)
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 7, ivaru.ValueInt, dDensity);
                    else
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 45, ivaru.ValueInt);
                ivari = deviceData.GetVariable("TrendStartConditionThreshold");
                if (ivari != null)
                    if (bisPress)
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 7, ivaru.ValueInt, dDensity);
                    else
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 45, ivaru.ValueInt);
                ivari = deviceData.GetVariable("TrendStopConditionThreshold");
                if (ivari != null)
                    if (bisPress)
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 7, ivaru.ValueInt, dDensity);
                    else
                        ivari.ValueDbl = UnitConversionTable.ConvertUnit(ivari.ValueDbl, 45, ivaru.ValueInt);
            }
            
            //#3108 ticket: when import adjust usermin/max(in low flow/adjust,adjust range), update lowflow min/max
            if(bisPress || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap)
            {
                // Runs the device-unit post-read step only for pressure devices and devices of
                // type cap.
                PlicsMethods plicsMethods = new PlicsMethods();
                plicsMethods.PostReadDeviceUnit(new DtmMethodArgument(deviceData, context, null));
            }
            
            //Inverse values
            ivar = deviceData.GetVariable("TubeDiameter");
            if (ivar != null)
            {
                // The target unit comes from TubeDiameterUnit and is then stored in the
                // TubeDiameterUnit variable, so the stored value and its unit agree.
                int iTubeDiameterUnit = lPlics.TubeDiameterUnit(new DtmMethodArgument(deviceData, context, null));
                ivar.ValueDbl = UnitConversionTable.ConvertUnit(
                    ivar.ValueDbl, 45, iTubeDiameterUnit);
                ivaru = deviceData.GetVariable("TubeDiameterUnit");
                if (ivaru != null)
                    ivaru.ValueInt = iTubeDiameterUnit;
            }
            
            string[] sChannelIds;
            string[] sChannelIdsProtected;

            // Chooses, by measuring type, the old element names for channel tags and for
            // protection assignments. Each case gives both arrays the same length (six, four or
            // one).
            switch (subDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    sChannelIds = new[] { "tag_chn_pv", "tag_chn_pv_status", "tag_chn_temp", "tag_chn_temp_status", "tag_chn_addv", "tag_chn_addv_status" };
                    sChannelIdsProtected = new[] { "pr_by_chn_asg_pv", "pr_by_chn_asg_pv_status", "pr_by_chn_asg_ptemp", "pr_by_chn_asg_ptemp_status", "pr_by_chn_asg_addv", "pr_by_chn_asg_addv_status" };
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    sChannelIds = new[] { "tag_chn_pv", "tag_chn_pv_status", "tag_chn_addv", "tag_chn_addv_status" };
                    sChannelIdsProtected = new[] { "pr_by_chn_asg_pv", "pr_by_chn_asg_pv_status",  "pr_by_chn_asg_addv", "pr_by_chn_asg_addv_status" };
                    break;
                default:
                    sChannelIds = new[] { "chn_tag" };
                    sChannelIdsProtected = new[] { "chn_protected" };
                    break;

            }

            // Element i of ChannelTag is filled from the i-th old name. A longer array stops at
            // the end of the name list; for example, 8 elements on a flex device fill only the
            // first 4.
            var cIds = deviceData.GetVariable("ChannelTag") as InstanceVariableArray;
            if (cIds != null)
            {
                for (int iUserChannel = 0; iUserChannel < cIds.Variables.Count; iUserChannel++)
                {
                    if (iUserChannel >= sChannelIds.Length)
                        break;
                    xmlEle = oldData.SelectSingleNode(xmlPath + sChannelIds[iUserChannel]) as XmlElement;
                    if (xmlEle != null)
                        deviceData.GetVariable("ChannelTag", "", 0, iUserChannel).ValueStr= xmlEle.GetAttribute("val");
                }
            }
            cIds = deviceData.GetVariable("ProtectedByChannelAssignement") as InstanceVariableArray;
            if (cIds != null)
            {
                for (int iUserChannel = 0; iUserChannel < cIds.Variables.Count; iUserChannel++)
                {
                    // Bounding by sChannelIds.Length is enough here because both name arrays of
                    // the chosen case have equal length.
                    if (iUserChannel >= sChannelIds.Length)
                        break;
                    xmlEle = oldData.SelectSingleNode(xmlPath + sChannelIdsProtected[iUserChannel]) as XmlElement;
                    if (xmlEle != null)
                        deviceData.GetVariable("ProtectedByChannelAssignement", "", 0, iUserChannel).ValueStr = xmlEle.GetAttribute("val");
                }
            }
            


            return true;
        }

        /// <summary>
        /// Fills one 33-point table from a ";"-separated list where items 2i and 2i+1 are X and Y
        /// of point i, each divided by 100. For example, "1000;2000;3000;4000" gives X0=10, Y0=20,
        /// X1=30, Y1=40, and every later point becomes 0 because the list ends. Table 0 means the
        /// top-level arrays; any positive number means the LT block of that number.
        /// </summary>
        private void importLintab(int no, string old, string status, InstanceVariables deviceData)
        {
            InstanceVariableArray varx;
            InstanceVariableArray vary;

            //Ticket #3441: Unify the linearisation table by using the block object in the table structure
            InstanceVariables.InstanceDataStatusTypes sStat = convertStat(status);
            Block oneTable;
            if ( no > 0)
            {
                // A missing LT block is created with two empty 33-element Real arrays before the
                // values are written.
                oneTable = deviceData.Groups.GetItemByType("LT").Blocks.GetItemByName(no.ToString());
                if (oneTable == null)
                {
                    deviceData.Groups.GetItemByType("LT").Blocks.Add(new Block(no));
                    oneTable = deviceData.Groups.GetItemByType("LT").Blocks.GetItemByName(no.ToString());
                    varx = new InstanceVariableArray("LinTabX", InstanceVariables.InstanceDataTypes.Real, 33);
                    oneTable.Variables.Add(varx);
                    vary = new InstanceVariableArray("LinTabY", InstanceVariables.InstanceDataTypes.Real, 33);
                    oneTable.Variables.Add(vary);
                }
                // The arrays are fetched through deviceData for both new and existing blocks, so
                // the writes below go to the arrays stored in the block.
                varx = deviceData.GetVariable("LinTabX", "LT", no) as InstanceVariableArray;
                vary = deviceData.GetVariable("LinTabY", "LT", no) as InstanceVariableArray;

            } else {
                varx = deviceData.GetVariable("LinTabX") as InstanceVariableArray;
                vary = deviceData.GetVariable("LinTabY") as InstanceVariableArray;
            }
            
            // The converted status is applied to both arrays and, below, to every point.
            varx.Status = sStat;
            vary.Status = sStat;
            string[] linTabval = old.Split(';');

            for (int i = 0; i < 33; i++)
            {
                double dValue = 0;
                if ((i*2) < linTabval.Length)
                    dValue = DtmMethodsBase.DoubleParse(linTabval[i*2]);
                var Var1 = varx.Variables.GetItemByID(
                    DtmMethodsBase.GetLinTableItemName(varx.ID, i));
                Var1.ValueDbl = dValue / 100;
                Var1.Status = sStat;
                if ((i*2+1) < linTabval.Length)
                    dValue = DtmMethodsBase.DoubleParse(linTabval[i*2+1]);
                Var1 = vary.Variables.GetItemByID(
                    DtmMethodsBase.GetLinTableItemName(vary.ID, i));
                Var1.ValueDbl = dValue / 100;
                Var1.Status = sStat;
            }
        }

        /// <summary>
        /// Maps the old status codes: "2" becomes invalidModified, "3" validModified and "4"
        /// allDataLoaded. "0", "1" and any other text, including "", become defaultData.
        /// </summary>
        private InstanceVariables.InstanceDataStatusTypes convertStat(string old)
        {
            switch (old)
            {
                case "0":
                    return InstanceVariables.InstanceDataStatusTypes.defaultData;
                case "2":
                    return InstanceVariables.InstanceDataStatusTypes.invalidModified;
                case "3":
                    return InstanceVariables.InstanceDataStatusTypes.validModified;
                case "4":
                    return InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                case "1":
                default:
                    return InstanceVariables.InstanceDataStatusTypes.defaultData;
            }
        }

        /// <summary>
        /// Loads the mapping document whose VVOMSTE/DeviceData/parameter elements pair an old
        /// "name" with a "newName". Any load error is logged and returns null, which makes
        /// ImportXmlV1 return false before anything is written.
        /// </summary>
        private XmlDocument loadConversion(DtmContext context)
        {
            // A trailing "3" is dropped from the family name, so "ABC3" and "ABC" both load
            // xml/Conversion_ABC.xml from the DTM path.
            string sFamily = context.DtmFamily;
            if (sFamily.EndsWith("3"))
                sFamily = sFamily.Remove(sFamily.Length - 1, 1);
            var xConverter = new XmlDocument();
            try
            {
                xConverter.Load(System.IO.Path.Combine(context.DtmPath, Path.Combine("xml", "Conversion_" + sFamily + ".xml")));
            }
            catch (Exception le)
            {
                System.Diagnostics.Debug.WriteLine("DtmBo ImportXmlV1 File:" + le.Message);
                return null;
            }
            return xConverter;
        }

        #endregion Converter V1
    }
}
