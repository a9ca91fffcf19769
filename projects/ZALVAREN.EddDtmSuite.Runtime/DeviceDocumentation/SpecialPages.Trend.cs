/*
 * Builds the trend and output-list sections of a device documentation page as XML elements. Each
 * method reads device variables, through VariablesAccess, devData or a DtmMethodArgument, and
 * turns them into localized text with the dictionary. It then appends the results as parameter
 * rows to the caller's SXmlElement through AddParameter. fillOutputList gathers matching output
 * items into a three-column table. ShowTrend serves devices with either a source block or a
 * Plics-style trend. The P3 pair shares one builder for trend and echo-curve storage, and
 * DeviceTrendStatusProTrac splits its trend data over three hidden pages. The trend builders catch
 * every exception, so a failure stops further rows but keeps the rows already added.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class SpecialPages
    {
        /// <summary>
        /// Scans items 1 to maxItems of blockType and keeps those whose source block maps to the
        /// same function-block item as BlockNo. For each match it adds an output-type cell, a
        /// number cell and a WHG cell to three columns. The table parameter reaches parentElement
        /// only if at least one item matched.
        /// </summary>
        private void fillOutputList(int maxItems, string typeText, string typeKey, string blockType, SXmlElement parentElement, int BlockNo)
        {
            int StatusIoCount = 0;
            bool showWhg = false;
            string sWhg = dictionary.Text("2"); // Nein
            // The result is cast with "as", so the item and block lookups below go through the
            // MetScanPrMethods functions registered for the context's namespace.
            MetScanPrMethods metFunctions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
            // the id of the source block of digital out functional block
            int FbDigOutSrcBlockNo = BlockNo;
            // the item No of the source of the digital out functionals block 
            // used to check if the DO source block is the current DO FB 
            int FbDigOutSrcBlkItem = metFunctions.ItemNoFromBlockNo(FbDigOutSrcBlockNo, "FB", context.DeviceTypeId);

            // this is the parameter containing the table
            SXmlElement xmlTblParameter = new SXmlElement("Parameter");
            // The parameter name joins typeKey with the block number, so a typeKey of "X" and
            // BlockNo 3 gives "X3". This keeps one table per block distinct.
            Documentation.AddAttribute("Name", (typeKey+BlockNo.ToString()), xmlTblParameter);
            Documentation.AddAttribute("Text", typeText, xmlTblParameter);
            Documentation.AddAttribute("Visible", true.ToString(), xmlTblParameter);
            Documentation.AddAttribute("Synchronized", true.ToString(), xmlTblParameter);
            SXmlElement xmlTable = new SXmlElement("Table");
            Documentation.AddAttribute("Name", typeKey, xmlTable);
            Documentation.AddAttribute("Visible", true.ToString(), xmlTable);
            // The three columns are created before the loop so rows can be appended to them, but
            // they are attached to the table only after the loop.
            SXmlElement xmlCol = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "OutputType", xmlCol);
            Documentation.AddAttribute("Text", dictionary.Text("jonas_sId_1"), xmlCol);
            SXmlElement xmlCol2 = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "Number", xmlCol2);
            Documentation.AddAttribute("Text", dictionary.Text("15"), xmlCol2);
            SXmlElement xmlCol3 = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "WHG", xmlCol3);
            Documentation.AddAttribute("Text", "WHG", xmlCol3);


            // now adding the Status and IO lines if enabled
            // checks all items
            for (int nItem = 1; nItem <= maxItems; nItem++)
            {
                // Reset for every item so that a "yes" from an earlier item does not carry over
                // into this item's WHG cell.
                sWhg = dictionary.Text("2");
                // we find item of the DO source block
                int nBlockNo = metFunctions.BlockNoFromItemNo(nItem, blockType.ToUpper(),
                                typeKey, context.DeviceTypeId);

                // The variable names are built from the blockType prefix. For nBlockNo, either
                // variable may be missing and come back null.
                ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable lSourceBlock =
                                VariablesAccess.GetInstanceVariable((blockType + "SourceBlock"), nBlockNo);
                ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable showWHGparam =
                                VariablesAccess.GetInstanceVariable((blockType + "ApprovalWhg"), nBlockNo);

                // Items without a source-block variable are skipped entirely and add no row.
                if (lSourceBlock != null)  // the variable exists
                {
                    // now get the item of the source parameter
                    int nSourceBlock = metFunctions.ItemNoFromBlockNo(lSourceBlock.ValueInt,
                                        "FB", context.DeviceTypeId);

                    // Item numbers are compared rather than block numbers. Both sides go through
                    // ItemNoFromBlockNo with "FB", so the test holds when this item's source is
                    // the same function-block item as BlockNo.
                    if (nSourceBlock == FbDigOutSrcBlkItem) // we have a hit...
                    {
                        if (showWHGparam != null)   // the variable exists
                        {
                            // Each matching item that has the WHG variable overwrites showWhg. The
                            // last such item therefore decides whether the WHG column appears, and
                            // items without the variable leave it unchanged.
                            showWhg = VariablesAccess.IsVisible((blockType + "ApprovalWhg"), nBlockNo);

                            // Only the value 1 switches the cell to the "yes" text. Any other
                            // value keeps the "no" text set at the top of the loop.
                            if (showWHGparam.ValueInt == 1)
                                sWhg = dictionary.Text("1");  // yes
                        }
                        // and now fill the table
                        AddParameter(
                            "Output_" + nItem.ToString(),
                            nItem.ToString(),
                            typeText,
                            xmlCol);

                        AddParameter(
                            "Number_" + nItem.ToString(),
                            nItem.ToString(),
                            nItem.ToString(),
                            xmlCol2);

                        // The WHG cell is filled for every matching item, even if the column is
                        // left out of the table afterwards.
                        AddParameter(
                            "Whg" + nItem.ToString(),
                            nItem.ToString(),
                            sWhg,
                            xmlCol3);

                        // Counts matched rows. The count is used only to decide whether the table
                        // is emitted at all.
                        StatusIoCount += 1;
                    }
                }
            }   // for every Application Line

            // When no item matched, neither the table nor its parameter is added, so the page
            // shows no empty table.
            if (StatusIoCount > 0)  // we got some lines of Status/IO configured
            {
                xmlTable.AddElement(xmlCol);
                xmlTable.AddElement(xmlCol2);
                // The WHG column is added only when the last matching item with a WHG variable
                // reported it visible.
                if (showWhg)        // show the WHG column
                    xmlTable.AddElement(xmlCol3);

                xmlTblParameter.AddElement(xmlTable);
                parentElement.AddElement(xmlTblParameter);  // add the parameter with the table
            }
        }

        /// <summary>
        /// Writes the trend settings of a block into parent. These are the measured value, time
        /// raster, value difference, start and stop conditions and stop-when-full. Two paths are
        /// chosen by the trend's source block: a source block above zero uses the MetScanPr
        /// functions and that block's tag. Zero or below uses PlicsMethods with "Show" variants of
        /// the trigger variables. All later formatting calls go to whichever functions object that
        /// choice leaves in metFunctions.
        /// </summary>
        private void ShowTrend(
    string sPageName,
    SXmlElement parentElement,
    int BlockNo)
        {
            try
            {
                DtmMethodsBase metFunctions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
                SXmlElement parent = parentElement;
                int BlockNoMda = BlockNo;
                // The trend's source block number. A value above zero selects the source-block
                // path below, and any other value selects the Plics path.
                int iSt = VariablesAccess.GetIntValue("TrendSourceBlock", BlockNoMda);
                bool syn1 = false;
                bool visible1 = false;
                bool syn2 = false;
                bool visible2 = false;
                // The unit text is looked up once and appended to the difference and trigger
                // values in every mode.
                string valueUnit = DtmMethodsBase.UnitString(VariablesAccess.GetIntValue(
                                        "TrendValueUnit", BlockNoMda), "VVO2");
                string valueText = "";
                // These are the default trigger variable names. The Plics path replaces them with
                // their "Show" counterparts before the start, stop and difference rows read them.
                string sTriggerEnabled = "TrendStartConditionThreshold";
                string sTriggerValue = "TrendStopConditionThreshold";
                string sTriggerDifference = "TrendTriggerDifference";
                // Passed to the trigger-condition formatter. It stays null on the Plics path and
                // is "TB" on the source-block path.
                string sEnumPrefix = null;

                if (iSt > 0)
                {
                    sEnumPrefix = "TB";
                    metFunctions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    // The measuring-point row shows the source block's tag followed by its label
                    // in parentheses.
                    AddParameter("Messtelle", dictionary.Text("6123"),
                        VariablesAccess.GetValue("FbTag", iSt) + " (" + MetScanPrMethods.MstLabelText(iSt, context, dictionary) + ")", parent);
                    valueText = ((metFunctions as MetScanPrMethods)
                        .MeasValueTypeText(VariablesAccess.GetIntValue("TrendValueSel", BlockNoMda), dictionary));
                    // The measured value row takes its synchronized and visible flags from the
                    // source block's tag, not from the trend block.
                    syn1 = VariablesAccess.IsSyncronized("FbTag", iSt);
                    visible1 = VariablesAccess.IsVisible("FbTag", iSt);
                }
                else
                {
                    // Replacing metFunctions here means TrendValueFormat, TrendRasterText,
                    // GetFormatedValue and TriggerCondition_Value_Unit below all run on this
                    // PlicsMethods instance.
                    metFunctions = new PlicsMethods();
                    // Three trend selection variables are combined into one key. The key is then
                    // looked up by name in the measured-value selection list.
                    int selectionKey = (metFunctions as PlicsMethods)
                        .GetDeviceTrendModeSelectionForParameter(argument.Variables.GetVariable("TrendMeasValNr").ValueInt,
                        argument.Variables.GetVariable("TrendMeasValSelect").ValueInt, argument.Variables.GetVariable("TrendValueSel").ValueInt, argument.Context);
                    valueText = "";
                    SelectionList list = (metFunctions as PlicsMethods).GTrendMesswertAuswahl(argument);
                    // If the list or the matching item is missing, valueText stays empty and the
                    // row shows no measured value.
                    if (list != null)
                    {
                        SelctionListItem item = list.Items.GetItemByName(selectionKey.ToString());
                        if (item != null)
                        {
                            valueText = item.Label;
                        }
                    }
                    // When temperature recording is 1, the dictionary's text "19" is appended
                    // after a comma, giving "label, text".
                    if (argument.Variables.GetVariable("TrendTemperatureRecording").ValueInt == 1)
                    {
                        valueText = valueText + ", " + argument.Dictionary.Text("19");
                    }
                    // These flags are read without a block number, unlike the source-block path,
                    // which reads them for block iSt.
                    syn1 = VariablesAccess.IsSyncronized("TrendMeasValNr");
                    visible1 = VariablesAccess.IsVisible("TrendMeasValNr");
                    sTriggerEnabled = "TrendStartConditionThresholdShow";
                    sTriggerValue = "TrendStopConditionThresholdShow";
                    sTriggerDifference = "TrendTriggerDifferenceShow";
                }
                AddParameter("Messwert", dictionary.Text("38"), valueText, syn1, visible1, parent);
                // The decimal places apply to the value-difference text in modes 1 and 2.
                int decimalPlaces = metFunctions.TrendValueFormat(new DtmMethodArgument(argument.Variables, argument.Context, argument.Dictionary, BlockNoMda, argument.ParameterList));
                string differenceText = "";
                // Mode 0 is time raster only, 1 is value difference only, 2 both; the unused one
                // shows the "no" text. Other values leave valueText as the measured value text and differenceText
                // empty.
                switch (VariablesAccess.GetIntValue("TrendModeSel", BlockNoMda))
                {
                    case 0:
                        valueText = metFunctions.TrendRasterText(
                          VariablesAccess.GetDblValue("TrendSamplerateSel", BlockNoMda));
                        differenceText = dictionary.Text("2245");
                        syn1 = VariablesAccess.IsSyncronized("TrendSamplerateSel", BlockNoMda);
                        visible1 = VariablesAccess.IsVisible("TrendSamplerateSel", BlockNoMda);
                        // The difference row's flags come from sTriggerDifference in every mode,
                        // including mode 0, where the row shows only the "no" text.
                        syn2 = VariablesAccess.IsSyncronized(sTriggerDifference, BlockNoMda);
                        visible2 = VariablesAccess.IsVisible(sTriggerDifference, BlockNoMda);
                        break;

                    case 1:
                        valueText = dictionary.Text("2245");
                        differenceText = metFunctions.GetFormatedValue(
                                  VariablesAccess.GetDblValue(sTriggerDifference, BlockNoMda), decimalPlaces) + " " + valueUnit;
                        syn1 = VariablesAccess.IsSyncronized("TrendSamplerateSel", BlockNoMda);
                        visible1 = VariablesAccess.IsVisible("TrendSamplerateSel", BlockNoMda);
                        syn2 = VariablesAccess.IsSyncronized(sTriggerDifference, BlockNoMda);
                        visible2 = VariablesAccess.IsVisible(sTriggerDifference, BlockNoMda);
                        break;

                    case 2:
                        valueText = metFunctions.TrendRasterText(
                                  VariablesAccess.GetDblValue("TrendSamplerateSel", BlockNoMda));
                        differenceText = metFunctions.GetFormatedValue(
                                   VariablesAccess.GetDblValue(sTriggerDifference, BlockNoMda), decimalPlaces) + " " + valueUnit;
                        syn1 = VariablesAccess.IsSyncronized("TrendSamplerateSel", BlockNoMda);
                        visible1 = VariablesAccess.IsVisible("TrendSamplerateSel", BlockNoMda);
                        syn2 = VariablesAccess.IsSyncronized(sTriggerDifference, BlockNoMda);
                        visible2 = VariablesAccess.IsVisible(sTriggerDifference, BlockNoMda);
                        break;
                }
                // For a mode outside 0 to 2, syn1 and visible1 still hold the measured-value flags
                // and syn2 and visible2 stay false.
                AddParameter("Zeitraster", dictionary.Text("3855"), valueText, syn1, visible1, parent);
                AddParameter("Messwertdiff", dictionary.Text("3856"), differenceText, syn2, visible2, parent);
                // The start row reuses valueText as scratch space, so the time-raster text above
                // must already have been written out.
                valueText = metFunctions.TriggerCondition_Value_Unit(
                    argument,
                    "TrendStartConditionEnabled", "TrendStartConditionSel",
                    sTriggerEnabled, valueUnit, sEnumPrefix,
                    BlockNoMda, decimalPlaces);

                AddParameter("Start", dictionary.Text("3858"), valueText, VariablesAccess.IsSyncronized("TrendStartConditionEnabled", BlockNoMda), VariablesAccess.IsVisible("TrendStartConditionEnabled", BlockNoMda), parent);
                valueText = metFunctions.TriggerCondition_Value_Unit(
                    argument,
                    "TrendStopConditionEnabled", "TrendStopConditionSel",
                    sTriggerValue, valueUnit, sEnumPrefix,
                    BlockNoMda, decimalPlaces);
                AddParameter("Stopp", dictionary.Text("3859"), valueText, VariablesAccess.IsSyncronized("TrendStopConditionEnabled", BlockNoMda), VariablesAccess.IsVisible("TrendStopConditionEnabled", BlockNoMda), parent);
                // Only the value 1 shows the "stop" text, and any other value shows "no".
                if (VariablesAccess.GetIntValue("TrendStopIfFull", BlockNoMda) == 1)
                {
                    valueText = dictionary.Text("5253");
                }
                else
                {
                    valueText = dictionary.Text("2245");
                }
                AddParameter("StopCondition", dictionary.Text("6380") + " " +
                        dictionary.Text("6381"), valueText, VariablesAccess.IsSyncronized("TrendStopIfFull", BlockNoMda), VariablesAccess.IsVisible("TrendStopIfFull", BlockNoMda), parent);
            }
            catch (System.Exception exception)
            {
                // Any exception ends the method quietly. Rows added before the failure remain in
                // parent, and the later rows are missing.
                string message = exception.Message;
            }
        }

        /// <summary>
        /// Uses the shared P3 builder with the echo-curve storage variable names.
        /// </summary>
        private void EchoCurveStorageStatusP3(
           string sPageName,
           SXmlElement parentElement,
           int BlockNo)
        {
            DeviceTrendOrEchoCurveStorageStatusP3(sPageName, parentElement, BlockNo, true);
        }

        /// <summary>
        /// Uses the shared P3 builder with the trend variable names.
        /// </summary>
        private void DeviceTrendStatusP3(
           string sPageName,
           SXmlElement parentElement,
           int BlockNo)
        {
            DeviceTrendOrEchoCurveStorageStatusP3(sPageName, parentElement, BlockNo, false);
        }

        /// <summary>
        /// Writes P3 trend or echo-curve storage status rows into parentElement. First it resolves
        /// every variable name from P3Functions, then swaps in the echo-storage names when
        /// echoStorage is true. The recorded-values row is trend-only, because the echo path has no
        /// name for it. The value-difference rows depend on the record mode and, for echo storage,
        /// on the event trigger.
        /// </summary>
        private void DeviceTrendOrEchoCurveStorageStatusP3(
            string sPageName,
            SXmlElement parentElement,
            int BlockNo, bool echoStorage)
        {
            SXmlElement parent = parentElement;
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
            // This direct cast sits outside the try block. An exception from the cast or from the
            // name lookups below reaches the caller instead of being swallowed.
            P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            string parSampleTimeMs = funcs.GetParNameTrendSampleTimeMs();
            string parValueDifference = funcs.GetParNameTrendValueDifference();
            string parRecordMode = funcs.GetParNameTrendRecordMode();
            string parTriggeredValue = funcs.GetParNameTrendTriggeredValue();
            string parStartTriggerValue = funcs.GetParNameTrendStartTriggerValue();
            string parStopTriggerValue = funcs.GetParNameTrendStopTriggerValue();
            string parStartTriggerCondition = funcs.GetParNameTrendStartTriggerCondition();
            string parStopTriggerCondition = funcs.GetParNameTrendStopTriggerCondition();
            string parStopMemoryFull = funcs.GetParNameTrendStopMemoryFull();
            string parStopTrigger = funcs.GetParNameTrendStopTrigger();
            string parStartTrigger = funcs.GetParNameTrendStartTrigger();
            // The trigger-unit names are fixed strings on both paths rather than coming from
            // P3Functions.
            string parTriggerUnit = "TrendTriggerUnit";
            // Stays empty for trends. It is read only in the echo-storage branch further down.
            string parEventTrigger = "";
            string parNrRecordedValues = funcs.GetParNameTrendRecordedValues();
            if (echoStorage)
            {
                parTriggeredValue = funcs.GetParNameEchoStorageTriggeredValue();
                parSampleTimeMs = funcs.GetParNameEchoStorageSampleTimes();
                parValueDifference = funcs.GetParNameEchoStorageValueDifference();
                parRecordMode = funcs.GetParNameEchoStorageRecordMode();
                parStartTriggerValue = funcs.GetParNameEchoStorageStartTriggerValue();
                parStopTriggerValue = funcs.GetParNameEchoStorageStopTriggerValue();
                parStartTriggerCondition = funcs.GetParNameEchoStorageStartTriggerCondition();
                parStopTriggerCondition = funcs.GetParNameEchoStorageStopTriggerCondition();
                parStopMemoryFull = funcs.GetParNameEchoStorageStopMemoryFull();
                parStopTrigger = funcs.GetParNameEchoStorageStopTrigger();
                parStartTrigger = funcs.GetParNameEchoStorageStartTrigger();
                parTriggerUnit = "EchoStorage_TriggerUnit";
                parEventTrigger = funcs.GetParNameEchoStorageEventTrigger();
                // Echo storage has no recorded-values variable. The row that reads it is guarded
                // by !echoStorage.
                parNrRecordedValues = "";
            }
            try
            {
                if (!echoStorage)
                {
                    // no. of recorded values            
                    int recValues = devData.GetVariable(parNrRecordedValues).ValueInt;
                    string valueList = funcs.GetTrendRecordedValuesNames(recValues, false, argument);
                    AddParameter(parNrRecordedValues, dictionary.Text("mara_sId_340"), valueList, parentElement);
                }
                // value for triggered mode
                string str = DocumentationUtil.FormattedVariableValue(parTriggeredValue, argument);
                // The triggered-value row appears only when the record mode is not 0. str is
                // computed anyway because both trigger-condition texts below take it.
                if (argument.Variables.GetVariable(parRecordMode).ValueInt != 0)
                    AddParameter(parTriggeredValue, dictionary.Text("mara_sId_450"), str, parentElement); //TriggerValue Label = Triggerwert, Echo Storage: Event
                // trigger unit 
                UnitList array;
                // Without context type data the unit table falls back to selection 2.
                if ((context != null) && (context.TypeData != null))
                    array = new UnitList(context.TypeData.UnitTableSelection);
                else
                    array = new UnitList(2);

                string unit = array.Unit(devData.GetVariable(parTriggerUnit).ValueInt);

                string valueText = "";
                string differenceText = "";
                // Mode 0 is time raster only, 1 is value difference only, and 2 is both. Another
                // mode leaves both texts empty.
                switch (devData.GetVariable(parRecordMode).ValueInt) // record mode
                {
                    case 0:
                        valueText = DocumentationUtil.FormattedVariableValue(devData.GetVariable(parSampleTimeMs), context, devData,
                                paramList.Items.GetItemByName(parSampleTimeMs), dictionary, 0, "");

                        // This is the fallback when the formatter returns nothing. The echo sample
                        // time is shown as stored, while the trend value is divided by 1000, so
                        // 2500 becomes "2.5 s". ToString uses the current culture's decimal
                        // separator.
                        if (valueText == "")
                            if (echoStorage)
                                valueText = devData.GetVariable(parSampleTimeMs).ValueDbl.ToString("0.0") + " s";
                            else
                                valueText = (devData.GetVariable(parSampleTimeMs).ValueDbl / 1000.0).ToString("0.0") + " s";

                        differenceText = dictionary.Text("2245");
                        break;

                    case 1:
                        valueText = dictionary.Text("2245");
                        // The difference text is the variable's raw string plus the trigger unit,
                        // with no decimal formatting.
                        differenceText = devData.GetVariable(parValueDifference).ValueStr + " " + unit;
                        break;

                    case 2:
                        valueText = DocumentationUtil.FormattedVariableValue(devData.GetVariable(parSampleTimeMs), context, devData,
                                paramList.Items.GetItemByName(parSampleTimeMs), dictionary, 0, "");

                        if (valueText == "")
                            if (echoStorage)
                                valueText = devData.GetVariable(parSampleTimeMs).ValueDbl.ToString("0.0") + " s";
                            else
                                valueText = (devData.GetVariable(parSampleTimeMs).ValueDbl / 1000.0).ToString("0.0") + " s";

                        differenceText = devData.GetVariable(parValueDifference).ValueStr + " " + unit;
                        break;
                }
                // The sample-time row is added in every mode, including mode 1, where it shows the
                // "no" text.
                AddParameter(parSampleTimeMs, dictionary.Text("mara_sId_342"), valueText, parent); // Label: Sample Time
                // The else below pairs with the inner if. In record mode 0 no difference row is
                // added. In other modes, echo storage with triggered value 2 goes through the
                // event-trigger switch, and every other case gets the plain value-difference row.
                if (argument.Variables.GetVariable(parRecordMode).ValueInt > 0)
                    if (echoStorage && argument.Variables.GetVariable(parTriggeredValue).ValueInt == 2)
                        switch (argument.Variables.GetVariable(parEventTrigger).ValueInt)  // Event trigger
                        {
                            // Level only: valueText is overwritten but the row shows differenceText, the value
                            // difference with unit.
                            case 0:
                                valueText = argument.Dictionary.Text("6312");  // "not enabled" as Level, NOT "closes"
                                AddParameter(parValueDifference, dictionary.Text("mara_sId_467"), differenceText, parent); // Level
                                break;
                            // Close only: the row shows the "not enabled" text in place of the
                            // value difference.
                            case 1:
                                differenceText = argument.Dictionary.Text("6312");
                                AddParameter(parValueDifference, dictionary.Text("mara_sId_468"), differenceText, parent); // Close
                                break;
                            // Both: the two rows get the suffixes "1" and "2" to keep their names
                            // distinct, and both show the "not enabled" text. An event trigger
                            // outside 0 to 2 adds no row.
                            case 2:
                                valueText = argument.Dictionary.Text("6312");
                                differenceText = argument.Dictionary.Text("6312");
                                AddParameter(parValueDifference + "1", dictionary.Text("mara_sId_467"), valueText, parent); // Level
                                AddParameter(parValueDifference + "2", dictionary.Text("mara_sId_468"), differenceText, parent); // Close
                                break;
                        }
                    else
                        AddParameter(parValueDifference, dictionary.Text("mara_sId_343"), differenceText, parent); // Label: Valuedifference

                // valueText is reused here, which is why the overwrite in event-trigger case 0 has
                // no effect on the output.
                valueText = funcs.TriggerCondition_ParameterName_Value_Unit(argument, parStartTrigger,
                parStartTriggerCondition, parStartTriggerValue, unit, str); // start condition
                AddParameter(parStartTriggerValue, dictionary.Text("3858"), valueText, parent); // Label: "Startbedingung",		
                valueText = funcs.TriggerCondition_ParameterName_Value_Unit(argument, parStopTrigger,
                parStopTriggerCondition, parStopTriggerValue, unit, str);
                AddParameter(parStopTriggerValue, dictionary.Text("3859"), //    Label: "Stopbedingung",		
                        valueText, parent);

                // Only the value 1 shows the "stop" text, and any other value shows "no".
                if (argument.Variables.GetVariable(parStopMemoryFull).ValueInt == 1)
                    valueText = dictionary.Text("5253"); // Trigger "Gerät anweisen" > "Stop"
                else
                    valueText = dictionary.Text("2245");   // "Nein"
                AddParameter(parStopMemoryFull, dictionary.Text("6380") + " " +
                        dictionary.Text("6381"), valueText, parent); // Label: "Stop Aufzeichnung wenn Speicher voll",
            }
            catch (System.Exception exception)
            {
                // Any exception inside the try ends the method. Rows already added stay in the
                // document.
                string message = exception.Message;
            }
        }

        /// <summary>
        /// Writes ProTrac trend status as three hidden pages: recorded values, recording and
        /// start/stop conditions. Each page is filled first and appended to parentElement only when
        /// complete. An exception therefore leaves the earlier complete pages in place and drops
        /// the page being built.
        /// </summary>
        private void DeviceTrendStatusProTrac(
    string sPageName,
    SXmlElement parentElement, int BlockNo)
        {
            try
            {
                SXmlElement parent = parentElement;
                int BlockNoMda = BlockNo;
                int iSt = VariablesAccess.GetIntValue("TrendSourceBlock", BlockNoMda);
                // "Trends - Aufgenommene Werte" 
                parent = new SXmlElement("Page");
                // The page is marked not visible in the GUI. Its name and label identify it within
                // the documentation.
                Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
                Documentation.AddAttribute("PageName", "TrendValue", parent);
                Documentation.AddAttribute("Label", dictionary.Text("6376"), parent);

                DtmMethodArgument argument = new DtmMethodArgument(devData, 
                    context, dictionary, BlockNo, paramList);
                // A fresh ProTracFunctions is created here rather than looked up by the context's
                // namespace.
                ProTracFunctions functions = new ProTracFunctions();
                // no. of recorded values
                int recValues = argument.Variables.GetVariable("Trend_RecordedValues").ValueInt;
                // The recorded-values count is turned into a list of value names shown under the
                // measured-value label.
                string valueList = functions.GetTrendRecordedValuesNames(recValues, false, argument);

                // str is reused by both trigger-condition texts on the third page.
                string str = DocumentationUtil.FormattedVariableValue(
                                "Trend_TriggeredValue", argument);
                
                AddParameter("Trend_RecordedValues", dictionary.Text("38"), valueList, parent); // Label: Messgröße
                AddParameter("Trend_TriggeredValue", dictionary.Text("mara_sId_450"), str, parent);
                // Appended only after both rows exist. The variable parent is then pointed at a
                // new page.
                parentElement.AddElement(parent); // füge neue Page zum GUI Block hinzu

                //// "Trends - Aufzeichnung" **************************************************
                parent = new SXmlElement("Page");
                Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
                Documentation.AddAttribute("PageName", "Aufzeichnung", parent);
                Documentation.AddAttribute("Label", dictionary.Text("3852"), parent);

                // trigger unit 
                UnitList array = new UnitList(argument.Context.TypeData.UnitTableSelection);

                // The unit table comes from argument.Context.TypeData. Unlike the P3 builder,
                // there is no fallback to table 2.
                string unit = array.Unit(argument.Variables.
                                        GetVariable("TrendTriggerUnit").ValueInt);
                string valueText = "";
                string differenceText = "";

                // Mode 0 is time only, 1 is difference only, and 2 is both. Another mode leaves
                // both texts empty, but both rows are still added.
                switch (argument.Variables.GetVariable("Trend_RecordMode").ValueInt)
                {
                    case 0:
                        // The sample time is stored in milliseconds and shown in seconds with one
                        // decimal, so 1500 becomes "1.5 s".
                        valueText = (argument.Variables.GetVariable("Trend_SampleTime_ms").ValueDbl /
                        1000.0).ToString("0.0") + " s";
                        differenceText = dictionary.Text("2245");
                        break;

                    case 1:
                        valueText = dictionary.Text("2245");
                        differenceText = argument.Variables.GetVariable("Trend_ValueDifference").
                                        ValueStr + " " + unit;
                        break;

                    case 2:
                        valueText = (argument.Variables.GetVariable("Trend_SampleTime_ms").
                                    ValueDbl / 1000.0).ToString("0.0") + " s";
                        differenceText = argument.Variables.GetVariable("Trend_ValueDifference").
                                    ValueStr + " " + unit;
                        break;
                }
                AddParameter("Trend_SampleTime_ms", dictionary.Text("3855"), valueText, parent);
                AddParameter("Trend_ValueDifference", dictionary.Text("3856"), differenceText, parent);
                // The recording page is complete here, so it is attached before the condition page
                // is started.
                parentElement.AddElement(parent);
                // "Trends - Start/Stopbedingungen" ********************************************
                parent = new SXmlElement("Page");
                Documentation.AddAttribute("GUIVisible", false.ToString(), parent);
                Documentation.AddAttribute("PageName", "StartStopCondition", parent);
                Documentation.AddAttribute("Label", dictionary.Text("3853"), parent);
                // start condition
                valueText = functions.TriggerCondition_ParameterName_Value_Unit(argument, 
                    "Trend_StartTrigger", "Trend_StartTriggerCondition",
                        "Trend_StartTriggerValue", unit, str);
                // The start text combines the trigger flag, condition, value and unit through the
                // ProTrac functions. str is passed as the triggered-value text.
                AddParameter("Trend_StartTrigger", //Label: "Startbedingung",
                        dictionary.Text("3858"), valueText, parent);
                valueText = functions.TriggerCondition_ParameterName_Value_Unit(argument, 
                    "Trend_StopTrigger", "Trend_StopTriggerCondition", 
                        "Trend_StopTriggerValue", unit, str);
                AddParameter("Trend_StopTriggerCondition", //Label: "Stopbedingung",
                        dictionary.Text("3859"), valueText, parent);

                // Only the value 1 shows the "stop" text, and any other value shows "no".
                if (argument.Variables.GetVariable("Trend_StopMemoryFull").ValueInt == 1)
                    valueText = dictionary.Text("5253");// Trigger "Gerät anweisen" > "Stop"
                else
                    valueText = dictionary.Text("2245");  // "Nein"
                AddParameter("Trend_StopMemoryFull", dictionary.Text("6380") 
                        + " " +
                        dictionary.Text("6381"), valueText, parent);
                
                // The third page is appended last. If anything above throws, this page is never
                // added.
                parentElement.AddElement(parent);
            }
            catch (System.Exception exception)
            {
                // Exceptions are swallowed. Pages appended before the failure stay in
                // parentElement.
                string message = exception.Message;
            }
        }

    }
}
