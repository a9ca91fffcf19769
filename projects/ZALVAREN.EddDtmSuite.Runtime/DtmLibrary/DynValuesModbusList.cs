/*
 * Builds, as an XML string, the template of live values for a Modbus device, and fills its
 * device-state entry from a read status code. DynList creates a DynValues document with an SB_001
 * block and one DynVal per measured value. SB_001 holds a STATUS placeholder, Modbus protocol
 * counters and a sensor statistics entry. Each unit code is read from the instance variables. The
 * document is kept in a field that UpdateDynList serializes again, so DynList must run first. The
 * static SetDeviceStatus works on any such document passed in: it reads SB_001/STATUS, which
 * DynList leaves empty, and turns its code into text on the DeviceState DynVal.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// The four collaborator fields are set once in the constructor; dynVarList stays null until
    /// DynList runs.
    /// </summary>
    public class DynValuesModbusList
    {
        private InstanceVariables devData;
        private Parameters parList;
        private DtmContext context;
        private TextProvider dictionary;

        /// <summary>
        /// Document built by the most recent DynList call; each call replaces it with a new one,
        /// and UpdateDynList returns its XML.
        /// </summary>
        private XmlDocument dynVarList;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynValuesModbusList"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="devData">The dev data.</param>
        /// <param name="parList">The par list.</param>
        /// <param name="dictionary">The dictionary.</param>
        public DynValuesModbusList(DtmContext context, InstanceVariables devData, Parameters parList, TextProvider dictionary)
        {
            this.devData = devData;
            this.parList = parList;
            this.context = context;
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Erstellt eine neue DynList
        /// </summary>
        /// <returns>DynList als String</returns>
        public string DynList()
        {
            // Converts the unit codes read from the device into the unitStr text for PV, SV, TV
            // and QV.
            UnitList units = new UnitList(2);

            // A fresh document per call, so repeated calls never add entries to an earlier list;
            // the root starts with simulation and commError set to 0.
            dynVarList = new XmlDocument();
            //14.01.2016 xmlns = unnecessary namespace => will be removed
            dynVarList.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");

            XmlElement dynEntries, dynEntry_SB_001;

            MetScanPrMethods functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

            string[] measureList;
            DtmMethodArgument dtmArgument;

            //12.05.2015 JITTers 46338
            int actualUnitType = 57; //default will be modified during "QV, PV, SV, TV" handling later on

            // SB_001 groups the status and statistics entries; the DynVal measurement entries are
            // appended later to the root, not here.
            dynEntry_SB_001 = dynVarList.CreateElement("SB_001");
            dynEntry_SB_001.SetAttribute("enabled", "1");
            dynVarList.DocumentElement.AppendChild(dynEntry_SB_001);
            // Re-read through XPath; "DynValues/SB_001" is evaluated from the document node, so it
            // returns the element appended just above.
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // Created with empty valueStr and status; SetDeviceStatus reads exactly this node and
            // shows "---" while its status is anything but "0".
            dynEntries = dynVarList.CreateElement("STATUS");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            //ModbusStatistics
            XmlElement dynModbusStatistik = dynVarList.CreateElement("MODBUS_STATISTIK");
            // Plain container without attributes for the protocol counters that follow.
            dynEntry_SB_001.AppendChild(dynModbusStatistik);

            // Counters come in CORRECT/FAILED pairs; both entries of a pair share the same id (0
            // ASCII, 1 RTU, 2 Levelmaster) and label, so the id identifies the protocol, not the
            // single entry.
            dynEntries = dynVarList.CreateElement("MODBUS_ASCII_CORRECT");
            dynEntries.SetAttribute("id", "0");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm","");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Modbus ASCII");
            dynModbusStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("MODBUS_ASCII_FAILED");
            dynEntries.SetAttribute("id", "0");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Modbus ASCII");
            dynModbusStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("MODBUS_RTU_CORRECT");
            dynEntries.SetAttribute("id", "1");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Modbus RTU");
            dynModbusStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("MODBUS_RTU_FAILED");
            dynEntries.SetAttribute("id", "1");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Modbus RTU");
            dynModbusStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("LEVELMASTER_CORRECT");
            dynEntries.SetAttribute("id", "2");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Levelmaster");
            dynModbusStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("LEVELMASTER_FAILED");
            dynEntries.SetAttribute("id", "2");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "Levelmaster");
            dynModbusStatistik.AppendChild(dynEntries);

            //SensorStatistics
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");
            // Sits directly in SB_001 next to MODBUS_STATISTIK, with id 0 and an empty label.
            dynEntries = dynVarList.CreateElement("SENSOR_STATISTIK");
            dynEntries.SetAttribute("id", "0");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dtmArgument = new DtmMethodArgument(devData, context, dictionary, 1, parList);

            // From here the parent is the root, so each DynVal becomes a sibling of SB_001;
            // SetDeviceStatus finds the DeviceState entry through the descendant path
            // DynValues//DynVal, which matches this position.
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues");

            string tmpList = "";
            tmpList = "PV;SV;TV;QV;DeviceState";
            // Five entries in this order; all are DynVal elements, so only the name attribute
            // tells them apart.
            measureList = tmpList.Split(';');
            for (int i = 0; i < measureList.Length; i++)
            {
                    dynEntries = dynVarList.CreateElement("DynVal");
                    dynEntries.SetAttribute("name", measureList[i]);
                    dynEntries.SetAttribute("enabled", "1");
                    dynEntries.SetAttribute("idx", "");
                    dynEntries.SetAttribute("valueStr", "");
                    dynEntries.SetAttribute("valueStrFm", "");
                    dynEntries.SetAttribute("status", "");

                    //12.05.2015 JITTers 46338
                    switch (measureList[i])
                    {
                        // The unit code is the current ValueInt of PbUnitPv, written both as a
                        // number and as text from UnitList; formatInfo is 3 here and for QV, 2 for
                        // SV and TV. DeviceState matches no case and keeps only the common
                        // attributes, without unit or label.
                        case "PV":
                            actualUnitType = devData.GetVariable("PbUnitPv").ValueInt;
                            dynEntries.SetAttribute("unitCode", actualUnitType.ToString());
                            dynEntries.SetAttribute("unitStr", units.Unit(actualUnitType));
                            dynEntries.SetAttribute("formatInfo", "3");
                            dynEntries.SetAttribute("label", "PV");
                            break;
                        case "SV":
                            actualUnitType = devData.GetVariable("PbUnitSv").ValueInt;
                            dynEntries.SetAttribute("unitCode", actualUnitType.ToString());
                            dynEntries.SetAttribute("unitStr", units.Unit(actualUnitType));
                            dynEntries.SetAttribute("formatInfo", "2");
                            dynEntries.SetAttribute("label", "SV");
                            break;
                        case "TV":
                            actualUnitType = devData.GetVariable("PbUnitTv").ValueInt;
                            dynEntries.SetAttribute("unitCode", actualUnitType.ToString());
                            dynEntries.SetAttribute("unitStr", units.Unit(actualUnitType));
                            dynEntries.SetAttribute("formatInfo", "2");
                            dynEntries.SetAttribute("label", "TV");
                            break;
                        case "QV":
                            actualUnitType = devData.GetVariable("PbUnitQv").ValueInt;
                            dynEntries.SetAttribute("unitCode", actualUnitType.ToString());
                            dynEntries.SetAttribute("unitStr", units.Unit(actualUnitType));
                            dynEntries.SetAttribute("formatInfo", "3");
                            dynEntries.SetAttribute("label", "QV");
                            break;
                        case "STATUS":
                            break;
                        case "MstSTATUS":
                            break;                        
                    }

                    dynEntry_SB_001.AppendChild(dynEntries);
            }

            // InnerXml of the document gives the root element's markup; the string loaded above
            // has no XML declaration, so none is emitted.
            return dynVarList.InnerXml.ToString();
        }

        /// <summary>
        /// Aktualisiert die DynList im jeweiligen Format (Standart)
        /// </summary>
        /// <param name="dynVersion">Version</param>
        /// <returns>DynList als string</returns>
        public string UpdateDynList(int dynVersion)
        {
            // Serializes the document kept from the last DynList call; before any DynList call
            // dynVarList is null and this throws NullReferenceException.
            return dynVarList.InnerXml.ToString();
        }

        /// <summary>
        /// Setzt den Device Status bei einer DynValues XML
        /// </summary>
        /// <param name="dynVarList">dynVarList Document</param>
        /// <param name="context">The context.</param>
        /// <param name="dictionary">The dictionary.</param>
        public static void SetDeviceStatus(XmlDocument dynVarList, DtmContext context, TextProvider dictionary)
        {
            //felder im DeviceStatus speichern
            XmlElement dynValuesStatus = (XmlElement)dynVarList.SelectSingleNode("DynValues//DynVal[@name=\"DeviceState\"]");
            // Either lookup yields null if its node is missing, and the attribute calls below then
            // throw NullReferenceException; a document from DynList contains both nodes.
            XmlElement dynValuesModbusParam = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");

            // Only a status of exactly "0" counts as a valid reading; DynList creates it as "", so
            // a freshly built list takes the else branch.
            if(dynValuesModbusParam.GetAttribute("status") == "0")
            {
                     // int.Parse throws FormatException on an empty or non-numeric valueStr, so a
                     // valid reading must also hold a number.
                     int deviceStatus = int.Parse(dynValuesModbusParam.GetAttribute("valueStr"));              

                     if(deviceStatus == 0)
                     {
                         // Code 0 shows the text for dictionary key "5" instead of a number.
                         dynValuesStatus.SetAttribute("valueStrFm", dictionary.Text("5"));
                         dynValuesStatus.SetAttribute("valueStr", "0");    
                     }

                     else
                     {
                         // The raw valueStr is copied, while valueStrFm uses the parsed number
                         // padded to three digits: "7" or "007" gives "E007", 1234 gives "E1234".
                         dynValuesStatus.SetAttribute("valueStr", dynValuesModbusParam.GetAttribute("valueStr"));
                         dynValuesStatus.SetAttribute("valueStrFm", "E" + deviceStatus.ToString("000"));
                     }

                     // The Warning colour is set for every nonzero code; code 0 sets the read state
                     // 0. On the "---" path the status attribute is not changed.
                     int mystatus = (int)RetrieveStatusColors.Warning;
                     if(deviceStatus == 0)
                         mystatus = 0;
                     dynValuesStatus.SetAttribute("status", mystatus.ToString());
             }
            else
            {
                // Any status other than "0", including the empty one, resets the shown value to 0
                // and "---".
                dynValuesStatus.SetAttribute("valueStr", "0");
                dynValuesStatus.SetAttribute("valueStrFm", "---");
            }
        }

    }
}
