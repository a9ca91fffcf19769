/*
 * Builds the diagnostic special pages of the device documentation as SXmlElement trees. Each page
 * method reads current device values through VariablesAccess and devData, turns them into display
 * text with the dictionary and selection lists, and appends Parameter or Page elements to the
 * parent element it is given. The page methods share the class fields devData, context, dictionary
 * and paramList. Their output goes through the AddParameter, AddAttributes and AddMessage helpers,
 * which write Name, Text and Value attributes and optionally Synchronized and Visible. The event
 * overview methods split one XML event history into a status history and a parameter history
 * before rendering, and the lab parameter method groups values by label context into sorted
 * subpages.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Xml;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Text;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    public partial class SpecialPages
    {
        /// <summary>
        /// Appends the device state and four communication statistics as flat parameters without
        /// Synchronized or Visible attributes. Three statistics join a correct count and a failed
        /// count as "correct / failed", and the sensor statistic is cut out of a single
        /// '/'-separated value.
        /// </summary>
        private void DiagnoseModbus(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
            UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);

            {
                // "DeviceState"
                string sValue = VariablesAccess.GetValue("DeviceState");
                string sText = VariablesAccess.GetName("DeviceState");
                // Only DeviceState takes its label from the variable's own name; the statistic
                // entries use dictionary texts instead.
                AddParameter("DeviceState", sText, sValue, parentElement);
            }

            {
                // "StatistikAsciiCorrect"
                string sValue = VariablesAccess.GetValue("StatistikAsciiCorrect") + " / " + VariablesAccess.GetValue("StatistikAsciiFailed");
                // The value combines two variables, so the entry is named after the correct-count
                // variable but labelled with a dictionary text.
                string sText = dictionary.Text("author1_sId_120321_135044");
                AddParameter("StatistikAsciiCorrect", sText, sValue, parentElement);
            }

            {
                // "StatistikRtuCorrect"
                string sValue = VariablesAccess.GetValue("StatistikRtuCorrect") + " / " + VariablesAccess.GetValue("StatistikRtuFailed");
                string sText = dictionary.Text("author1_sId_120321_135158");
                AddParameter("StatistikRtuCorrect", sText, sValue, parentElement);
            }

            {
                // "StatistikLevelmasterCorrect"
                string sValue = VariablesAccess.GetValue("StatistikLevelmasterCorrect") + " / " + VariablesAccess.GetValue("StatistikLevelmasterFailed");
                string sText = dictionary.Text("author1_sId_120321_135247");
                AddParameter("StatistikLevelmasterCorrect", sText, sValue, parentElement);
            }

            {
                // "StatistikSensor"
                string sTemp = VariablesAccess.GetValue("StatistikSensor");
                string[] statistikSensor;
                statistikSensor = sTemp.Split('/');
                string[] sValues = new string[] { "---", "---" };

                // Only a value with exactly three '/'-separated parts is shown; parts 1 and 2
                // become the displayed pair and part 0 is dropped. For example "x/12/3" gives "12
                // / 3", while "12/3" or an empty string, which splits into one part, gives "--- /
                // ---".
                if (statistikSensor.Length == 3)
                {
                    sValues[0] = statistikSensor[1];
                    sValues[1] = statistikSensor[2];
                }

                string sValue = sValues[0] + " / " + sValues[1];
                string sText = dictionary.Text("author1_sId_120321_135337");
                AddParameter("StatistikSensor", sText, sValue, parentElement);
            }
        }

        /// <summary>
        /// Appends two entries for input block BlockNo and adds the block number to each entry
        /// name, so several input blocks can share one page; block 2 gives "SensorAddress2" and
        /// "InputPort2".
        /// </summary>
        private void C62Input(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            {
                // "SensorAddress"
                string sText = dictionary.Text("author2_sId_94");
                // The sensor address is shown as the plain integer stored for this block.
                string sValue = VariablesAccess.GetIntValue("EbSensorAddress", BlockNo).ToString();
                AddParameter("SensorAddress" + BlockNo.ToString(), dictionary.Text("author2_sId_94"), sValue,
                    VariablesAccess.IsSyncronized("EbSensorAddress", BlockNo), true, parentElement);
            }

            {
                // "InputPort"
                string sText = dictionary.Text("author2_sId_95");
                int valueSel = VariablesAccess.GetIntValue("EbValueSel", BlockNo);


                int itemNo = 0;
                MetScanPrMethods met = new MetScanPrMethods();
                // Selection values below 13 are mapped to an item number through the EB block
                // table of the device type. From 13 upward the item number is the value minus 10,
                // so 15 yields item 5. The item number is then formatted into dictionary text
                // author2_sId_119.
                if (valueSel < 13)
                    itemNo = met.ItemNoFromBlockNo(valueSel, "EB", context.DeviceTypeId);
                else
                    itemNo = valueSel - 10;


                AddParameter("InputPort" + BlockNo.ToString(), dictionary.Text("author2_sId_95"), dictionary.Text("author2_sId_119", itemNo.ToString()),
                    VariablesAccess.IsSyncronized("EbValueSel", BlockNo), true, parentElement);
            }
        }

        /// <summary>
        /// Appends the display language and the displayed view as selection-list labels, then one
        /// source-block entry for each of the items 1 to 3 for which IsMstActive returns true.
        /// </summary>
        private void DisplayC62(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            MetScanPrMethods m = new MetScanPrMethods();

            // Both lists are built once and indexed with the raw stored value as key, so the page
            // shows the label instead of the stored value.
            SelectionList s1 = m.DisplayLanguage(new DtmMethodArgument(devData, context, dictionary));
            SelectionList s2 = m.DisplayView(new DtmMethodArgument(devData, context, dictionary));

            {
                // "MenuLanguageSel"
                string sValue = VariablesAccess.GetValue("MenuLanguageSel", BlockNo);
                string value = s1.Items[sValue].Label;

                string sId1 = VariablesAccess.GetValue("PlicscomPageIdSel", BlockNo);
                string id = s2.Items[sId1].Label;



                AddParameter("MenuLanguageSel", dictionary.Text("4602"), value,
                    VariablesAccess.IsSyncronized("MenuLanguageSel", BlockNo), true, parentElement);

                AddParameter("PlicscomPageIdSel", dictionary.Text("4608"), id,
                    VariablesAccess.IsSyncronized("PlicscomPageIdSel", BlockNo), true, parentElement);
            }

            // Items 1 to 3 are checked in order. For each active item, the item number is mapped
            // to the AB block number of the display, and that block's selection list turns the
            // stored source block into its label.
            for (int no = 1; no <= 3; no++)
            {
                DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, no, paramList);
                if (m.IsMstActive(arg) == true)
                {
                    int BlockNoMST = m.BlockNoFromItemNo(no, "AB", "dis", context.DeviceTypeId);
                    SelectionList sl = m.DisplayValueSelectionC62(new DtmMethodArgument(devData, context, dictionary, BlockNoMST, paramList));

                    {
                        // "AbSourceBlock"
                        string sValue = VariablesAccess.GetValue("AbSourceBlock", BlockNoMST);
                        string value = sl.Items[sValue].Label;
                        // The entry name is built from the stored source-block value, while the
                        // label is text 7142 formatted with the item number.
                        AddParameter("SourceBlock" + sValue, dictionary.Text("7142", no.ToString()), value,
                            VariablesAccess.IsSyncronized("AbSourceBlock", BlockNoMST), true, parentElement);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the stored event history into two filtered copies and renders each on its own
        /// page: one keeps only elements whose name starts with "i", the other only those starting
        /// with "k". With an empty history string nothing is parsed, and both pages are built from
        /// empty EventHistory objects.
        /// </summary>
        private void ErrorOverviewP3(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // page "EventOverviewP3_Parameter" und "EventOverviewP3_Status"
            string traceString = VariablesAccess.GetValue("EventHistory");
            EventHistory eventHistoryStatus = new EventHistory();
            EventHistory eventHistoryParameter = new EventHistory();
            if (traceString != "")
            {
                // Ereignishistorie für Status generieren
                // es werden alle Ereignisse gelöscht, deren Name nicht mit "i" beginnt
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(traceString);
                // The root element must be named EventHistory; its child elements are the
                // individual events that the loop filters.
                XmlElement parent = doc.SelectSingleNode("EventHistory") as XmlElement;
                XmlElement child = parent.FirstChild as XmlElement;
                // next holds the last element kept so far, or the first element before anything is
                // kept. After a removal, scanning resumes at next.NextSibling, which is now the
                // element after the removed one. When the removed element was next itself, nothing
                // has been kept yet, so the scan restarts at the new first child.
                XmlElement next = child;
                while (child != null)
                {
                    if (child.Name.StartsWith("i"))
                    {
                        next = child;
                    }
                    else
                    {
                        // Example with children i1, k1, i2 in the "i" pass: i1 is kept (next =
                        // i1), k1 is removed and the scan continues at i1.NextSibling = i2, which
                        // is kept, leaving i1 and i2. In the "k" pass i1 is removed while equal to
                        // next, the scan restarts at k1, k1 is kept, and i2 is removed, leaving
                        // k1.
                        parent.RemoveChild(child);
                        if (child == next)
                        {
                            next = parent.FirstChild as XmlElement;
                            child = next;
                            continue;
                        }
                    }
                    child = next.NextSibling as XmlElement;
                }

                // Deserialize receives the whole filtered document, root element included.
                eventHistoryStatus.Deserialize(doc.OuterXml);


                // Ereignishistorie für Parameter generieren
                // es werden alle Ereignisse gelöscht, deren Name nicht mit "k" beginnt
                doc = new XmlDocument();
                // The string is parsed again because the first pass removed every element not
                // starting with "i" from doc.
                doc.LoadXml(traceString);
                parent = doc.SelectSingleNode("EventHistory") as XmlElement;
                child = parent.FirstChild as XmlElement;
                next = child;
                while (child != null)
                {
                    if (child.Name.StartsWith("k"))
                    {
                        next = child;
                    }
                    else
                    {
                        parent.RemoveChild(child);
                        if (child == next)
                        {
                            next = parent.FirstChild as XmlElement;
                            child = next;
                            continue;
                        }
                    }
                    child = next.NextSibling as XmlElement;
                }

                eventHistoryParameter.Deserialize(doc.OuterXml);
            }

            {
                // Ereignishistorie für Parameter
                SXmlElement parameterElement = new SXmlElement("Page");
                // Both pages are built even when the history is empty. Each label joins the shared
                // text author1_sId_174 with a page-specific text.
                Documentation.AddAttribute("PageName", "EventOverviewP3_Parameter", parameterElement);
                Documentation.AddAttribute("Label", dictionary.Text("author1_sId_174") + " " + dictionary.Text("author2_sId_266"), parameterElement);
                // The parameter history is paired with text author3_sId_331 and the status history
                // with author3_sId_332 when the page content is generated.
                GenerateEventOverviewP3(eventHistoryParameter, dictionary.Text("author3_sId_331"), parameterElement);

                // Ereignishistorie für Status
                SXmlElement statusElement = new SXmlElement("Page");
                Documentation.AddAttribute("PageName", "EventOverviewP3_Status", statusElement);
                Documentation.AddAttribute("Label", dictionary.Text("author1_sId_174") + " " + dictionary.Text("author2_sId_265"), statusElement);
                GenerateEventOverviewP3(eventHistoryStatus, dictionary.Text("author3_sId_332"), statusElement);

                // The parameter page is appended before the status page, which fixes their order
                // in the output.
                parentElement.AddElement(parameterElement);
                parentElement.AddElement(statusElement);
            }
        }

        /// <summary>
        /// Filters the history and builds pages with the same names and labels as ErrorOverviewP3.
        /// Only the rendering of each page differs, which goes through
        /// GenerateEventOverviewProTrac.
        /// </summary>
        private void ErrorOverviewProTrac(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // page "EventOverviewP3_Parameter" und "EventOverviewP3_Status"
            string traceString = VariablesAccess.GetValue("EventHistory");
            EventHistory eventHistoryStatus = new EventHistory();
            EventHistory eventHistoryParameter = new EventHistory();
            if (traceString != "")
            {
                // Ereignishistorie für Status generieren
                // es werden alle Ereignisse gelöscht, deren Name nicht mit "i" beginnt
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(traceString);
                XmlElement parent = doc.SelectSingleNode("EventHistory") as XmlElement;
                XmlElement child = parent.FirstChild as XmlElement;
                // The removal walk matches ErrorOverviewP3: next tracks the last kept element, so
                // scanning continues at its sibling after a removal.
                XmlElement next = child;
                while (child != null)
                {
                    if (child.Name.StartsWith("i"))
                    {
                        next = child;
                    }
                    else
                    {
                        parent.RemoveChild(child);
                        if (child == next)
                        {
                            next = parent.FirstChild as XmlElement;
                            child = next;
                            continue;
                        }
                    }
                    child = next.NextSibling as XmlElement;
                }

                eventHistoryStatus.Deserialize(doc.OuterXml);


                // Ereignishistorie für Parameter generieren
                // es werden alle Ereignisse gelöscht, deren Name nicht mit "k" beginnt
                doc = new XmlDocument();
                // The string is parsed again because the status pass removed the "k" elements from
                // doc.
                doc.LoadXml(traceString);
                parent = doc.SelectSingleNode("EventHistory") as XmlElement;
                child = parent.FirstChild as XmlElement;
                next = child;
                while (child != null)
                {
                    if (child.Name.StartsWith("k"))
                    {
                        next = child;
                    }
                    else
                    {
                        parent.RemoveChild(child);
                        if (child == next)
                        {
                            next = parent.FirstChild as XmlElement;
                            child = next;
                            continue;
                        }
                    }
                    child = next.NextSibling as XmlElement;
                }

                eventHistoryParameter.Deserialize(doc.OuterXml);
            }

            {
                // Ereignishistorie für Parameter
                SXmlElement parameterElement = new SXmlElement("Page");
                Documentation.AddAttribute("PageName", "EventOverviewP3_Parameter", parameterElement);
                Documentation.AddAttribute("Label", dictionary.Text("author1_sId_174") + " " + dictionary.Text("author2_sId_266"), parameterElement);
                GenerateEventOverviewProTrac(eventHistoryParameter, dictionary.Text("author3_sId_331"), parameterElement);

                // Ereignishistorie für Status
                SXmlElement statusElement = new SXmlElement("Page");
                Documentation.AddAttribute("PageName", "EventOverviewP3_Status", statusElement);
                Documentation.AddAttribute("Label", dictionary.Text("author1_sId_174") + " " + dictionary.Text("author2_sId_265"), statusElement);
                GenerateEventOverviewProTrac(eventHistoryStatus, dictionary.Text("author3_sId_332"), statusElement);

                parentElement.AddElement(parameterElement);
                parentElement.AddElement(statusElement);
            }
        }

        /// <summary>
        /// Appends memory status pages only when the platform is "P3"; for any other platform
        /// nothing is appended. If the P3 function set reports echo curves for the device type, a
        /// comparison-curve page and an echo-curve storage page come first, followed in every P3
        /// case by a trend page.
        /// </summary>
        private void DeviceMemory(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // page "DeviceMemoryEchoCurveStorage" und "DeviceMemoryDeviceTrend"
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
            UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);

            string sValue;
            string sText;
            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            if (context.Plattform == "P3")
            {
                SXmlElement page;
                // The explicit cast to P3Functions raises InvalidCastException if the namespace
                // resolves to a function set of another type.
                P3Functions functionsByNamespace = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
                if (functionsByNamespace.EchoCurveAvailable(context.DeviceTypeId))
                {
                    // page "Vergleichskurvendaten"
                    {
                        string timeParameter = functionsByNamespace.GetParNameEchoStorageComparisonEchoCurveTime_s();

                        page = new SXmlElement("Page");
                        Documentation.AddAttribute("PageName", "DeviceMemoryComparisonCurve", page);
                        Documentation.AddAttribute("Label", dictionary.Text("author3_sId_134"), page);

                        // Vergleichskurve gespeichert / nicht gespeichert
                        string strSavedText = "";
                        string strSavedValue = "";
                        // A missing variable or a time of 0 means no comparison curve is stored,
                        // shown as the not-saved text with "---". Otherwise the value is read as
                        // seconds since the Unix epoch and formatted with the general "G" pattern
                        // of the current culture, with no time zone conversion; 86400 shows the
                        // moment one day after the epoch.
                        if (devData.Variables[timeParameter] == null || devData.Variables[timeParameter].ValueInt == 0)
                        {
                            strSavedText = dictionary.Text("author2_sId_480");
                            strSavedValue = "---";
                        }
                        else
                        {
                            strSavedText = dictionary.Text("author2_sId_479");
                            strSavedValue = new DateTime(1970, 1, 1).AddSeconds(VariablesAccess.GetIntValue(timeParameter)).ToString("G");
                        }

                        sText = dictionary.Text("3854");
                        AddParameter("Status", sText, strSavedText, page);
                        sText = dictionary.Text("author2_sId_478");
                        AddParameter("Saved", sText, strSavedValue, page);

                        parentElement.AddElement(page);
                    }

                    // page "Messkurvenspeicher"
                    {
                        page = new SXmlElement("Page");
                        Documentation.AddAttribute("PageName", "DeviceMemoryEchoCurveStorage", page);
                        Documentation.AddAttribute("Label", dictionary.Text("author1_sId_624"), page);

                        P3Functions func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        string sampleTimeParameter = func.GetParNameEchoStorageSampleTimes();
                        string activationParameter = func.GetParNameEchoStorageActivationStatus();
                        string recordingParameter = func.GetParNameEchoStorageNumberRecordedEchoCurve();

                        int sampleTimeMin = devData.GetVariable(sampleTimeParameter).ValueInt;
                        // The storage maximum is fixed at 10 curves here and is used both for the
                        // memory display and for the duration.
                        int maxNoOfRecords = 10;
                        int noOfRecords = VariablesAccess.GetIntValue(recordingParameter);
                        // The duration is the sample time times 10, multiplied as long and then
                        // narrowed to int, and is later passed to TimeSpan as seconds. A sample
                        // time of 3600 gives 36000 seconds, displayed as "0d 10h 0min 0sec ".
                        int sampleDuration = (int)((long)sampleTimeMin * (long)maxNoOfRecords);

                        // An activation value of 0 selects text sId_63; any other value selects
                        // text 2838.
                        sValue = (VariablesAccess.GetIntValue(activationParameter) == 0 ? dictionary.Text("sId_63") : dictionary.Text("2838"));
                        sText = dictionary.Text("3854");
                        AddParameter("Status", sText, sValue, page);

                        // Speichergröße
                        sValue = noOfRecords.ToString() + " / " + maxNoOfRecords.ToString();
                        // Memory use is shown as recorded count over the maximum, for example "4 /
                        // 10".
                        sText = dictionary.Text("3861");
                        AddParameter("Mem", sText, sValue, page);

                        // Erfassungsdauer
                        if (sampleDuration > 0)
                        {
                            // Days, hours, minutes and seconds are listed separately and end with
                            // a trailing space; a duration of 0 or below shows "---" instead.
                            TimeSpan sampleTimeSpan = new TimeSpan(0, 0, 0, sampleDuration, 0);
                            sValue = sampleTimeSpan.Days.ToString() + "d " + sampleTimeSpan.Hours.ToString() + "h " +
                                    sampleTimeSpan.Minutes.ToString() + "min " + sampleTimeSpan.Seconds.ToString() + "sec ";
                        }
                        else
                            sValue = "---";

                        sText = dictionary.Text("3862");
                        AddParameter("Max", sText, sValue, page);

                        parentElement.AddElement(page);
                    }
                }

                // page "Traces"
                {
                    // The trend page is built for every P3 device, whether or not echo curves are
                    // supported.
                    page = new SXmlElement("Page");
                    Documentation.AddAttribute("PageName", "DeviceMemoryDeviceTrend", page);
                    Documentation.AddAttribute("Label", dictionary.Text("author2_sId_241"), page);

                    int sampleTime = VariablesAccess.GetIntValue("Trend_SampleTime_ms");
                    int maxSamples = VariablesAccess.GetIntValue("Trend_MaxNumberRecordedDataSet");
                    int actualSamples = VariablesAccess.GetIntValue("Trend_NumberRecordedDataSet");
                    // The trend sample time is in milliseconds, so the product is divided by 1000
                    // to get seconds. 1000 ms with 86400 data sets gives 86400 seconds, shown as
                    // "1d 0h 0min 0sec ". Integer division drops fractions, so 500 ms with 3 sets
                    // gives 1 second.
                    int sampleDuration = (int)((long)sampleTime * (long)maxSamples / 1000);

                    sValue = (VariablesAccess.GetIntValue("Trend_ActivationStatus") == 0 ? dictionary.Text("sId_63") : dictionary.Text("2838"));
                    sText = dictionary.Text("3854");
                    AddParameter("Status", sText, sValue, page);

                    // Speichergröße
                    sValue = actualSamples.ToString() + " / " + maxSamples.ToString();
                    // Shows recorded data sets over the maximum number the device reports.
                    sText = dictionary.Text("3861");
                    AddParameter("Mem", sText, sValue, page);

                    // Erfassungsdauer
                    if (sampleDuration > 0)
                    {
                        TimeSpan sampleTimeSpan = new TimeSpan(0, 0, 0, sampleDuration, 0);
                        sValue = sampleTimeSpan.Days.ToString() + "d " + sampleTimeSpan.Hours.ToString() + "h " +
                                sampleTimeSpan.Minutes.ToString() + "min " + sampleTimeSpan.Seconds.ToString() + "sec ";
                    }
                    else
                        sValue = "---";

                    sText = dictionary.Text("3862");
                    AddParameter("Max", sText, sValue, page);

                    parentElement.AddElement(page);
                }
            }
        }

        /// <summary>
        /// Lists every parameter of class "L" that appears in a transaction and has a matching
        /// event-list label, showing a selection label as its value where one matches. Parameters
        /// without a label context go straight onto parentElement. Parameters with a context are
        /// collected per context and placed on a subpage named after sPageName and that context.
        /// Contexts and parameter names are both output in sorted order.
        /// </summary>
        private void LaborparameterP3(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            String parName = "";
            string sValue = "";

            DeviceDescription.Parameter paramItem = null;

            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);

            XmlDocument xmlDoc = new XmlDocument();
            // Labels and selection lists are loaded once per call. If either is null, no parameter
            // passes the label check and nothing is listed.
            EventListLabels eventListLabels = VariableHandling.LoadEventListLabels(context);
            SelectionLists selLists = VariableHandling.LoadEventListEnums(context);

            // Arrays mit Elementdaten initialisieren
            ArrayList contextList = new ArrayList();
            // The three lists run in parallel: position i of contextList names a context whose
            // parameter names and elements sit at position i of the two list-of-lists. Position 0
            // is the empty context for parameters without a subpage and is seeded before the loop.
            ArrayList xmlNamesListList = new ArrayList();
            ArrayList xmlElementListList = new ArrayList();
            ArrayList xmlNamesList = new ArrayList();
            ArrayList xmlElementList = new ArrayList();

            contextList.Add("");
            xmlNamesListList.Add(xmlNamesList);
            xmlElementListList.Add(xmlElementList);

            // Parameter nachschlagen, die zu Laborparametern gehören
            for (int i = 0; i < paramList.Items.Count; i++)
            {
                parName = paramList.Items[i].Name;

                // Laborparameter
                paramItem = paramList.Items.GetItemByName(parName);

                string sParameterClass = paramItem.GetPropertyValue("ParameterClass", context, devData, null, "", 0, 0).ToString();
                string sTransactionName = paramItem.GetPropertyValue("TransactionName", context, devData, null, "", 0, 0).ToString();

                int recordIndex = 0;
                int contentIndex = 0;
                bool found = false;
                // Only parameters of class "L" are processed further; all others are skipped.
                if (sParameterClass == "L")
                {
                    // Ereignislabor-Definition aus der Transaktion holen
                    VvoG3Transaction transaction = transactionsList.GetItemForContent(parName) as VvoG3Transaction;
                    if (transaction != null)
                    {
                        // The search stops at the first content entry with this parameter name.
                        // recordIndex is the transaction index and contentIndex is the 1-based
                        // position, so the third entry gives contentIndex 3.
                        for (int j = 0; j < transaction.Content.Length && !found; j++)
                        {
                            if (transaction.Content[j].ParameterName == parName)
                            {
                                recordIndex = transaction.Index;
                                contentIndex = j + 1;

                                found = true;
                            }
                        }

                        if (found)
                        {
                            // The label is looked up by record index and 1-based content index;
                            // without a label the parameter is skipped entirely.
                            EventListParameterLabel eventListLabel = null;

                            // Ereignislabor-Definition holen (vvo3)
                            if (eventListLabels != null)
                                eventListLabel = eventListLabels.GetItem(recordIndex, contentIndex);

                            SelectionList selList = null;
                            if (eventListLabel != null && selLists != null)
                            {
                                string label = "";
                                string labelVvo3 = "";

                                // Wert holen
                                sValue = arg.Variables.GetVariable(parName).ValueStr;
                                // The string value is the fallback display, and the integer value
                                // is the key for both selection-list lookups.
                                int intValue = arg.Variables.GetVariable(parName).ValueInt;

                                // A non-null label context sends the parameter to that context's
                                // lists, which are created the first time the context appears;
                                // otherwise the empty context at position 0 is used.
                                if (eventListLabel.Context != null)
                                {
                                    // Subparameter
                                    string newContext = eventListLabel.Context;

                                    int idx = contextList.IndexOf(newContext);
                                    if (idx < 0)
                                    {
                                        xmlNamesList = new ArrayList();
                                        xmlElementList = new ArrayList();
                                        contextList.Add(newContext);
                                        xmlNamesListList.Add(xmlNamesList);
                                        xmlElementListList.Add(xmlElementList);
                                    }
                                    else
                                    {
                                        xmlNamesList = (ArrayList)xmlNamesListList[idx];
                                        xmlElementList = (ArrayList)xmlElementListList[idx];
                                    }
                                }
                                else
                                {
                                    xmlNamesList = (ArrayList)xmlNamesListList[0];
                                    xmlElementList = (ArrayList)xmlElementListList[0];
                                }

                                // Auswahlliste verwenden ("vvo3." ist voranzustellen um Werte im Bereich von 0..999 zu unterscheiden)
                                if (eventListLabel.SelectionList != null)
                                {
                                    // Both lookups are tried and both may yield a label. The plain
                                    // list wins when its label is non-empty, then the VVO3 label,
                                    // and if both are empty the raw ValueStr stays.
                                    selList = selLists.Items[eventListLabel.SelectionList];
                                    if (selList != null)
                                        label = selList.GetLabelById(intValue, arg.Dictionary);
                                }
                                if (eventListLabel.SelectionListVVO3 != null)
                                {
                                    selList = selLists.Items["vvo3." + eventListLabel.SelectionListVVO3];
                                    if (selList != null)
                                        labelVvo3 = selList.GetLabelById(intValue, arg.Dictionary);
                                }

                                // passende Auszeichnung nehmen
                                if (label != "")
                                    sValue = label;
                                else if (labelVvo3 != "")
                                    sValue = labelVvo3;

                                // Die Laborparameterwerte werden von der Ablage in XmlElement und in das Sortierarray eingetragen,
                                // das Sortierarray wird sortiert, um die Elemente in der Ausgabe nach Namen zu ordnen
                                SXmlElement parameterElement = new SXmlElement("Parameter");
                                // The parameter name serves as both Name and Text here. The
                                // element is filled now but added to a page only after sorting.
                                AddAttributes(parName, parName, sValue, VariablesAccess.IsSyncronized(parName), true, parameterElement);

                                xmlElementList.Add(parameterElement);
                                xmlNamesList.Add(parName);
                            }
                        }
                    }
                }
            }
            
            // sortierte Namensliste für Kontexte erzeugen
            ArrayList sortedContextList = (ArrayList)contextList.Clone();
            sortedContextList.Sort();
            
            // ArrayList.Sort uses the default culture-sensitive comparer, and the empty context
            // sorts before any non-empty one, so top-level parameters reach parentElement before
            // any subpage. A context "X" under page name "P" becomes subpage "P_X".
            foreach (string Context in sortedContextList)
            {
                SXmlElement page = parentElement;
                if (Context != "")
                {
                    // Seite erzeugen für Subparameter
                    page = new SXmlElement("Page");
                    Documentation.AddAttribute("PageName", sPageName + "_" + Context, page);
                    Documentation.AddAttribute("Label", Context, page);
                }
                
                // The position in the unsorted contextList is looked up again because the parallel
                // lists are indexed by that position.
                int contextIndex = contextList.IndexOf(Context);
                xmlElementList = (ArrayList)xmlElementListList[contextIndex];
                xmlNamesList = (ArrayList)xmlNamesListList[contextIndex];
                
                // sortierte Namensliste erzeugen
                ArrayList sortedXmlNamesArray = (ArrayList)xmlNamesList.Clone();
                sortedXmlNamesArray.Sort();
                
                // XmlElemente in Page eintragen, in der Reihenfolge ihrer Namen
                foreach (string sortedXmlName in sortedXmlNamesArray)
                {
                    // Each sorted name is mapped back to its element through its position in the
                    // unsorted name list, so elements are appended alphabetically by parameter
                    // name.
                    int idx = xmlNamesList.IndexOf(sortedXmlName);
                    SXmlElement el = (SXmlElement)xmlElementList[idx];
                    page.AddElement(el);
                }

                // A subpage is appended to parentElement only after all its parameters are added.
                // The empty context already writes into parentElement and is not added again.
                if (page != parentElement)
                    parentElement.AddElement(page);
            }
        }
        
        /// <summary>
        /// Looks up the parameter's documentation behaviour. Unless it is noPrint, appends a full
        /// Parameter entry whose text, value, synchronization and visibility come from
        /// VariablesAccess for block BlockNo.
        /// </summary>
        private void AddParameter(string id, SXmlElement parentElement, int BlockNo)
        {
            BuildTree.DocumentationException parDocBhavior = BuildTree.DocumentationException.StandardPrint;
            // If the parameter is not found or the property cannot be read, the exception is
            // caught and the behaviour stays StandardPrint, so the value is documented normally.
            try
            {
                DeviceDescription.Parameter parameter = paramList.Items.GetItemByName(id);
                // The property value is cast to int first and then to the enum.
                parDocBhavior = (BuildTree.DocumentationException)(int)parameter.GetPropertyValue("DocumentationException", 0);
            }
            catch (Exception exc)
            {
                string errMsg = exc.Message;
            }

            if (parDocBhavior != BuildTree.DocumentationException.noPrint)
            {
                string sValue = VariablesAccess.GetValue(id, BlockNo);

                // With NoDefaultData, a value whose variable still holds default data is shown as
                // "---" instead of the read value.
                if (parDocBhavior == BuildTree.DocumentationException.NoDefaultData)
                {
                    InstanceVariable data = devData.GetVariable(id);
                    if ((data != null) && (data.Status == InstanceVariables.InstanceDataStatusTypes.defaultData))
                        sValue = "---";
                }

                string sText = VariablesAccess.GetText(id);
                bool bSynchronized = VariablesAccess.IsSyncronized(id, BlockNo);
                bool bVisible = VariablesAccess.IsVisible(id, BlockNo);

                AddParameter(id, sText, sValue, bSynchronized, bVisible, parentElement);
            }
        }

        /// <summary>
        /// Appends a child Parameter element; bool.ToString writes "True" or "False" for
        /// Synchronized and Visible.
        /// </summary>
        private void AddParameter(string id, string sText, string sValue, bool bSynchronized, bool bVisible, SXmlElement parentElement)
        {
            SXmlElement parameterElement = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", id, parameterElement);
            Documentation.AddAttribute("Text", sText, parameterElement);
            Documentation.AddAttribute("Value", sValue, parameterElement);
            Documentation.AddAttribute("Synchronized", bSynchronized.ToString(), parameterElement);
            Documentation.AddAttribute("Visible", bVisible.ToString(), parameterElement);
            parentElement.AddElement(parameterElement);
        }

        /// <summary>
        /// Appends a Parameter element with only Name, Text and Value, as used for the combined
        /// statistics where no synchronization state applies.
        /// </summary>
        private void AddParameter(string id, string sText, string sValue, SXmlElement parentElement)
        {
            SXmlElement parameterElement = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", id, parameterElement);
            Documentation.AddAttribute("Text", sText, parameterElement);
            Documentation.AddAttribute("Value", sValue, parameterElement);
            parentElement.AddElement(parameterElement);
        }

        /// <summary>
        /// Sets the attributes on the given element itself rather than on a new child, so the
        /// caller decides where that element goes.
        /// </summary>
        private void AddAttributes(string id, string sText, string sValue, SXmlElement parentElement)
        {
            Documentation.AddAttribute("Name", id, parentElement);
            Documentation.AddAttribute("Text", sText, parentElement);
            Documentation.AddAttribute("Value", sValue, parentElement);
        }

        /// <summary>
        /// Writes the same attributes as the three-value form plus Synchronized and Visible as
        /// "True" or "False". The lab page uses it to fill elements that it sorts before adding.
        /// </summary>
        private void AddAttributes(string id, string sText, string sValue, bool bSynchronized, bool bVisible, SXmlElement parentElement)
        {
            Documentation.AddAttribute("Name", id, parentElement);
            Documentation.AddAttribute("Text", sText, parentElement);
            Documentation.AddAttribute("Value", sValue, parentElement);
            Documentation.AddAttribute("Synchronized", bSynchronized.ToString(), parentElement);
            Documentation.AddAttribute("Visible", bVisible.ToString(), parentElement);
        }

        /// <summary>
        /// Appends a Parameter element that carries a Message attribute in place of Text and Value.
        /// </summary>
        private void AddMessage(string id, string sMessage, bool bVisible, SXmlElement parentElement)
        {
            SXmlElement parameterElement = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", id, parameterElement);
            Documentation.AddAttribute("Message", sMessage, parameterElement);
            Documentation.AddAttribute("Visible", bVisible.ToString(), parameterElement);
            parentElement.AddElement(parameterElement);
        }

        private void ShowEventList(string sPageName, SXmlElement parentElement, int BlockNo)
        {
        }
    }
}
