/*
 * Builds, as an XML string, the template of live values for a device with SIM card, network and
 * messaging entries, and derives a shown device status from a read status code. DynList creates a
 * DynValues document with four blocks under the root. SB_001 holds status, signal, network
 * statistics, SIM card, power and time entries; DeviceStatus holds one disabled STATUS entry;
 * EB_001 holds sensor identity texts; MST_001 holds the measured values. Entries start with empty,
 * "0" or "---" values; labels come partly from fixed strings and partly from the TextProvider. The
 * document is kept in a field so UpdateDynList can serialize it again, which requires DynList to
 * have run. The static SetDeviceStatus maps SB_001/STATUS of any passed document onto
 * DeviceStatus/STATUS.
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
    /// Each instance builds and keeps one list for the context, instance variables, parameters and
    /// text provider given to its constructor.
    /// </summary>
    public class DynValuesPMobileList
    {
        private InstanceVariables devData;
        private Parameters parList;
        private DtmContext context;
        private TextProvider dictionary;

        /// <summary>
        /// Only DynList assigns this field, replacing it on each call; UpdateDynList reads it.
        /// </summary>
        private XmlDocument dynVarList;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynValuesPMobileList"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="devData">The development data.</param>
        /// <param name="parList">The par list.</param>
        /// <param name="dictionary">The dictionary.</param>
        public DynValuesPMobileList(DtmContext context, InstanceVariables devData, Parameters parList, TextProvider dictionary)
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
            // Used only to look up the unit text for code 57 in MW_proz and MW_linproz; every
            // other unit string in this method is written literally.
            UnitList units = new UnitList(2);

            // A new document per call, so calling DynList twice yields two independent lists, and
            // the field refers to the newest.
            dynVarList = new XmlDocument();
            //14.01.2016 xmlns = unnecessary namespace => will be removed
            dynVarList.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");

            XmlElement dynEntries, dynEntry_SB_001;

            MetScanPrMethods functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

            string[] measureList;
            DtmMethodArgument dtmArgument;

            // SB_001 collects every entry added from here up to CHANGECOUNTER_EB.
            dynEntry_SB_001 = dynVarList.CreateElement("SB_001");
            dynEntry_SB_001.SetAttribute("enabled", "1");
            dynVarList.DocumentElement.AppendChild(dynEntry_SB_001);
            // "DynValues/SB_001" is evaluated from the document node, so this returns the element
            // appended just above.
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // This is the source node SetDeviceStatus reads; with its empty status attribute the
            // device status stays at "---" until the status becomes "0".
            dynEntries = dynVarList.CreateElement("STATUS");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // Carries a fixed unitStr of "%" but an empty unitCode.
            dynEntries = dynVarList.CreateElement("SIGNAL");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("unitCode", "");
            dynEntries.SetAttribute("unitStr", "%");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // A single statistics entry directly in SB_001; unlike NET_STATISTIK it has no child
            // entries.
            dynEntries = dynVarList.CreateElement("STATISTIK");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            //NetStatistics
            XmlElement dynNetStatistik = dynVarList.CreateElement("NET_STATISTIK");
            // Plain container; its four children get ids 0 to 3 in the order they are added.
            dynEntry_SB_001.AppendChild(dynNetStatistik);

            dynEntries = dynVarList.CreateElement("SMS");
            dynEntries.SetAttribute("id", "0");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm","");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "SMS");
            dynNetStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("MAIL");
            dynEntries.SetAttribute("id", "1");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "E-Mail");
            dynNetStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("WEB_VV");
            dynEntries.SetAttribute("id", "2");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "WEB-VV");
            dynNetStatistik.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("WEB_VV_ENCODED");
            dynEntries.SetAttribute("id", "3");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            // Only this child takes its label from the TextProvider; the other three use fixed
            // text.
            dynEntries.SetAttribute("label", dictionary.Text("kim_sId_51"));
            dynNetStatistik.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // From ROAMING_ACTIVE to NET_STATE each entry has label "1"; the first two start
            // empty, while CARD_AVAILABLE, CARD_ACTIVATED, NET_ATTACHED and NET_STATE start with
            // "0" in both value attributes.
            dynEntries = dynVarList.CreateElement("ROAMING_ACTIVE");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("NET_CONNECTION_TYPE");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("CARD_AVAILABLE");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "0");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("CARD_ACTIVATED");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "0");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("NET_ATTACHED");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "0");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("NET_STATE");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "0");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", "1");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // PROVIDER_NAME, SIMCARD_ID and SIMCARD_STATIONARYDATA start with "---" in both value
            // attributes and take their labels from the TextProvider keys as given.
            dynEntries = dynVarList.CreateElement("PROVIDER_NAME");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", dictionary.Text("6403"));
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("SIMCARD_ID");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", dictionary.Text("Lars_sId_140806_143713"));
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("SIMCARD_STATIONARYDATA");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("label", dictionary.Text("Lars_sId_140806_143730"));
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // INTERNAL_VOLTAGE and Battery_Load hold a numeric valueStr of "0" but a formatted
            // value of "---", and carry fixed unit codes and unit text.
            dynEntries = dynVarList.CreateElement("INTERNAL_VOLTAGE");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("unitCode", "58");
            dynEntries.SetAttribute("unitStr", "V");
            dynEntries.SetAttribute("label", dictionary.Text("lars_sId_420"));
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("Battery_Load");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("unitCode", "57");
            dynEntries.SetAttribute("unitStr", "%");
            dynEntries.SetAttribute("label", dictionary.Text("lars_sId_120413_112500"));
            dynEntry_SB_001.AppendChild(dynEntries);

            
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");
            
            
            // Has empty unit attributes and, unlike its neighbours, no label.
            dynEntries = dynVarList.CreateElement("IMEI_NUMBER");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("unitCode", "");
            dynEntries.SetAttribute("unitStr", "");
            dynEntry_SB_001.AppendChild(dynEntries);


            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // The three time entries that follow have no enabled attribute, unlike the entries
            // above.
            dynEntries = dynVarList.CreateElement("SystemTime");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // Starts with valueStr "0", while SystemTime starts empty.
            dynEntries = dynVarList.CreateElement("SystemTimeDifference");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            // Only this entry carries timeUploadCount, fixed at "123", and timeFormat "0".
            dynEntries.SetAttribute("timeUploadCount", "123");
            dynEntries.SetAttribute("timeFormat", "0");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            dynEntries = dynVarList.CreateElement("OnTime");
            dynEntries.SetAttribute("valueStr", "0");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            // Last child of SB_001, with the same attribute set as SB_001/STATUS.
            dynEntries = dynVarList.CreateElement("CHANGECOUNTER_EB");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            // DeviceStatus is added to the root disabled; its STATUS child is the target of
            // SetDeviceStatus.
            dynEntries = dynVarList.CreateElement("DeviceStatus");
            dynEntries.SetAttribute("enabled", "0");
            dynVarList.DocumentElement.AppendChild(dynEntries);
            dynEntries = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus");

            // From here dynEntry_SB_001 holds whichever parent is being filled (DeviceStatus, then
            // EB_001, then MST_001), not SB_001.
            dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus");

            // Distinct from SB_001/STATUS; both are reached by absolute paths, so the same element
            // name does not clash. It starts with "---", the same text SetDeviceStatus writes
            // while no valid status is present.
            dynEntries = dynVarList.CreateElement("STATUS");
            dynEntries.SetAttribute("enabled", "0");
            dynEntries.SetAttribute("valueStr", "");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            measureList = new string[] { };

            // EB_001 is appended to the root and used directly, without re-selecting it; its three
            // entries all start as "---".
            dynEntry_SB_001 = dynVarList.CreateElement("EB_001");
            dynEntry_SB_001.SetAttribute("enabled", "1");
            dynVarList.DocumentElement.AppendChild(dynEntry_SB_001);

            dynEntries = dynVarList.CreateElement("EbSensorTag");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("EbSensorTypeText");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dynEntries = dynVarList.CreateElement("EbSensorSerialnumberText");
            dynEntries.SetAttribute("enabled", "1");
            dynEntries.SetAttribute("idx", "");
            dynEntries.SetAttribute("valueStr", "---");
            dynEntries.SetAttribute("valueStrFm", "---");
            dynEntries.SetAttribute("status", "");
            dynEntries.SetAttribute("nameId", "");
            dynEntry_SB_001.AppendChild(dynEntries);

            dtmArgument = new DtmMethodArgument(devData, context, dictionary, 1, parList);

            //Master Measurement
            dynEntry_SB_001 = dynVarList.CreateElement("MST_001");
            dynEntry_SB_001.SetAttribute("enabled", "1");
            // MST_001 receives one element per name in the list below.
            dynVarList.DocumentElement.AppendChild(dynEntry_SB_001);

            string tmpList = "";
            tmpList = "MW_phys;MW_proz;MW_linproz;MW_skal;STATUS;MstSTATUS";
            // Six names; each becomes the element name itself, not a name attribute, so every name
            // must be a valid XML name or CreateElement throws XmlException.
            measureList = tmpList.Split(';');
            for (int i = 0; i < measureList.Length; i++)
            {

                // Re-selected on each pass; it is the MST_001 element appended above.
                dynEntry_SB_001 = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001");
                dynEntries = dynVarList.CreateElement(measureList[i]);
                dynEntries.SetAttribute("enabled", "1");
                dynEntries.SetAttribute("idx", "");
                dynEntries.SetAttribute("valueStr", "");
                dynEntries.SetAttribute("valueStrFm", "");
                dynEntries.SetAttribute("status", "");

                // Measured values get a unit code, unit text, formatInfo and nameId. MW_phys and
                // MW_skal use unit code 0 with "---"; MW_proz and MW_linproz use code 57 with
                // UnitList's text for it. STATUS and MstSTATUS keep only the common attributes.
                switch (measureList[i])
                {
                    case "MW_phys":
                        dynEntries.SetAttribute("unitCode", "0");
                        dynEntries.SetAttribute("unitStr", "---");
                        dynEntries.SetAttribute("formatInfo", "3");
                        dynEntries.SetAttribute("nameId", "3804");
                        break;
                    case "MW_proz":
                        dynEntries.SetAttribute("unitCode", "57");
                        dynEntries.SetAttribute("unitStr", units.Unit(57));
                        dynEntries.SetAttribute("formatInfo", "2");
                        dynEntries.SetAttribute("nameId", "9");
                        break;
                    case "MW_linproz":
                        dynEntries.SetAttribute("unitCode", "57");
                        dynEntries.SetAttribute("unitStr", units.Unit(57));
                        dynEntries.SetAttribute("formatInfo", "2");
                        dynEntries.SetAttribute("nameId", "11");
                        break;
                    case "MW_skal":
                        dynEntries.SetAttribute("unitCode", "0");
                        dynEntries.SetAttribute("unitStr", "---");
                        dynEntries.SetAttribute("formatInfo", "3");
                        dynEntries.SetAttribute("nameId", "10");
                        break;
                    case "MW_schalt":
                        dynEntries.SetAttribute("unitCode", "0");
                        dynEntries.SetAttribute("unitStr", "");
                        break;
                    // A third STATUS element in the document; SetDeviceStatus leaves it alone
                    // because its paths name SB_001 and DeviceStatus.
                    case "STATUS":
                        break;
                    case "MstSTATUS":
                        break;

                }
                dynEntry_SB_001.AppendChild(dynEntries);
            }

            // Returns the whole document as markup; the same document stays in dynVarList for
            // UpdateDynList.
            return dynVarList.InnerXml.ToString();
        }

        /// <summary>
        /// Aktualisiert die DynList im jeweiligen Format (Standart)
        /// </summary>
        /// <param name="dynVersion">Version</param>
        /// <returns>DynList als string</returns>
        public string UpdateDynList(int dynVersion)
        {
            // Serializes the document from the last DynList call; before any such call dynVarList
            // is null and this throws NullReferenceException.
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
            XmlElement dynValuesStatus = (XmlElement)dynVarList.SelectSingleNode("DynValues/DeviceStatus/STATUS");
            // A null result for either path makes the attribute calls below throw
            // NullReferenceException; a document from DynList has both nodes.
            XmlElement dynValuesModbusParam = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");

            // Only status "0" counts as a valid reading; DynList creates SB_001/STATUS with status
            // "", so a fresh list takes the else branch.
            if(dynValuesModbusParam.GetAttribute("status") == "0")
            {
                     // int.Parse throws FormatException for an empty or non-numeric valueStr, so a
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
                         // valueStr is copied as text, and valueStrFm is built from the parsed
                         // number: "42" gives "E042", "-5" gives "E-005". Only these two
                         // attributes change; the status attribute of the target keeps its value.
                         dynValuesStatus.SetAttribute("valueStr", dynValuesModbusParam.GetAttribute("valueStr"));
                         dynValuesStatus.SetAttribute("valueStrFm", "E" + deviceStatus.ToString("000"));
                     }

            }
            else
            {
                // Covers every status other than "0", including the empty one; valueStrFm returns
                // to "---", the value DynList wrote, and valueStr becomes "0".
                dynValuesStatus.SetAttribute("valueStr", "0");
                dynValuesStatus.SetAttribute("valueStrFm", "---");
            }
        }

    }
}
