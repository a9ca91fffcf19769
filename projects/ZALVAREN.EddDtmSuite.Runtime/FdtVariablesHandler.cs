/*
 * Builds and fills XML describing exported DTM variables in the FDT schema, driven by a template
 * of parameter groups and parameters loaded from the DTM's xml directory. GetXmlTemplate walks
 * that template recursively and emits fdt:DtmVariables groups and fdt:DtmVariable entries with
 * placeholder values. GetParameters later copies current device values and units into a host
 * document of that shape, and SetLabels replaces descriptor keys with dictionary text. The
 * instance methods share the loaded template and the parameter list; without a template,
 * GetXmlTemplate returns an empty string and the other two leave their documents untouched. The
 * static members handle a fixed set of internal variables on their own: GetPrivateParameters
 * encodes them into an ExportedVariables string, SetPrivateParameters decodes such a string back
 * into the device data and reports what changed, and IsChangeOfPlattformCommand extracts a
 * platform switch request.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
    {
    /// <summary>
    /// Basisklasse für das Exportieren von Variablen vom DTM
    /// </summary>
    public class FdtVariablesHandler
        {
        #region Members
        /// <summary>
        /// Template loaded from the xml directory. It is null when no file name was given or when
        /// loading failed.
        /// </summary>
        XmlDocument itemListDoc;
        /// <summary>
        /// Last template built by GetXmlTemplate; it stays "" while no template is loaded.
        /// </summary>
        string xmlTemplate;
        /// <summary>
        /// Device parameter definitions, looked up by the template's devData names to get data
        /// type, label and unit.
        /// </summary>
        Parameters parameterList;
        DtmContext context;
        #endregion Members

        #region Constructor
        /// <summary>
        /// Constructor: Laden der ExportedVariable.xml aus dem xml-Directory
        /// </summary>
        public FdtVariablesHandler(string fileRef, DtmContext context, Parameters parameterList, InstanceVariables devData, TextProvider dictionary)
            {
            this.parameterList = parameterList;
            this.context = context;
            xmlTemplate = "";

            // An empty file reference means no template at all. A load failure ends the same way
            // through the catch, so a missing or malformed file is not reported to the caller.
            if (fileRef == "")
                itemListDoc = null;
            else
                {
                itemListDoc = new XmlDocument();
                // The file is resolved as context.DtmPath combined with "xml\" and fileRef, so
                // templates must sit in that xml subfolder.
                try { itemListDoc.Load(Path.Combine(context.DtmPath, "xml\\" + fileRef)); }
                catch { itemListDoc = null; }
                }
            }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Aufbau des XmlTemplates über rekurisiven Aufruf der Funktion buildParameterList
        /// </summary>
        void buildParameterList(XmlNodeList lst, DtmLibrary.SXmlElement parent)
            {
            // Walks one level of template nodes and appends an element for each to parent.
            // parameternode entries recurse, so groups nest to any depth, and each keeps the
            // template's name and descrTxtNr as name and descriptor. A template node missing one
            // of these attributes makes GetNamedItem return null, and the .Value access then
            // throws.
            DtmLibrary.SXmlElement node = null;
            DtmLibrary.SXmlElement val = null;

            foreach (XmlNode item in lst)
                {
                node = null;
                if (item.Name == "parameternode")
                    {
                    node = new DtmLibrary.SXmlElement("fdt:DtmVariables");
                    node.AddAttribute("name", item.Attributes.GetNamedItem("name").Value);
                    node.AddAttribute("descriptor", item.Attributes.GetNamedItem("descrTxtNr").Value);
                    // Children are added to node before node is attached to parent, so the whole
                    // subtree is in place when parent receives it.
                    buildParameterList(item.ChildNodes, node);
                    }

                if (item.Name == "parameter")
                    {
                    node = new DtmLibrary.SXmlElement("fdt:DtmVariable");
                    node.AddAttribute("name", item.Attributes.GetNamedItem("name").Value);

                    val = new DtmLibrary.SXmlElement("fdt:Value");
                    // Exported variables are announced read-only ("0"); the value itself is a
                    // placeholder that GetParameters fills in later.
                    val.AddAttribute("writeAccess", "0");

                    // Any type other than Int or Real stays "ascii".
                    string varType = "ascii";
                    // devData names the device parameter behind this entry. When it is not found,
                    // the DtmVariable keeps only its name, with no descriptor, value or unit.
                    Parameter param = parameterList.Items.GetItemByName(item.Attributes.GetNamedItem("devData").Value);

                    if (param != null)
                        {
                        string descrTxtNr = item.Attributes.GetNamedItem("descrTxtNr").Value;
                        // The descriptor is a text key taken from the parameter's LabelId
                        // property, with descrTxtNr passed along; SetLabels later turns it into
                        // display text via the dictionary.
                        node.AddAttribute("descriptor", (string)param.GetPropertyValue("LabelId", descrTxtNr));

                        // Welche Art von DtmDatentyp?
                        switch (param.DtmDataType)
                            {
                            case InstanceVariables.InstanceDataTypes.Int:
                                varType = "int";
                                break;
                            case InstanceVariables.InstanceDataTypes.Real:
                                varType = "float";
                                break;
                            }

                        // Development Description fdt_xml 3.1
                        DtmLibrary.SXmlElement variant = new DtmLibrary.SXmlElement("fdt:Variant");
                        variant.AddAttribute("dataType", varType);

                        // String variables get an empty StringData placeholder and numeric ones a
                        // NumberData of "0". GetParameters picks the matching child by this
                        // dataType.
                        if (varType == "ascii")
                            {
                            DtmLibrary.SXmlElement fdt = new DtmLibrary.SXmlElement("fdt:StringData");
                            fdt.AddAttribute("string", "");
                            variant.AddElement(fdt);
                            val.AddElement(variant);
                            }
                        else
                            {
                            DtmLibrary.SXmlElement fieldValue = new DtmLibrary.SXmlElement("fdt:NumberData");
                            fieldValue.AddAttribute("number", "0");
                            variant.AddElement(fieldValue);
                            val.AddElement(variant);
                            }

                        node.AddElement(val);

                        // Einheit der Variable als eigenes Feld
                        if (param.PropertyList.GetItemByName("UnitCode") != null)
                            {
                            // A Unit block is added only when the parameter defines a UnitCode
                            // property. Its single EnumeratorEntry, with index 0 and an empty
                            // name, is overwritten by GetParameters with the actual unit code and
                            // text.
                            DtmLibrary.SXmlElement fieldUnit = new DtmLibrary.SXmlElement("fdt:Unit");
                            fieldUnit.AddAttribute("writeAccess", "0");

                            DtmLibrary.SXmlElement un = new DtmLibrary.SXmlElement("fdt:EnumeratorVariable");
                            DtmLibrary.SXmlElement var2 = new DtmLibrary.SXmlElement("fdt:Variable");
                            DtmLibrary.SXmlElement varName = new DtmLibrary.SXmlElement("fdt:EnumeratorEntry");
                            varName.AddAttribute("index", "0");
                            varName.AddAttribute("name", "");

                            var2.AddElement(varName);
                            un.AddElement(var2);
                            fieldUnit.AddElement(un);
                            node.AddElement(fieldUnit);
                            }
                        }
                    }
                parent.AddElement(node);
                }
            }

        /// <summary>
        /// rückgabe des zu exportierenden xml-template
        /// </summary>
        /// <returns>aufgebaute xml-Struktur</returns>
        public string GetXmlTemplate()
            {
            // The template is rebuilt from the loaded file on every call; without a template the
            // cached string, initially "", is returned.
            if (itemListDoc != null)
                {
                DtmLibrary.SXmlElement exportedVariable = new DtmLibrary.SXmlElement("ExportedVariables");
                // The template's root element itself is not copied; its children become the direct
                // children of ExportedVariables.
                buildParameterList(itemListDoc.DocumentElement.ChildNodes, exportedVariable);
                xmlTemplate = exportedVariable.XML;
                }

            return xmlTemplate;
            }


        /// <summary>
        /// SetParameters setzt übergebene Variablen auf Dtm
        /// </summary>
        /// <param name="parameterDom">zu setzende Parameter in Xml</param>
        /// <returns>true wenn alle Parameter gesetzt werden konnten</returns>
        public bool SetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData)
            {
            if (itemListDoc == null)
                return true;

            return true;

            }


        /// <summary>
        /// GetParameters Methode liefert Parameter
        /// </summary>
        public void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData, TextProvider dictionary)
            {
            // Fills a host document already shaped like the template. For each DtmVariable, the
            // template entry of the same name gives the devData name, and the current instance
            // value is written into the value placeholder. Numeric entries also get their unit.
            if (itemListDoc == null)
                return;

            // A document without an ExportedVariables element under FDT/DtmDevice is left
            // unchanged.
            FdtXmlElement parameters = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:ExportedVariables");
            if (parameters != null)
                {
                foreach (FdtXmlElement group in parameters.SelectElements("//fdt:DtmVariable"))
                    {
                    // The variable name from the host is put into the XPath unescaped. If no
                    // template entry matches, the variable is skipped.
                    XmlElement entryElement = (XmlElement)itemListDoc.SelectSingleNode("ParameterList//parameter[@name=\"#\"]".Replace("#", group.GetAttribute("name")));
                    if (entryElement == null)
                        continue;
                    string varName = entryElement.GetAttribute("devData");

                    // Both the live value and the parameter definition are needed; if either is
                    // missing, the entry keeps whatever value it already had.
                    Variables.InstanceVariable newValue = deviceData.GetVariable(varName);
                    Parameter param = parameterList.Items.GetItemByName(varName);

                    if (newValue != null && param != null)
                        {
                        FdtXmlElement variant = group.SelectSingleElement("fdt:Value/fdt:Variant");

                        // The branch follows the dataType written into the host document, which
                        // GetXmlTemplate derived from the parameter's DtmDataType.
                        if (variant.GetAttribute("dataType") == "int" || variant.GetAttribute("dataType") == "float")
                            {
                            // Decimal commas become points, so for example "12,5" is written as
                            // "12.5".
                            variant.SelectSingleElement("fdt:NumberData").SetAttribute("number", newValue.ValueStr.Replace(",", "."));

                            // Einheit setzen
                            FdtXmlElement unit = group.SelectSingleElement("fdt:Unit/fdt:EnumeratorVariable/fdt:Variable/fdt:EnumeratorEntry");
                            if (unit != null)
                                {
                                // The unit code is evaluated against the current device data and
                                // then turned into text using the unit table selected in the
                                // device type data. Both the numeric index and the text name are
                                // written to the entry.
                                int unitCode = (int)param.GetPropertyValue("UnitCode", context, deviceData, dictionary, "", 0, 0, parameterList);
                                string unitString = DtmLibrary.DtmMethodsBase.UnitString(unitCode, context.TypeData.UnitTableSelection);
                                unit.SetAttribute("index", unitCode.ToString());
                                unit.SetAttribute("name", unitString);
                                }

                            }

                        // String variables receive the raw value, without the decimal-comma
                        // conversion.
                        if (variant.GetAttribute("dataType") == "ascii")
                            variant.SelectSingleElement("fdt:StringData").SetAttribute("string", newValue.ValueStr);
                        }
                    }
                }
            }

        /// <summary>
        /// Replaces every descriptor key, on groups and on variables alike, with the text the
        /// dictionary returns for it. Run it only once per document, because a second pass would
        /// look up the already translated text as a key.
        /// </summary>
        public void SetLabels(FdtXmlDocument parameterDom, TextProvider dictionary)
            {
            if (itemListDoc == null)
                return;
                
            FdtXmlElement parameters = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:ExportedVariables");
            if (parameters != null)
                {
                foreach (FdtXmlElement group in parameters.SelectElements("//fdt:DtmVariables"))
                    group.SetAttribute("descriptor", dictionary.Text(group.GetAttribute("descriptor")));

                foreach (FdtXmlElement group1 in parameters.SelectElements("//fdt:DtmVariable"))
                    group1.SetAttribute("descriptor", dictionary.Text(group1.GetAttribute("descriptor")));
                }
            }


        #endregion Public Methods

        #region Static Members
        /// <summary>
        /// GetPrivateParameters: Measurement Center interne Parameter liefern
        /// </summary>
        public static string GetPrivateParameters(InstanceVariables deviceData, DtmContext context)
            {
            // Exports a fixed set of internal instance variables as ExportedVariable elements.
            // Each element carries the external name, the internal name as newName, the encoded
            // value and the numeric status. Variables absent from deviceData are left out.
            DtmUtil util = new DtmUtil();

            // parameters and convNames are parallel arrays matched by index, so both must keep the
            // same length and order. Both communication entries share the name "comm_hw";
            // SetPrivateParameters tells them apart by newName.
            string[] parameters = new string[] { "DeviceTag", "TargetAddress", "Serialnumber", "SubDeviceType", "CommunicationHardwareSel", "HartCommunication", "IsSpareElectronics", "HartScanAddrStart", "HartScanAddrEnd" };
            string[] convNames = new string[] { "tag", "device_address", "seriennummer", "device_type_id", "comm_hw", "comm_hw", "IsSpareElectronics", "HartScanAddrStart", "HartScanAddrEnd" };

            DtmLibrary.SXmlElement values = new DtmLibrary.SXmlElement("ExportedVariables");
            for (int i = 0; i < parameters.Length; i++)
                {
                Variables.InstanceVariable val = deviceData.GetVariable(parameters[i]);
                if (val != null)
                    {
                    string value;

                    switch(parameters[i])
                        {
                        case "CommunicationHardwareSel":
                            // The stored selection is mapped to an exported code: cHwPort gives
                            // "1", cHwUsb gives "4", and cHwBt5600 or any other value gives "8".
                            // SetPrivateParameters maps these back by testing bits 1 and 4. A
                            // non-numeric ValueStr makes int.Parse throw.
                            switch (int.Parse(val.ValueStr))
                                {
                                case (int)InstanceVariables.HwCommSelections.cHwBt5600: value = "8"; break;
                                case (int)InstanceVariables.HwCommSelections.cHwUsb: value = "4"; break;
                                case (int)InstanceVariables.HwCommSelections.cHwPort: value = "1"; break;
                                default: value = "8"; break;
                                }
                            break;

                        case "HartCommunication":
                            // Only cHartPrim exports as "128". Every other selection exports as
                            // "0", which SetPrivateParameters reads back as cHartDisabled.
                            switch (int.Parse(val.ValueStr))
                                {
                                case (int)InstanceVariables.HartCommSel.cHartPrim: value = "128"; break;
                                default: value = "0"; break;
                                }
                            break;

                        case "TargetAddress":
                            // context.DeviceTypeId must parse as an unsigned number for this case;
                            // otherwise ulong.Parse throws.
                            value = val.ValueStr;

                            // Bei Biogas CH4 Address geführt mit 0,<addr>,0  -> Addr sichern
                            if (ulong.Parse(context.DeviceTypeId) < 100000)
                                {
                                // For IDs below 100000, the ID is padded to six digits and its
                                // third character is tested; for example, "54321" becomes "054321"
                                // and yields "4". In that case the address is stored as three
                                // comma-separated tokens and only the middle one is exported, so
                                // "0,12,0" exports "12", while any other shape exports "247".
                                string devType = context.DeviceTypeId.PadLeft(6, '0');
                                switch (devType.Substring(2, 1)) //0x00 0x0108 ID-counter XXXX
                                    {
                                    case "4":
                                        string[] tokens = value.Split(',');
                                        if (tokens.Length == 3)
                                            value = tokens[1];
                                        else
                                            value = "247";
                                        break;
                                    }
                                }
                            break;

                        default:
                            value = val.ValueStr;
                            break;
                        }

                    DtmLibrary.SXmlElement member = new DtmLibrary.SXmlElement("ExportedVariable");
                    member.AddAttribute("name", convNames[i]);
                    member.AddAttribute("newName", parameters[i]);
                    member.AddAttribute("value", util.FormatTextForXML(value));
                    // Status is written as its integer value so that SetPrivateParameters can cast
                    // it back.
                    member.AddAttribute("status", ((int)val.Status).ToString());

                    values.AddElement(member);
                    }
                }

            return values.XML;
            }

        public static bool SetPrivateParameters(string parameterXML, DtmContext context, InstanceVariables deviceData, ref bool anyParameterChanged, ref bool addressChanged)
            {
            // Both flags are cleared first, so the caller sees only the changes from this call. A
            // string that is not well-formed XML returns false with nothing changed.
            anyParameterChanged = false;
            addressChanged = false;

            Debug.WriteLine(parameterXML, "SetPrivateParameters");

            XmlDocument parameterReturnDom = new XmlDocument();
            try { parameterReturnDom.LoadXml(parameterXML); }
            catch { return false; }

            XmlNode parameterReturn = parameterReturnDom.DocumentElement;
            // Elements are matched by newName, the internal variable name, and unknown names are
            // skipped. Value or status attributes that do not parse as integers make int.Parse
            // throw out of this method.
            foreach (XmlNode item in parameterReturn.SelectNodes("ExportedVariable"))
                {
                XmlElement member = (XmlElement)item;
                string varName = member.GetAttribute("newName");
                Variables.InstanceVariable val = deviceData.GetVariable(varName);

                if (val != null)
                    {
                    switch (varName)
                        {
                        case "CommunicationHardwareSel":
                            int oldVal = val.ValueInt;
                            InstanceVariables.InstanceDataStatusTypes oldStatus = val.Status;
                            // The code is read as bit flags, and bit 1 wins over bit 4. "1" or "5"
                            // select cHwPort, "4" selects cHwUsb, and anything else, including
                            // "8", selects cHwBt5600.
                            if ((int.Parse(member.GetAttribute("value")) & 1) != 0)
                                val.ValueInt = (int)InstanceVariables.HwCommSelections.cHwPort; //9
                            else if ((int.Parse(member.GetAttribute("value")) & 4) != 0)
                                val.ValueInt = (int)InstanceVariables.HwCommSelections.cHwUsb;  //12
                            else
                                val.ValueInt = (int)InstanceVariables.HwCommSelections.cHwBt5600; //8

                            // For the two communication selections, the status is always taken
                            // over, and a change in either value or status counts as a change.
                            val.Status = (InstanceVariables.InstanceDataStatusTypes)int.Parse(member.GetAttribute("status"));
                            if (val.ValueInt != oldVal || val.Status != oldStatus) anyParameterChanged = true;
                            break;

                        case "HartCommunication":
                            oldVal = val.ValueInt;
                            oldStatus = val.Status;
                            // Bit 128 alone decides: "128" or "129" select cHartPrim, and anything
                            // else selects cHartDisabled.
                            if ((int.Parse(member.GetAttribute("value")) & 128) != 0)
                                val.ValueInt = (int)InstanceVariables.HartCommSel.cHartPrim;
                            else
                                val.ValueInt = (int)InstanceVariables.HartCommSel.cHartDisabled;

                            val.Status = (InstanceVariables.InstanceDataStatusTypes)int.Parse(member.GetAttribute("status"));
                            if (val.ValueInt != oldVal || val.Status != oldStatus) anyParameterChanged = true;
                            break;

                        case "TargetAddress":
                            string oldValue = val.ValueStr;
                            string newValue = member.GetAttribute("value");
                            // Bei Biogas CH4 Address geführt mit 0,<addr>,0  -> Addr sichern
                            if (ulong.Parse(context.DeviceTypeId) < 100000)
                                {
                                // For the same device types as in GetPrivateParameters, the
                                // exported middle token is put back between the stored outer
                                // tokens. For example, old "0,12,0" with new "15" gives "0,15,0";
                                // when the old value has another shape, the result is "(0,15,0)".
                                string devType = context.DeviceTypeId.PadLeft(6, '0');
                                switch (devType.Substring(2, 1)) //0x00 0x0108 ID-counter XXXX
                                    {
                                    case "4":
                                        string[] tokens = oldValue.Split(',');
                                        if (tokens.Length == 3)
                                            newValue = tokens[0] + "," + newValue + "," + tokens[2];
                                        else
                                            newValue = "(0," + newValue + ",0)";
                                        break;
                                    }
                                }

                            // The status is updated only together with a changed address, and such
                            // a change sets both flags.
                            if (oldValue != newValue)
                                {
                                val.ValueStr = newValue;
                                val.Status = (InstanceVariables.InstanceDataStatusTypes)int.Parse(member.GetAttribute("status"));
                                anyParameterChanged = true;
                                addressChanged = true;
                                }

                            break;

                        default:
                            // Other variables compare as strings, so "1.0" replacing "1" counts as
                            // a change. The status is taken over only when the value differs.
                            if (val.ValueStr != member.GetAttribute("value"))
                                {
                                val.ValueStr = member.GetAttribute("value");
                                val.Status = (InstanceVariables.InstanceDataStatusTypes)int.Parse(member.GetAttribute("status"));
                                anyParameterChanged = true;
                                }
                            break;
                        }
                    }
                }

            // Returning true only means the XML parsed; anyParameterChanged tells whether anything
            // was written.
            return true;
            }


        /// <summary>
        /// Prüfung, ob angeforderter Plattformwechsel
        /// </summary>
        public static bool IsChangeOfPlattformCommand(string parameterXML, out string targetPlattform)
            {
            // The VvoInformationChannel text is itself XML, whose SetPlattform element carries the
            // target in its value attribute. A missing channel element or unparsable inner XML
            // returns false, with targetPlattform left as "".
            targetPlattform = "";

            FdtXmlDocument dom = new FdtXmlDocument(parameterXML);

           string informationChannel;
           try
               {
               informationChannel = dom.SelectSingleElement("x:FDT/x:VvoInformationChannel").Element.InnerText;
               }
           catch { return false; }

           XmlDocument parameterReturnDom = new XmlDocument();
           try { parameterReturnDom.LoadXml(informationChannel); }
           catch { return false; }

           // SelectSingleNode on the document matches only when SetPlattform is the root element
           // of the inner XML.
           XmlElement member = parameterReturnDom.SelectSingleNode("SetPlattform") as XmlElement;
           if (member != null)
               {
               targetPlattform = member.GetAttribute("value");
               return true;
               }
           else
               return false;
            }
        #endregion Static Members
        }
    }
