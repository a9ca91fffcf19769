/*
 * Builds special documentation pages for measuring channels, outputs, display settings, trends and
 * a fault relay as rows and nested pages in an SXmlElement tree. Each page method reads device
 * values through VariablesAccess or devData and emits rows with AddParameter or AddMessage, using
 * labels from dictionary text ids. Selection indices are turned into readable labels through
 * selection lists from the MetScanPrMethods instance resolved by context.FunctionNameSpace.
 * Channel-specific pages first skip inactive channels with IsMstActive, then map channel numbers
 * to block numbers with BlockNoFromItemNo before reading values.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    // special documentation pages, GUI stucture is not readable from EDD-File

    public partial class SpecialPages
    {
        /// <summary>
        /// Passes all of its arguments unchanged to ShowEventList.
        /// </summary>
        private void EventList(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            ShowEventList(sPageName, parentElement, BlockNo);
        }

        private void InputMetScan(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // The value selection and sensor data are read from the block named by FbSourceBlock,
            // while the selection list itself is built for BlockNo.
            int FbBlockNo = VariablesAccess.GetIntValue("FbSourceBlock",BlockNo);
            MetScanPrMethods metScanPrMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
            DtmMethodArgument dtmMethInput = new DtmMethodArgument(devData, context, dictionary, BlockNo, null);
            SelectionList slEbValue = metScanPrMethods.EbValueList(dtmMethInput);
            int iValueSel = VariablesAccess.GetIntValue("EbValueSel", FbBlockNo); 
            

            InstanceVariable varEbType = VariablesAccess.GetInstanceVariable("EbType", FbBlockNo);
            if (varEbType != null)
            {
                // An empty selection list writes no ValueSel row; otherwise the stored index is
                // used as a string key, so index 3 looks up item "3".
                if (slEbValue.Items.Count > 0)
                {
                    try
                    {
                        // If the key lookup or the label access throws, the catch still writes the
                        // ValueSel row, with "---" as its value.
                        SelctionListItem sItem = slEbValue.Items[iValueSel.ToString()];
                        AddParameter("ValueSel", dictionary.Text("3804"), sItem.Label.ToString(), parentElement);
                    }
                    catch
                    {
                        AddParameter("ValueSel", dictionary.Text("3804"), "---", parentElement);
                    }
                }
                // The four sensor rows are added only when EbType equals 4, and they are read from
                // the source block rather than BlockNo.
                if (varEbType.ValueInt == 4)
                {                
                    AddParameter("EbSensorAddress", parentElement, FbBlockNo);
                    AddParameter("EbSensorSerialnumberText", parentElement, FbBlockNo);
                    AddParameter("EbSensorTag", parentElement, FbBlockNo);
                    AddParameter("EbSensorTypeText", parentElement, FbBlockNo);
                }
            }
        }


        private void OutputsMetScan(string sPageName, SXmlElement parentElement, int BlockNo)
        {                    
            // Each output kind's count is read with block -1 and passed to fillOutputList along
            // with a label text, a type string and a prefix; the third call uses the "Pb" prefix
            // and an empty type string.
            int maxSignals = VariablesAccess.GetIntValue("MaxRelaisCount", -1);
            fillOutputList(maxSignals, dictionary.Text("6075"), "relais", "Ab", parentElement, BlockNo);
            maxSignals = VariablesAccess.GetIntValue("MaxStromCount", -1);
            fillOutputList(maxSignals, dictionary.Text("3502"), "current", "Ab", parentElement, BlockNo);
            maxSignals = VariablesAccess.GetIntValue("MaxPbCount", -1);
            fillOutputList(maxSignals, dictionary.Text("6074"), "", "Pb", parentElement, BlockNo);
        }


        private void DisplayMetScanPrPage(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            string sDisplayText, sLabel;
            int iValueSel;
            bool bSyncValue = false;


            MetScanPrMethods metScanPrMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
            SelectionList slLanguage = metScanPrMethods.DisplayLanguage(new DtmMethodArgument(devData, context, dictionary));
            SelectionList slPageID = metScanPrMethods.DisplayView(new DtmMethodArgument(devData, context, dictionary));


            // Sprache
            iValueSel = VariablesAccess.GetIntValue("MenuLanguageSel", BlockNo);
            // The stored index is matched by item name; when no item matches, the label of the
            // first list item is shown instead.
            SelctionListItem item = slLanguage.Items.GetItemByName(iValueSel.ToString());
            if (item != null) sDisplayText = item.Label;
            else sDisplayText = slLanguage.Items[0].Label;            
            sLabel = dictionary.Text("4602");
            bSyncValue = VariablesAccess.IsSyncronized("MenuLanguageSel", BlockNo);
            // The sync state comes from the variable, and the row is always passed as visible.
            AddParameter("MenuLanguageSel", sLabel, sDisplayText, bSyncValue, true, parentElement);


            // PLICSCOM Seitenansicht
            iValueSel = VariablesAccess.GetIntValue("PlicscomPageIdSel", BlockNo);
            item = slPageID.Items.GetItemByName(iValueSel.ToString());
            if (item != null) sDisplayText = item.Label;
            else sDisplayText = slPageID.Items[0].Label;            
            sLabel = dictionary.Text("4608");
            bSyncValue = VariablesAccess.IsSyncronized("PlicscomPageIdSel", BlockNo);
            AddParameter("PlicscomPageIdSel", sLabel, sDisplayText, bSyncValue, true, parentElement);


            bool visible = false;
            // The Backlight row is shown only if paramList holds a Backlight parameter and the
            // device's integer FirmwareVersion is at least the composite value of that parameter's
            // FromVersion.
            Parameter p = paramList.Items.GetItemByName("Backlight");
            if (p != null)
            {
                DeviceVersionInfo dVI = new DeviceVersionInfo(p.FromVersion);
                if (devData.GetVariable("FirmwareVersion").ValueInt >= dVI.Composite)
                    visible = true;
            }

            if (visible)
            {
                sLabel = dictionary.Text("2635");
                sDisplayText = VariablesAccess.GetValue("Backlight", BlockNo);
                sDisplayText += " %";
                // The Backlight value is the raw value with " %" appended, and the row is always
                // marked synchronized.
                bSyncValue = true;
                AddParameter("Backlight", sLabel, sDisplayText, bSyncValue, true, parentElement);
            }          

            // Measuring Channel
              for (int mst = 1; mst <= devData.GetVariable("MaxMstCount").ValueInt; mst++)
              {
                  // Channels run from 1 to MaxMstCount inclusive; for each active channel, the
                  // display block ("AB", "dis") and the function block ("FB") are both derived
                  // from the channel number.
                  if (metScanPrMethods.IsMstActive(new DtmMethodArgument(devData, context, dictionary, mst)))
                  {
                      int dbBlockNo = metScanPrMethods.BlockNoFromItemNo(mst, "AB", "dis", context.DeviceTypeId);
                      int FbBlockNo = metScanPrMethods.BlockNoFromItemNo(mst, "FB", "", context.DeviceTypeId);

                      // Selection for Browsing Format
                      slPageID = metScanPrMethods.DisplayValueSelection(new DtmMethodArgument(devData, context, dictionary, FbBlockNo));
                      // The browsing-format list comes from the function block, but the chosen
                      // index is read from the display block; slPageID is reused here for this
                      // list.
                      iValueSel = VariablesAccess.GetIntValue("AbValueSel", dbBlockNo);
                      item = slPageID.Items.GetItemByName(iValueSel.ToString());
                      if (item != null) sDisplayText = item.Label;
                      else sDisplayText = slPageID.Items[0].Label;
                      sLabel = dictionary.Text("6082") + " " + MetScanPrMethods.MstLabelText(mst, context, dictionary);
                      bSyncValue = VariablesAccess.IsSyncronized("AbValueSel", dbBlockNo);
                      // The channel number is appended to the row name, so channel 2 yields
                      // "AbValueSel2" and each channel's row stays distinct.
                      AddParameter("AbValueSel" + mst.ToString(), sLabel, sDisplayText, bSyncValue, true, parentElement);
                  }
              }


        }


        private void DeviceTrendList(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            int maxTrends;
            // Trend i is read at block i, counting from 0, while its page name and label use i+1,
            // so the first trend becomes "Curve1".
            maxTrends = VariablesAccess.GetIntValue("MaxTbCount", -1);
            string sActive;
            string sLabel;
            string sName;
            int j = 0;
            // This hidden sub-page collects one nested page per active trend and is attached to
            // the parent only if j counted at least one active trend.
            SXmlElement subPageNode = new SXmlElement("Page");
            Documentation.AddAttribute("GUIVisible", false.ToString(), subPageNode);
            Documentation.AddAttribute("PageName", "Konfiguration", subPageNode);
            Documentation.AddAttribute("Label", dictionary.Text("5000"), subPageNode);
            for (int i = 0; i < maxTrends; i++)
            {
                sName = "Curve" + (i + 1).ToString();
                sLabel = dictionary.Text("sId_32", (i + 1).ToString());
                // A nonzero TrendActive marks the trend as active and gets a nested page filled by
                // ShowTrend; every trend, active or not, also gets a status row in the parent.
                if (VariablesAccess.GetIntValue("TrendActive", i) != 0)
                {
                    sActive = dictionary.Text("6421");
                    SXmlElement select = new SXmlElement("Page");
                    Documentation.AddAttribute("PageName", sName, select);
                    Documentation.AddAttribute("Label", sLabel, select);
                    Documentation.AddAttribute("GUIVisible", false.ToString(), select);
                    this.ShowTrend(sPageName, select, i);
                    subPageNode.AddElement(select);
                    j++;
                }
                else
                {
                    sActive = dictionary.Text("156");
                }
                AddParameter(sName, sLabel, sActive, VariablesAccess.IsSyncronized("TrendActive", i), VariablesAccess.IsVisible("TrendActive", i), parentElement);
            }
            if (j > 0)
            {
                parentElement.AddElement(subPageNode);
            }
        }


        private void TrendMemoryManagement(string sPageName, SXmlElement parentElement, int BlockNo)
        {

            string sName, sLabel, sValue;
            double dPercentage = 0;
            bool syncValue = false;
            // Row names count from 0 ("sg0", "sg1", …), while labels count from 1.
            int iNoOfTrends = devData.GetVariable("MaxTbCount").ValueInt;
            for (int i = 0; i < iNoOfTrends; i++)
            {
                sName = "sg" + i.ToString();
                sLabel = dictionary.Text("sId_32", (i+1).ToString());
                // A trend without a TrendMaxMemory variable gets an empty value, adds nothing to
                // the sum, and keeps the sync flag left by the previous trend (false if it is the
                // first).
                InstanceVariable varTrendMemory = devData.GetVariable("TrendMaxMemory", "TB", i);
                if (varTrendMemory != null)
                {
                    sValue = varTrendMemory.ValueStr + " %";
                    // Percentages are summed as doubles, so trends at 30 and 45 produce a total
                    // row of "75 %".
                    dPercentage += varTrendMemory.ValueDbl;
                    syncValue = VariablesAccess.IsSyncronized("TrendMaxMemory", i);
                }
                else sValue = ""; 
                AddParameter(sName, sLabel, sValue, syncValue, true, parentElement);

            }
            sName = "sgSum";            
            sLabel = dictionary.Text("6384");
            sValue = dPercentage.ToString() + " %";
            // The total row is always marked synchronized and visible.
            AddParameter(sName, sLabel, sValue, true, true, parentElement);
        }

        private void StoermeldeRelaisPage(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            string sName, sLabel, sValue;
            bool syncValue = false;
            // The relay's alarm selection is always read from AB block 1, whatever BlockNo the
            // page was called with.
            int iValueBlockNo_AB = 1;
            MetScanPrMethods metScanPrMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;


            AddMessage("Lbl1", dictionary.Text("6119"), true, parentElement);
            int maxMst = devData.GetVariable("MaxMstCount").ValueInt;
            // The alarm selection string is parsed into a ByteArray, and a single sync flag read
            // here is shared by all channel rows.
            ByteArray bytearray = new ByteArray(devData.GetVariable("AbAlarmSelection","AB",iValueBlockNo_AB).ValueStr);
            syncValue = VariablesAccess.IsSyncronized("AbAlarmSelection", iValueBlockNo_AB);


            for (int mst = 1; mst <= maxMst; mst++)
            {
                if (metScanPrMethods.IsMstActive(new DtmMethodArgument(devData, context, dictionary, mst)))
                {
                    int FbBlockNo = metScanPrMethods.BlockNoFromItemNo(mst, "FB", "", context.DeviceTypeId);

                    sName = "check" + mst.ToString();
                    // The tag is read from the FB block indexed by the channel number, while the
                    // bit below uses the mapped FbBlockNo.
                    sLabel = MetScanPrMethods.MstLabelText(mst, context, dictionary)+ ": " + devData.GetVariable("FbTag", "FB", mst).ValueStr;
                    // The bit index is FbBlockNo-1, so FB block 3 checks bit 2; a set bit shows
                    // text "1" and a clear bit shows text "2".
                    if (bytearray.GetBit(FbBlockNo-1)) sValue = dictionary.Text("1");
                    else sValue = dictionary.Text("2");
                    AddParameter(sName, sLabel, sValue, syncValue, true, parentElement);
                }
            }
        }
    }
}
