/*
 * Supplies helper functions for a ProTrac device description, in four groups: peak-value
 * timestamps stored as hex, XML strings handed to plugin actions, label and value text for the
 * event history, and text IDs, decimal places and selection lists for the trend recorder. Each of
 * the four peak-value functions reads one variable and passes its hex text to PeakValTimeStr, so
 * dates are formatted in one place. Both event-list helpers look up labels in an EventListLabels
 * table keyed by an index and a VVO2 subindex string. The trend functions map one bit of a
 * measured-quantity mask to a text ID or a count of decimals, and no function here keeps state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.IO;


using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ProTracFunctions : PlicsMethods
    {
        /// <summary>
        /// Members take implicit values from their position, starting at 0, so inserting or
        /// reordering a member changes the number behind every member after it.
        /// </summary>
        public enum Applications
        {
            undefined,
            level,
            density,
            pointLevel,
            massFlow,
            weighScale,

            summationSlave,
            xRayAlarm,
            stdSlave,
            vaporCompensation,
            weighScaleSumSlave,
            // Input applications whose input address a download writes.
            xrfPlus,
            AutoStandardize_Mode_1,
            dualLevelPlusSummation
        }

        /// <summary>
        /// undefined is 0, which is also the default value of an unset field of this type.
        /// </summary>
        public enum ProtracDeviceClass
        {
            undefined,
            soliAndFiber,
            mini,
            weigh
        }

        /// <summary>
        /// Numbering starts at 1, so casting 0 to this type matches no named member.
        /// </summary>
        public enum InputTypes
        {
            summation = 1,
            autoStandardize = 2,
            xRay = 3,
            vapor = 4,
            temperature = 5,
            flow = 6,
            processSpeed = 7,
            moist = 8
        }

        public enum FlowInputMode
        {
            none, current, frequency
        }

        public enum ProcessSpeedInputMode
        {
            none, current, frequency, lineDownContact
        }

        public enum CalibrationMode
        {
            calDynamic, calStatic
        }

        #region raume fuer die trendauswertungen
        /// <summary>
        /// Only ebTypNull is fixed at 0, and the rest count up by position, so the order of members
        /// sets their values.
        /// </summary>
        public enum enEBType
        {
            ebTypNull = 0,
            ebTypCounts,
            ebTypGaugeTemp,
            ebTypSumSlave,
            ebTypAutoStdDig,
            ebTypAutoStd,
            ebTypVC,
            ebTypXrayDig,
            ebTypXray,
            ebTypTC,
            ebTypFlowDig,
            ebTypFlow,
            ebTypBsConst,
            ebTypBsAnalog,
            ebTypBsDig,
            ebTypBsStop
        };
        /// <summary>
        /// Numbering starts at 1, so casting 0 to this type matches no named member.
        /// </summary>
        public enum enDigInput
        {
            inpDigXRay = 1,
            inpDigBS,
            inpDigAS,
            inpDigFlow,
        }
        /// <summary>
        /// Numbering starts at 1, like enDigInput, so casting 0 to this type matches no named
        /// member.
        /// </summary>
        public enum enAnalogInput
        {
            inpAnalogBS = 1,
            inpAnalogTC,
            inpAnalogMoist,
            inpAnalogFlow,

        }
        /// <summary>
        /// The values are explicit but not contiguous: 2, 3 and 4 are unassigned, so casting any of
        /// them matches no named member.
        /// </summary>
        public enum enTrgType
        {
            trgCounts = 0,
            trgProcessValue = 1,
            trgCurrent = 5,
            trgFb1value = 6,
            trgFb2value = 7,
            trgFb3value = 8,
            trgPMValue = 9,
            trgGaugeTemp = 10
        }
        #endregion raume fuer die trendauswertungen


        /// <summary>
        /// Schleppzeiger
        /// </summary>
        /// <param name="timeVal"></param>
        /// <returns></returns>
        [DtmFunction("Schleppzeiger Datum für die Anzeige")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string PeakValTimeStr(string TimeVal)
        {
            // The placeholder is returned unchanged whenever the bytes cannot form a valid date.
            string timeStr = "---";
            // The hex text is converted before the try, so only building and formatting the date
            // are guarded. Six bytes are expected, in the order year offset, month, day, hour,
            // minute, second.
            byte[] tmpb = ByteArray.HexToBytes(TimeVal);
            try
            {
                // The year is 2000 plus the first byte. Fewer than six bytes throw
                // IndexOutOfRangeException, and an out-of-range part such as month 0 or hour 24
                // throws ArgumentOutOfRangeException; the catch below handles both.
                DateTime tmpVal = new DateTime(2000 + tmpb[0], tmpb[1], tmpb[2], tmpb[3], tmpb[4], tmpb[5]);
                // DateTime.ToString() with no format uses the current culture's general date and
                // time pattern.
                timeStr = tmpVal.ToString();
            }
            catch
            {
                timeStr = "---";
            }
            return timeStr;
        }

        /// <summary>
        /// Schleppzeiger Anzeige
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Schleppzeiger Datum 'PeakMeasValMinTime' für die Anzeige")]
        [UsedFunctions("PeakValTimeStr")]
        [UsedVariables("PeakMeasValMinTime")]
        public string PeakMeasValMinTimeValueFunction(DtmMethodArgument arg)
        {
            string timeStr = "";
            // Reads the stored hex timestamp text and hands it to the shared formatter; the other
            // peak functions differ only in the variable they read.
            string tmpStr = arg.Variables.GetVariable("PeakMeasValMinTime").ValueStr;
            timeStr = PeakValTimeStr(tmpStr);
            return timeStr;
        }

        /// <summary>
        /// Schleppzeiger Anzeige
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Schleppzeiger Datum 'PeakMeasValMaxTime' für die Anzeige")]
        [UsedFunctions("PeakValTimeStr")]
        [UsedVariables("PeakMeasValMaxTime")]
        public string PeakMeasValMaxTimeValueFunction(DtmMethodArgument arg)
        {
            string timeStr = "";
            // This follows the same path as the minimum time but reads the maximum-time variable.
            string tmpStr = arg.Variables.GetVariable("PeakMeasValMaxTime").ValueStr;
            timeStr = PeakValTimeStr(tmpStr);
            return timeStr;
        }

        /// <summary>
        /// Schleppzeiger Anzeige
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Schleppzeiger Datum 'PeakTempValMinTime' für die Anzeige")]
        [UsedFunctions("PeakValTimeStr")]
        [UsedVariables("PeakTempValMinTime")]
        public string PeakTempValMinTimeValueFunction(DtmMethodArgument arg)
        {
            string timeStr = "";
            // The temperature peaks use the same formatting with a different source variable.
            string tmpStr = arg.Variables.GetVariable("PeakTempValMinTime").ValueStr;
            timeStr = PeakValTimeStr(tmpStr);
            return timeStr;
        }

        /// <summary>
        /// Schleppzeiger Anzeige
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Schleppzeiger Datum 'PeakTempValMaxTime' für die Anzeige")]
        [UsedVariables("PeakTempValMaxTime")]
        [UsedFunctions("PeakValTimeStr")]
        public string PeakTempValMaxTimeValueFunction(DtmMethodArgument arg)
        {
            string timeStr = "";
            // This is the last of the four peak variables and uses the same formatter.
            string tmpStr = arg.Variables.GetVariable("PeakTempValMaxTime").ValueStr;
            timeStr = PeakValTimeStr(tmpStr);
            return timeStr;
        }

        #region Action-Funktionen für PluginAusführungsparameter - Aufbau eines xml-strings

        /// <summary>
        /// buildet die Xml
        /// </summary>
        /// <param name="devData"></param>
        /// <returns></returns>
        [DtmFunction("xml-String für die Action-Function: Standardization aufbauen")]
        [UsedVariables("StandardizationPulseRate,StandardizationValue")]
        [UsedFunctions("")]
        public string StandardizationCalculation(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData)
        {
            //Alle beteiligten Variablen werden von der Modefication freigemacht.
            devData.GetVariable("StandardizationValue").ResetModified();
            devData.GetVariable("StandardizationPulseRate").ResetModified();

            //Im XML zurück in PAR werden die Variablenwerte geschreiben.
            XmlDocument doc = new XmlDocument();
            // Builds a single empty Standardization element and then writes both values onto it as
            // the PulseRate and Value attributes.
            doc.LoadXml("<Standardization/>");
            XmlElement xmlElement = doc.SelectSingleNode("Standardization") as XmlElement;
            // Each value is written as its stored text, exactly as ValueStr yields it.
            // SetAttribute escapes characters such as quotes and ampersands when the document is
            // serialized.
            xmlElement.SetAttribute("PulseRate", devData.GetVariable("StandardizationPulseRate").ValueStr);
            xmlElement.SetAttribute("Value", devData.GetVariable("StandardizationValue").ValueStr);
            // InnerXml returns just the element, with no XML declaration, because the loaded text
            // had none.
            return doc.InnerXml.ToString();
        }

        /// <summary>
        /// buildet die Xml
        /// </summary>
        /// <param name="function"></param>
        /// <param name="pgName"></param>
        /// <returns></returns>
        [DtmFunction("xml-String für die Action-Function: DataCollect aufbauen")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string DataCollect(string function, string pgName)
        {
            //Im XML zurück in PAR werden die Variablenwerte geschreiben.
            XmlDocument doc = new XmlDocument();
            // The root element starts empty, and its attributes are added below.
            doc.LoadXml("<DataCollect/>");
            XmlElement xmlElement = doc.SelectSingleNode("DataCollect") as XmlElement;
            xmlElement.SetAttribute("PageName", pgName);
            // Selection is set only for these two exact, case-sensitive names, and any other name
            // leaves just PageName. For example, function DataCollectCountRateMax with page P1
            // gives a DataCollect element with PageName P1 and Selection max.
            if (function == "DataCollectCountRateMin")
                xmlElement.SetAttribute("Selection", "min");
            else if (function == "DataCollectCountRateMax")
                xmlElement.SetAttribute("Selection", "max");

            return doc.InnerXml.ToString();
        }

        #endregion Action-Funktionen für PluginAusführungsparameter - Aufbau eines xml-strings



        /// <summary>
        /// Serviceaufzeichnung für ProTrac immer freigeben
        /// </summary>
        /// <param name="subDeviceTypeId"></param>
        /// <returns></returns>
        [DtmFunction("Serviceaufzeichnung für ProTrac immer freigeben")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public override bool ServiceRecordingAvailable(string subDeviceTypeId)
        {
            // Returns true for every sub-device type ID, and the argument is never read.
            return true;
        }

        /// <summary>
        /// liest die Testtexte und Einheiten aus der xml-Datei für die Sil-Verifizierung
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public VerifyTexte GetSilText(DtmMethodArgument arg)
        {
            // The file is read from DtmPath/xml/SilLabels_ProtracG2.xml as UTF-8. The path is
            // built with Path.Combine, which inserts the platform's separator, and the result is
            // cast to VerifyTexte.
            return (VerifyTexte)GenericSerialization.ReadObjectFromXml(Path.Combine(arg.Context.DtmPath, Path.Combine("xml", "SilLabels_ProtracG2.xml")), Encoding.UTF8, typeof(VerifyTexte));
        }

        /// <summary>
        /// liefert Parameter-Namen
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="index"></param>
        /// <param name="Vvo2SubIndices"></param>
        /// <param name="transactionsList"></param>
        /// <param name="labelsList"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string GetEventListParameterLabel(DtmMethodArgument arg, int index, string Vvo2SubIndices, Transactions transactionsList, EventListLabels labelsList)
        {
            // Initialwert setzen
            string parLabel = string.Format("Index:{0} Subindex:{1}", index, Vvo2SubIndices.Substring(1));

            // The default label above calls Substring(1) outside this try, so Vvo2SubIndices must
            // hold at least one character, and its first character is dropped. For example, index
            // 12 with a subindex whose remainder is 3.1 gives Index:12 Subindex:3.1.
            try
            {
                // Looks up the label by the index as text plus the same trimmed subindex; a null
                // result keeps the default label.
                EventListParameterLabel evLabel = labelsList.GetVVO2Item(index.ToString(), Vvo2SubIndices.Substring(1), false);
                if (evLabel != null)
                {
                    // preferiere LabelId vor dem Label
                    if (evLabel.LabelId != "")
                        parLabel = arg.Dictionary.Text(evLabel.LabelId, evLabel.LabelReplaceText);
                    else if (evLabel.Label != "")
                        parLabel = evLabel.Label;
                }
            }
            catch (Exception ex)
            {
                // Lookup errors go only to debug output, under the category P3Functions, and the
                // caller still receives the default label.
                System.Diagnostics.Debug.WriteLine("GetEventListParameterLabel Error: " + ex.Message, "P3Functions");
            }

            return parLabel;
        }



        /// <summary>
        /// Formatieren des EventHistory-Parameterwertes fuer die Anzeige
        /// </summary>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("SelectionList.GetLabelById")]
        public string GetEventListParameterValue(DtmMethodArgument arg, EventHistoryParameterItem parEvent, Transactions transactionsList, EventListLabels labelsList, SelectionLists enumLists, UnitList ul)
        {
            // The raw value is the starting point for every path, including the error path.
            string parValue = parEvent.Value;

            try
            {
                // Type IDs 10 and 11 are returned unchanged, before any unit or selection lookup.
                if (parEvent.TypeId == 10)  // WStr
                    return parValue;

                if (parEvent.TypeId == 11)  // OStr
                    return parValue;

                // Daten aus Dictionary-Id's heranholen, wenn vorhanden
                if (parEvent.UnitCode != 0 && parEvent.UnitCode != 251 && parEvent.UnitCode != 1996 && parEvent.UnitCode != 1997)
                    parValue = parValue + " " + ul.Unit(parEvent.UnitCode);
                else
                {
                    // VVO2-Spalte kappen beim Subkomma-Index= zweitem Komma
                    string vvo2Edit = parEvent.Vvo2Index.Substring(1);

                    // Only a unit code of 0 or one of the three excluded codes reaches this
                    // branch. Any other code had its unit text appended above and skips the
                    // selection lookup.
                    string vvoEventParameter = parEvent.Vvo2Index;
                    string[] vvoSplit = vvoEventParameter.Split('.');
                    int len = vvoSplit.Length;
                    // The default key is the whole index minus its first character. With more than
                    // two dot-separated parts, the key is the first two parts joined by a dot and
                    // no character is dropped: 4.2.7 gives 4.2, while 4.2 gives .2.
                    if (len > 2)
                        vvo2Edit = vvoSplit[0] + "." + vvoSplit[1];

                    EventListParameterLabel evLabel = null;
                    // Without a label table, or without a label matching this key, the raw value
                    // is returned unchanged.
                    if (labelsList != null)
                        evLabel = labelsList.GetVVO2Item(parEvent.Index.ToString(), vvo2Edit, false);

                    SelectionList selList = null;
                    if (evLabel != null && enumLists != null)
                    {
                        string selItem = "";

                        string selValueString = "";
                        if (evLabel.SelectionList != null)
                        {
                            // The label's SelectionList name is used directly as the key into
                            // enumLists.
                            selList = enumLists.Items[evLabel.SelectionList];
                            if (selList != null)
                                selValueString = selList.GetLabelById(DtmMethodsBase.IntParse(parEvent.Value), arg.Dictionary);
                        }

                        string selVValueString = "";
                        if (evLabel.SelectionListVVO3 != null)
                        {
                            // The VVO3 list is looked up under the label's SelectionListVVO3 name
                            // with the prefix vvo3. added in front.
                            selList = enumLists.Items["vvo3." + evLabel.SelectionListVVO3];
                            if (selList != null)
                                selVValueString = selList.GetLabelById(DtmMethodsBase.IntParse(parEvent.Value), arg.Dictionary);
                        }
                        // Both lookups parse the value as an integer ID. A label from the plain
                        // selection list wins over one from the VVO3 list, and if both are empty
                        // the raw value stays.
                        if (selValueString != "")
                            parValue = selValueString;
                        else if (selVValueString != "")
                            parValue = selVValueString;
                    }
                }
            }
            catch (Exception ex)
            {
                // im Fehlerfall den Ursprungswert nehmen und ...
                parValue = parValue + " [" + ex.Message + "]";
            }

            return parValue;
        }



        #region Messwertspeicher FBED-QA010
        /// <summary>
        /// Text-ID für Messwertspeicher-Messgrößen
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        [DtmFunction("Text-ID für Messwertspeicher-Messgrößen")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string TrendRecordedValuesTextId(uint mask, DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busType = subId.BusType;

            string textid = "";
            // The mask is matched as a whole value, so only a single known bit gives a text ID. A
            // combination such as 3, or an unknown bit, returns an empty string.
            switch (mask)
            {
                // Counts
                case 1:
                    textid = "editor_a_sId_452";
                    break;
                // Level
                case 2:
                    textid = "7688";
                    break;
                // Temperatur
                case 0x20:
                    textid = "18";
                    break;
                // Gauge Temp
                case 0x40:
                    textid = "editor_a_sId_429";
                    break;
                // AS
                case 0x80:
                    textid = "editor_a_sId_430";
                    break;
                // BS
                case 0x100:
                    textid = "editor_a_sId_431";
                    break;
                // Rohwert
                case 512:
                    textid = "editor_a_sId_140130_100901";
                    break;
                // Moist
                case 1024:
                    textid = "editor_b_sId_205";
                    break;

            }
            return textid;
        }



        /// <summary>
        /// Nachkommastellen für Messwertspeicher-Messgrößen
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        [DtmFunction("Nachkommastellen für Messwertspeicher-Messgrößen")]
        [UsedVariables("")]
        [UsedFunctions("FormatInfo,FormatInfoScaling")]
        public int TrendRecordedValuesFormatInfo(DtmMethodArgument arg, uint mask, int UnitId)
        {
            // Three decimals is the default for any mask not listed below, including combined
            // bits.
            int fi = 3;
            switch (mask)
            {
                // Counts
                case 1:
                    fi = 0;
                    break;
                // Level
                case 2:
                    fi = 2;
                    break;
                // Temperatur
                case 0x20:
                    fi = 3;
                    break;
                // Gauge Temp
                case 0x40:
                    // Gauge temperature, AS and BS get their decimals from FormatInfoScaling. Each
                    // call gets a fresh argument with the caller's variables, context, dictionary
                    // and parameter list, plus 1, 2 or 3 in the constructor position that
                    // RangeChecker uses for the block number.
                    fi = this.FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 1, arg.ParameterList));
                    break;
                // AS
                case 0x80:
                    fi = this.FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 2, arg.ParameterList));
                    break;
                // BS
                case 0x100:
                    fi = this.FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 3, arg.ParameterList));
                    break;
                // Rohwert
                case 512:
                    fi = 2;
                    break;
                // Moist
                case 1024:
                    fi = 1;
                    break;
            }
            return fi;
        }



        /// <summary>
        /// Holt die Triggerbedingungen für Messwertspeicher aus PV
        /// 2015-02-05
        /// </summary>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        [DDExportableList]
        public SelectionList TrendStartStopCondition()
        {
            // ID 0 is the less-than condition and ID 1 the greater-than condition; the list is
            // built anew on each call.
            SelectionList selList = new SelectionList();
            selList.Items.Add(new SelctionListItem("0", "<"));
            selList.Items.Add(new SelctionListItem("1", ">"));
            return selList;
        }



        /// <summary>
        /// Trigger-Aufzeichnungsmodus
        /// 2015-02-09
        /// </summary>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        [DDExportableList]
        public SelectionList TrendRecordMode(DtmMethodArgument arg)
        {
            SelectionList selList = new SelectionList();
            // There are three modes with IDs 0 to 2, each labelled with text looked up in the
            // dictionary on every call.
            selList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("6263")));
            selList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6262")));
            selList.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("editor_b_sId_466")));
            return selList;
        }



        /// <summary>
        /// Rechnenfunktion für HART-Einheiten
        /// 2015-02-23
        /// </summary>
        /// <param name="arg"></param>
        [DtmFunction("")]
        [UsedVariables("TrendTriggerUnit")]
        [UsedFunctions("TrendTriggerUnitCode")]
        public void SetTrendTriggerUnitCode(DtmMethodArgument arg)
        {
            // Overwrites the TrendTriggerUnit variable with the code that TrendTriggerUnitCode
            // computes from the same argument, with no conversion in between.
            arg.Variables.GetVariable("TrendTriggerUnit").ValueInt = this.TrendTriggerUnitCode(arg);
        }
        #endregion Messwertspeicher FBED-QA010



        /// <summary>
        /// function.pcf: "ShowAsP3Trend"
        /// </summary>
        /// <returns></returns>
        [DtmFunction("Trend / Messwertspeicher wird als P3-Trend angezeigt")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public override bool ShowAsP3Trend()
        {
            // Returns true in every case, with no device or variable check.
            return true;
        }

    }
}
