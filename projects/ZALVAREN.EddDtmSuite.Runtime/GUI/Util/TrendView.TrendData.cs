/*
 * Takes a new or refreshed TrendData record and rebuilds the TrendView control around it.
 * NewTrendData first settles which two curves are plotted on the Y and Y2 axes and hands the
 * record to curveViewer. It then fills the info panel in one of four layouts, chosen by the
 * record's type, its sensor info and func.ShowAsP3Trend(). Next it turns the viewer's data limits
 * into picture, shown and back ranges for X, Y and Y2, keeping the user's view when data only
 * grows at the end, and redraws through getBitmap and getAxies. The curve indices, range fields
 * and flags such as bNewData, bStartRecord and bInitCurveMenu are class state shared with the rest
 * of TrendView, so their values carry over from one call to the next.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public partial class TrendView : System.Windows.Forms.UserControl
    {
        #region public functions

        /**
        /*	Create the Image from the new data
        /*
        /*  purpose: Create the Image from the new data
        /*           
        /*  arguments:
        /*      (in) stock data
        /***/
        public void NewTrendData(TrendData trendData)
        {
            // Starts from the standard info panel: the combined two-column labels are hidden, the
            // per-field device and record labels are shown, and the progress panel is hidden. The
            // P3 branch below reverses this.
            lblInfoNameAll.Visible = false;
            lblInfoValueAll.Visible = false;
            lblInfoDevName.Visible = true;
            lblInfoDevNameVal.Visible = true;
            lblInfoDevSn.Visible = true;
            lblInfoDevSnVal.Visible = true;
            lblInfoDevTag.Visible = true;
            lblInfoDevTagVal.Visible = true;
            lblRecordBegin.Visible = true;
            lblRecordBeginVal.Visible = true;
            lblRecordEnd.Visible = true;
            lblRecordEndVal.Visible = true;
            panelProgress.Visible = false;

            // With null data only the SetSettingsToManager check at the end runs, so every label
            // keeps its previous text while the visibility reset above still applies.
            if (trendData != null)
            {
                string datumOfTrend = "";
                bool curve1FromList = false;

                // look if old curve selections are valid
                if (iCurve1Nr == -100)
                {
                    // -100 marks curve 1 as not yet chosen. The first entry named "8" is
                    // preferred, otherwise index 0.
                    if (trendData.alValueName.Contains("8"))
                        iCurve1Nr = trendData.alValueName.IndexOf("8");
                    else
                        iCurve1Nr = 0;
                }
                // Clamps curve 1 to the last list index; with an empty list it becomes -1.
                if (iCurve1Nr >= trendData.alValueName.Count -1)
                    iCurve1Nr = trendData.alValueName.Count -1;

                // Same defaulting for curve 2, with the name "9" and index 1. curve1FromList
                // becomes true only when curve 2 was unset here, and only then may the clash
                // handling below move curve 2.
                if (iCurve2Nr == -100)
                {
                    if (trendData.alValueName.Contains("9"))
                        iCurve2Nr = trendData.alValueName.IndexOf("9");
                    else
                        iCurve2Nr = 1;
                    curve1FromList = true;

                }
                // With at most one curve name there is no second curve (-1). Otherwise curve 2 is
                // clamped to the last index and stepped down if that clashes with curve 1.
                // Example: names "x","8" and no "9": curve 1 becomes 1, curve 2 defaults to 1, is
                // clamped to 1, equals curve 1 and drops to 0.
                if (trendData.alValueName.Count <= 1)
                    iCurve2Nr = -1;
                else if (iCurve2Nr >= trendData.alValueName.Count -1)
                {
                    iCurve2Nr = trendData.alValueName.Count -1;
                    if (curve1FromList && iCurve1Nr == iCurve2Nr)
                        iCurve2Nr--;
                }
                else if (iCurve1Nr == iCurve2Nr)
                {
                    // Here curve 2 is below Count-1, so the increment stays inside the list.
                    // Example: Count 3, curve 1 kept at 1 from an earlier call and curve 2
                    // defaulted to 1 gives curve 2 = 2.
                    if (curve1FromList)
                        iCurve2Nr++;
                }

                // Visibility is checked before SetData below, so it reflects the viewer's state
                // from before this record. If curve 1 is hidden, curve 2 takes its place and the
                // Y2 slot is emptied; the next check empties Y2 when its curve is hidden.
                if (!curveViewer.CurveVisible(iCurve1Nr))
                {
                    iCurve1Nr = iCurve2Nr;
                    iCurve2Nr = -1;
                }
                if (!curveViewer.CurveVisible(iCurve2Nr))
                    iCurve2Nr = -1;

                // set the data in curveviewer
                curveViewer.SetData(trendData);

                // data from new record?
                if (trendData.GetLength() > 0)
                    lblDatum.Text = trendData.GetXVal(0).ToString();
                else if (trendData.deviceTrendInfo.TrendStartTime != 0.0)
                    lblDatum.Text = DateTime.FromOADate(trendData.deviceTrendInfo.TrendStartTime).ToString();
                else
                    lblDatum.Text = "";

                // build Menu entries for selection
                rebuildCurveMenu();

                // variabels
                datumOfTrend = DateTime.FromOADate(trendData.deviceTrendInfo.TrendStartTime).ToString();

                // check if second value curve has to be enabled
                bCurveOnY2 = false;
                // The Y2 axis is wanted whenever the record holds more than one curve, whether or
                // not iCurve2Nr ended up as -1 above.
                if (trendData.GetCurveCount() > 1)
                    bCurveOnY2 = true; // something in there is

                // for P3 trend enable/disable text box y2
                if (func.ShowAsP3Trend() && dockedDialogCurve2SelectAnchor.Visible != bCurveOnY2)
                {
                    // The P3 curve-2 selector anchor follows bCurveOnY2, and TrendView_Resize is
                    // called directly so the layout is recomputed, but only when that visibility
                    // actually flips.
                    dockedDialogCurve2SelectAnchor.Visible = bCurveOnY2;
                    TrendView_Resize(this, null);
                }

                // only do if necessary
                if (bCurveOnY2 != panelY2.Visible && Visible == true)
                {

                    // The Y2 panel is toggled only when its state differs and the control is
                    // visible, so the 20-pixel width shift below happens once per change; while
                    // the control is hidden, the change waits for a later call. vScrollBar2 also
                    // stays hidden when curveViewer.IsRelaisCurve2() is true.
                    panelY2.Visible = bCurveOnY2;
                    labelY2.Visible = bCurveOnY2;
                    vScrollBar2.Visible = bCurveOnY2 && (!curveViewer.IsRelaisCurve2());

                    if (bCurveOnY2)
                    {
                        // Narrows the X panel, scroll bar and bitmap by 20 pixels to make room for
                        // the Y2 panel. The else branch gives the same 20 pixels back, so both
                        // amounts must stay equal.
                        panelX.Width -= 20;
                        hScrollBar1.Width -= 20;
                        panelBitmap.Width -= 20;
                    }
                    else
                    {
                        panelX.Width += 20;
                        hScrollBar1.Width += 20;
                        panelBitmap.Width += 20;
                    }
                }

                if (trendData.GetLength() > 0)
                {
                    // bTrenWithData and the context menu track whether the record holds any
                    // samples.
                    bTrenWithData = true;

                    ShowContextMenuWithData(true);
                }
                else
                {
                    // An empty record also clears the date, file and selection labels and shrinks
                    // the two selection value labels to width 10.
                    bTrenWithData = false;

                    ShowContextMenuWithData(false);

                    lblDatum.Text = "";
                    lblFile.Text = "";
                    lblSelDate.Text = "";
                    lblSelTime.Text = "";
                    lblSelY2Val.Text = "";
                    lblSelYVal.Text = "";
                    lblSelYVal.Width = 10;
                    lblSelY2Val.Width = 10;
                }

                UnitList unitlist;
                // Unit table priority: the sensor's own selection if non-empty, else the context's
                // type data, else a UnitList built from 2. The units printed in the info rows
                // below come from this list.
                if (trendData.trendSensorInfo.UnitTableSelection != "")
                    unitlist = new UnitList(trendData.trendSensorInfo.UnitTableSelection);
                else  if ((context != null)&&(context.TypeData != null))
                    unitlist = new UnitList(context.TypeData.UnitTableSelection);
                else
                    unitlist = new UnitList(2);

                // enable/disable Info menü entry
                if (trendData.trendSensorInfo.DeviceName == "")
                    miInfo.Enabled = false;
                else
                    miInfo.Enabled = true;

                // info layout for trend sensors
                lblInfoDevName.Text = dictionary.Text("28") + ":";
                // Field captions come from dictionary keys; only the tag caption uses a different
                // key in P3 mode.
                lblInfoDevSn.Text = dictionary.Text("1099") + ":";
                if (func.ShowAsP3Trend())
                    lblInfoDevTag.Text = dictionary.Text("torberio_sId_235") + ":";
                else
                    lblInfoDevTag.Text = dictionary.Text("6052") + ":";

                // Sensor values are trimmed before display. The P3 layout later copies these label
                // texts into its combined columns, so they must be set first.
                lblInfoDevNameVal.Text = trendData.trendSensorInfo.DeviceName.ToString().Trim();
                lblInfoDevSnVal.Text = trendData.trendSensorInfo.SerialNumber.ToString().Trim();
                lblInfoDevTagVal.Text = trendData.trendSensorInfo.Tag.ToString().Trim();

                lblRecordBegin.Text = dictionary.Text("2140") + ":";
                lblRecordEnd.Text = dictionary.Text("2141") + ":";
                // Record begin and end are the first and last X values of the samples, shown as
                // short date plus long time. An empty record leaves both blank.
                if (trendData.GetLength() > 0)
                {
                    DateTime dateStart = trendData.GetXVal(0); // start
                    DateTime dateEnd = trendData.GetXVal(trendData.GetLength() - 1); // end
                    lblRecordBeginVal.Text = dateStart.ToShortDateString() + " " + dateStart.ToLongTimeString();
                    lblRecordEndVal.Text = dateEnd.ToShortDateString() + " " + dateEnd.ToLongTimeString();
                }
                else
                {
                    lblRecordBeginVal.Text = "";
                    lblRecordEndVal.Text = "";
                }

                // Working variables shared by the device-trend branches below; each branch assigns
                // them before use.
                int gotSeconds;
                string gotGradTime;

                int iHowMany;
                int k;
                double gotSecondsIdC_double;

                string gotGradTimeIdC_String;

                #region set info for device trend trends

                // Only DeviceTrendData records get a device info layout. Every other TrendData
                // falls through to the branch that hides all ten info rows.
                if (trendData is DeviceTrendData)
                {
                    // The IsMet layout uses all ten name/value rows, with row 7 blanked and
                    // hidden.
                    if (trendData.trendSensorInfo.IsMet())
                    {
                        #region info for met

                        lblInfoName1.Text = dictionary.Text("6123") + ":";
                        lblInfoName2.Text = dictionary.Text("6055") + ":";
                        lblInfoName3.Text = dictionary.Text("4363") + ":";
                        lblInfoName4.Text = dictionary.Text("38") + ":";
                        lblInfoName5.Text = dictionary.Text("3855") + ":";
                        lblInfoName6.Text = dictionary.Text("3856") + ":";
                        lblInfoName7.Text = "";
                        lblInfoName8.Text = dictionary.Text("3858") + ":";
                        lblInfoName9.Text = dictionary.Text("3859") + ":";
                        lblInfoName10.Text = dictionary.Text("2153") + ":";
                        // TrendMesswertNr is passed as an extra argument to the dictionary text
                        // for this row.
                        lblInfoValue1.Text = dictionary.Text("7142", trendData.deviceTrendInfo.TrendMesswertNr.ToString());
                        lblInfoValue2.Text = trendData.deviceTrendInfo.TrendMesswertTag.ToString().Trim();
                        lblInfoValue3.Text = trendData.deviceTrendInfo.TrendCurveNr.ToString();

                        lblInfoValue4.Text = dictionary.Text(trendData.GetName(0));

                        // The grid interval in seconds is truncated to int and shown in the
                        // largest whole unit: 45 gives "45 sec", 150 gives "2 min" by integer
                        // division, and 5400 gives "1 h".
                        gotSeconds = (int)trendData.deviceTrendInfo.TrendMerkmalRaster;
                        gotGradTime = "";
                        if (gotSeconds < 60)
                            gotGradTime = gotSeconds.ToString() + " sec";
                        else if (gotSeconds < 3600)
                            gotGradTime = (gotSeconds / 60).ToString() + " min";
                        else
                            gotGradTime = (gotSeconds / 60 / 60).ToString() + " h";

                        // TrendOptionModus decides which row carries a value. 0 shows the
                        // interval, with the text for key "2245" in the difference row. 1 shows
                        // only the difference (three decimals plus unit), with "2245" in the
                        // interval row. 2 shows both. Any other value leaves both labels with
                        // their previous text.
                        switch (trendData.deviceTrendInfo.TrendOptionModus)
                        {
                            case 0:
                                lblInfoValue5.Text = gotGradTime;
                                lblInfoValue6.Text = dictionary.Text("2245");
                                break;
                            case 1:
                                lblInfoValue5.Text = dictionary.Text("2245");
                                lblInfoValue6.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                lblInfoValue6.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                break;
                            case 2:
                                lblInfoValue5.Text = gotGradTime;
                                lblInfoValue6.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                lblInfoValue6.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                break;

                        }
                        lblInfoValue7.Text = "";

                        // The start and stop rows are formatted by
                        // func.TriggerCondition_Value_Unit from the option, TrendMerkmalStart or
                        // TrendMerkmalStop, and the threshold with three decimals and its unit.
                        lblInfoValue8.Text = func.TriggerCondition_Value_Unit(arg,
                            trendData.deviceTrendInfo.TrendOptionStart, 
                            trendData.deviceTrendInfo.TrendMerkmalStart, 
                            trendData.deviceTrendInfo.TrendMerkmalStartVal.ToString("0.000"),
                            unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));

                        lblInfoValue9.Text = func.TriggerCondition_Value_Unit(arg,
                            trendData.deviceTrendInfo.TrendOptionStop,
                            trendData.deviceTrendInfo.TrendMerkmalStop,
                            trendData.deviceTrendInfo.TrendMerkmalStopVal.ToString("0.000"),
                            unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));

                        // A TrendOptionStopAuto of 0 maps to dictionary key "2", any other value
                        // to "1".
                        if (trendData.deviceTrendInfo.TrendOptionStopAuto == 0)
                            lblInfoValue10.Text = dictionary.Text("2");
                        else
                            lblInfoValue10.Text = dictionary.Text("1");


                        lblInfoName1.Visible = true;
                        lblInfoName2.Visible = true;
                        lblInfoName3.Visible = true;
                        lblInfoName5.Visible = true;
                        lblInfoName6.Visible = true;

                        lblInfoValue1.Visible = true;
                        lblInfoValue2.Visible = true;
                        lblInfoValue3.Visible = true;
                        lblInfoValue5.Visible = true;
                        lblInfoValue6.Visible = true;

                        lblInfoName8.Visible = true;
                        lblInfoName9.Visible = true;
                        lblInfoName10.Visible = true;

                        lblInfoValue8.Visible = true;
                        lblInfoValue9.Visible = true;
                        lblInfoValue10.Visible = true;

                        lblInfoName4.Visible = true;
                        lblInfoValue4.Visible = true;

                        lblInfoName7.Visible = false;
                        lblInfoValue7.Visible = false;

                        // The OK button sits 8 pixels under the last used row and panelNote ends
                        // 32 pixels under it, so changing the row count means changing the
                        // reference label here.
                        btInfoOK.Top = lblInfoName10.Bottom + 8;
                        panelNote.Height = lblInfoName10.Bottom + 32;

                        #endregion
                    }
                    else
                    {
                        string devTypeId = context.DeviceTypeId;

                        if (func.ShowAsP3Trend())
                        {
                            #region P3 trends

                            // create strings
                            string showIdC = "";
                            // showIdC holds the translated trigger text only when
                            // TrendTriggerTextId is non-blank. An empty value removes the trigger
                            // line from both columns below.
                            if (trendData.deviceTrendInfo.TrendTriggerTextId.Trim() != "")
                                showIdC = dictionary.Text(trendData.deviceTrendInfo.TrendTriggerTextId.Trim());

                            // The P3 layout builds two multi-line labels, names on the left and
                            // values on the right. They must have the same lines in the same
                            // order, so each line added to one column needs a matching line, even
                            // an empty one, in the other.
                            lblInfoNameAll.Text = "";
                            lblInfoValueAll.Text = "";

                            lblInfoNameAll.Text +=lblInfoDevSn.Text + "\n";
                            lblInfoValueAll.Text +=lblInfoDevSnVal.Text + "\n";

                            lblInfoNameAll.Text +=lblInfoDevName.Text + "\n";
                            lblInfoValueAll.Text +=lblInfoDevNameVal.Text + "\n";

                            lblInfoNameAll.Text +=lblInfoDevTag.Text + "\n";
                            lblInfoValueAll.Text +=lblInfoDevTagVal.Text + "\n";

                            lblInfoNameAll.Text +=lblRecordBegin.Text + "\n";
                            lblInfoValueAll.Text +=lblRecordBeginVal.Text + "\n";

                            lblInfoNameAll.Text +=lblRecordEnd.Text + "\n";
                            lblInfoValueAll.Text +=lblRecordEndVal.Text + "\n";

                            lblInfoNameAll.Text += "\n";
                            lblInfoValueAll.Text += "\n";

                            // One heading line for the curves, then one empty name line per
                            // additional curve, so the name column spans as many lines as the list
                            // of curve names in the value column. Example: with three curves, the
                            // heading and two empty lines face three curve names.
                            lblInfoNameAll.Text += dictionary.Text("38") + ":\n";

                            for (k = 1; k < trendData.GetCurveCount(); k++)
                                lblInfoNameAll.Text += "\n";

                            // Faces the empty value line after the curve names. The trigger
                            // caption is added only together with showIdC in the value column.
                            lblInfoNameAll.Text += "\n";
                            if (showIdC != "")
                                lblInfoNameAll.Text += dictionary.Text("torberio_sId_450") + ":\n";

                            // These two captions face lblInfoValue3 and lblInfoValue4, which are
                            // appended after the mode switch.
                            lblInfoNameAll.Text += dictionary.Text("3855") + ":\n";
                            lblInfoNameAll.Text += dictionary.Text("3856") + ":\n";

                            // Faces the empty value line added after the two mode rows.
                            lblInfoNameAll.Text += "\n";

                            // These three captions face lblInfoValue6, lblInfoValue7 and
                            // lblInfoValue8, appended further down.
                            lblInfoNameAll.Text += dictionary.Text("3858") + ":\n";
                            lblInfoNameAll.Text += dictionary.Text("3859") + ":\n";
                            lblInfoNameAll.Text += dictionary.Text("2153") + ":\n";

                            // One value line per curve, in curve order.
                            for (k = 0; k < trendData.GetCurveCount(); k++)
                                lblInfoValueAll.Text += dictionary.Text(trendData.GetName(k)) + "\n";

                            lblInfoValueAll.Text += "\n";

                            if (showIdC != "")
                                lblInfoValueAll.Text += showIdC + "\n";

                            // The numbered name/value labels are still filled here but all are
                            // hidden below; only the combined columns are shown in this layout.
                            lblInfoName1.Text = dictionary.Text("38") + ":";
                            lblInfoName2.Text = dictionary.Text("torberio_sId_208") + ":";
                            lblInfoName3.Text = dictionary.Text("3855") + ":";
                            lblInfoName4.Text = dictionary.Text("3856") + ":";
                            lblInfoName5.Text = "";
                            lblInfoName6.Text = dictionary.Text("3858") + ":";
                            lblInfoName7.Text = dictionary.Text("3859") + ":";
                            lblInfoName8.Text = dictionary.Text("2153") + ":";

                            // The comma-separated curve list in lblInfoValue1 is built only when
                            // TrendTriggerValue is positive; otherwise it is empty.
                            if (trendData.deviceTrendInfo.TrendTriggerValue > 0)
                            {
                                lblInfoValue1.Text = dictionary.Text(trendData.GetName(0));
                                for (iHowMany = 1;
                                    iHowMany < trendData.GetCurveCount(); iHowMany++)
                                    lblInfoValue1.Text += ", " + dictionary.Text(trendData.GetName(iHowMany));
                            }
                            else
                                lblInfoValue1.Text = "";

                            lblInfoValue2.Text += showIdC;

                            // Here the interval stays a double, so sub-second grids can be shown:
                            // 0.25 gives "250 ms" and 12.7 gives "12 sec". From 60 upward the
                            // value is cast to int before dividing, so 150.7 gives "2 min" and
                            // 7300 gives "2 h".
                            gotSecondsIdC_double = trendData.deviceTrendInfo.TrendMerkmalRaster;
                            gotGradTimeIdC_String = "";
                            if (gotSecondsIdC_double < 1)
                                gotGradTimeIdC_String = ((int)(gotSecondsIdC_double * 1000)).ToString() + " ms";
                            else if (gotSecondsIdC_double < 60)
                                gotGradTimeIdC_String = ((int)gotSecondsIdC_double).ToString() + " sec";
                            else if (gotSecondsIdC_double < 3600)
                                gotGradTimeIdC_String = ((int)gotSecondsIdC_double / 60).ToString() + " min";
                            else
                                gotGradTimeIdC_String = ((int)gotSecondsIdC_double / 60 / 60).ToString() + " h";

                            // Same mode rules as the IsMet layout, mapped onto lblInfoValue3 and
                            // lblInfoValue4.
                            switch (trendData.deviceTrendInfo.TrendOptionModus)
                            {
                                case 0:
                                    lblInfoValue3.Text = gotGradTimeIdC_String;
                                    lblInfoValue4.Text = dictionary.Text("2245");
                                    break;
                                case 1:
                                    lblInfoValue3.Text = dictionary.Text("2245");
                                    lblInfoValue4.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                    lblInfoValue4.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                    break;
                                case 2:
                                    lblInfoValue3.Text = gotGradTimeIdC_String;
                                    lblInfoValue4.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                    lblInfoValue4.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                    break;
                            }

                            // The two mode rows enter the value column only here, after the switch
                            // has set them.
                            lblInfoValueAll.Text += lblInfoValue3.Text + "\n";
                            lblInfoValueAll.Text += lblInfoValue4.Text + "\n";

                            lblInfoValue5.Text = "";

                            lblInfoValueAll.Text += "\n";

                            lblInfoValue6.Text = func.TriggerCondition_Value_Unit(arg,
                                trendData.deviceTrendInfo.TrendOptionStart,
                                trendData.deviceTrendInfo.TrendMerkmalStart,
                                trendData.deviceTrendInfo.TrendMerkmalStartVal.ToString("0.000"),
                                unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));
                            lblInfoValueAll.Text += lblInfoValue6.Text + "\n";

                            lblInfoValue7.Text = func.TriggerCondition_Value_Unit(arg,
                                trendData.deviceTrendInfo.TrendOptionStop,
                                trendData.deviceTrendInfo.TrendMerkmalStop,
                                trendData.deviceTrendInfo.TrendMerkmalStopVal.ToString("0.000"),
                                unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));
                            lblInfoValueAll.Text += lblInfoValue7.Text + "\n";

                            if (trendData.deviceTrendInfo.TrendOptionStopAuto == 0)
                                lblInfoValue8.Text = dictionary.Text("2");
                            else
                                lblInfoValue8.Text = dictionary.Text("1");
                            lblInfoValueAll.Text += lblInfoValue8.Text + "\n";

                            lblInfoName9.Text = "";
                            lblInfoName10.Text = "";
                            lblInfoValue9.Text = "";
                            lblInfoValue10.Text = "";

                            lblInfoName1.Visible = false;
                            lblInfoName2.Visible = false;
                            lblInfoName3.Visible = false;
                            lblInfoName4.Visible = false;
                            lblInfoName6.Visible = false;

                            lblInfoValue1.Visible = false;
                            lblInfoValue2.Visible = false;
                            lblInfoValue3.Visible = false;
                            lblInfoValue4.Visible = false;
                            lblInfoValue6.Visible = false;

                            lblInfoName5.Visible = false;
                            lblInfoValue5.Visible = false;

                            lblInfoName7.Visible = false;
                            lblInfoValue7.Visible = false;

                            lblInfoName8.Visible = false;
                            lblInfoValue8.Visible = false;

                            lblInfoName9.Visible = false;
                            lblInfoName10.Visible = false;

                            lblInfoValue9.Visible = false;
                            lblInfoValue10.Visible = false;

                            lblInfoDevName.Visible = false;
                            lblInfoDevNameVal.Visible = false;
                            lblInfoDevSn.Visible = false;
                            lblInfoDevSnVal.Visible = false;
                            lblInfoDevTag.Visible = false;
                            lblInfoDevTagVal.Visible = false;

                            lblRecordBegin.Visible = false;
                            lblRecordBeginVal.Visible = false;
                            lblRecordEnd.Visible = false;
                            lblRecordEndVal.Visible = false;

                            lblInfoNameAll.Visible = true;
                            lblInfoValueAll.Visible = true;

                            // The text is measured with the control's textRenderingHint so the
                            // sizes match how the labels draw. The Graphics from the label's
                            // handle is disposed right after measuring.
                            Graphics g = Graphics.FromHwnd(lblInfoValueAll.Handle);
                            g.TextRenderingHint = textRenderingHint;
                            SizeF sizeTextNameAll = g.MeasureString(lblInfoNameAll.Text, lblInfoNameAll.Font);
                            SizeF sizeTextValueAll = g.MeasureString(lblInfoValueAll.Text, lblInfoValueAll.Font);
                            g.Dispose();

                            // When the captions outgrow their label, panelNote, the caption width
                            // and the positions of the value label and OK button all move by the
                            // same rounded-up difference. Example: 120.3 measured against a width
                            // of 100 gives 121 and moves everything by 21 pixels.
                            if (sizeTextNameAll.Width > lblInfoNameAll.Width)
                            {
                                int withNameNew = (int)Math.Ceiling(sizeTextNameAll.Width) ;
                                int dif = withNameNew - lblInfoNameAll.Width;
                                panelNote.Width += dif;
                                lblInfoNameAll.Width = withNameNew;
                                lblInfoValueAll.Left += dif;
                                btInfoOK.Left += dif;
                            }

                            // Value overflow widens only panelNote and the value label and shifts
                            // the OK button; the caption column stays in place.
                            if (sizeTextValueAll.Width > lblInfoValueAll.Width)
                            {
                                int withValueNew = (int)Math.Ceiling(sizeTextValueAll.Width);
                                int dif = withValueNew - lblInfoValueAll.Width;
                                panelNote.Width += dif;
                                lblInfoValueAll.Width = withValueNew;
                                
                                btInfoOK.Left += dif;
                            }

                            // Both labels take the measured height of the value text plus 4
                            // pixels, since the two columns are built with equal line counts.
                            lblInfoNameAll.Height = (int)sizeTextValueAll.Height +4;
                            lblInfoValueAll.Height = (int)sizeTextValueAll.Height +4;

                            // Button and panel are placed from whichever column ends lower.
                            int y_Button = Math.Max(lblInfoNameAll.Bottom, lblInfoValueAll.Bottom);
                            btInfoOK.Top = y_Button + 8;
                            panelNote.Height = y_Button + 32;

                            #endregion
                        }
                        #region info for simple device trends

                        else
                        {
                            // The simple device layout uses rows 1 to 7, with row 4 blanked and
                            // hidden; rows 8 to 10 are cleared and hidden.
                            lblInfoName1.Text = dictionary.Text("38") + ":";
                            lblInfoName2.Text = dictionary.Text("3855") + ":";
                            lblInfoName3.Text = dictionary.Text("3856") + ":";
                            lblInfoName4.Text = "";
                            lblInfoName5.Text = dictionary.Text("3858") + ":";
                            lblInfoName6.Text = dictionary.Text("3859") + ":";
                            lblInfoName7.Text = dictionary.Text("2153") + ":";

                            // The second curve name is added only when TrendOptionTemp is 1;
                            // further curves are not listed.
                            lblInfoValue1.Text = dictionary.Text(trendData.GetName(0));
                            if (trendData.deviceTrendInfo.TrendOptionTemp == 1)
                                lblInfoValue1.Text += "," + dictionary.Text(trendData.GetName(1));

                            // Same integer interval formatting as the IsMet layout, so 150 seconds
                            // gives "2 min".
                            gotSeconds = (int)trendData.deviceTrendInfo.TrendMerkmalRaster;
                            gotGradTime = "";
                            if (gotSeconds < 60)
                                gotGradTime = gotSeconds.ToString() + " sec";
                            else if (gotSeconds < 3600)
                                gotGradTime = (gotSeconds / 60).ToString() + " min";
                            else
                                gotGradTime = (gotSeconds / 60 / 60).ToString() + " h";

                            // Same mode rules again, this time on rows 2 and 3.
                            switch (trendData.deviceTrendInfo.TrendOptionModus)
                            {
                                case 0:
                                    lblInfoValue2.Text = gotGradTime;
                                    lblInfoValue3.Text = dictionary.Text("2245");
                                    break;
                                case 1:
                                    lblInfoValue2.Text = dictionary.Text("2245");
                                    lblInfoValue3.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                    lblInfoValue3.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                    break;
                                case 2:
                                    lblInfoValue2.Text = gotGradTime;
                                    lblInfoValue3.Text = trendData.deviceTrendInfo.TrendMerkmalDifferenz.ToString("0.000");
                                    lblInfoValue3.Text += " " + unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh) + "";
                                    break;
                            }

                            lblInfoValue4.Text = "";
                            lblInfoValue5.Text = func.TriggerCondition_Value_Unit(arg,
                                trendData.deviceTrendInfo.TrendOptionStart,
                                trendData.deviceTrendInfo.TrendMerkmalStart,
                                trendData.deviceTrendInfo.TrendMerkmalStartVal.ToString("0.000"),
                                unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));
                            lblInfoValue6.Text = func.TriggerCondition_Value_Unit(arg,
                                trendData.deviceTrendInfo.TrendOptionStop,
                                trendData.deviceTrendInfo.TrendMerkmalStop,
                                trendData.deviceTrendInfo.TrendMerkmalStopVal.ToString("0.000"),
                                unitlist.Unit(trendData.deviceTrendInfo.TrendMerkmalMeh));

                            if (trendData.deviceTrendInfo.TrendOptionStopAuto == 0)
                                lblInfoValue7.Text = dictionary.Text("2");
                            else
                                lblInfoValue7.Text = dictionary.Text("1");

                            lblInfoName8.Text = "";
                            lblInfoName9.Text = "";
                            lblInfoName10.Text = "";

                            lblInfoValue8.Text = "";
                            lblInfoValue9.Text = "";
                            lblInfoValue10.Text = "";

                            lblInfoName1.Visible = true;
                            lblInfoName2.Visible = true;
                            lblInfoName3.Visible = true;
                            lblInfoName5.Visible = true;
                            lblInfoName6.Visible = true;

                            lblInfoValue1.Visible = true;
                            lblInfoValue2.Visible = true;
                            lblInfoValue3.Visible = true;
                            lblInfoValue5.Visible = true;
                            lblInfoValue6.Visible = true;

                            lblInfoName4.Visible = false;
                            lblInfoValue4.Visible = false;

                            lblInfoName7.Visible = true;
                            lblInfoValue7.Visible = true;

                            lblInfoName8.Visible = false;
                            lblInfoName9.Visible = false;
                            lblInfoName10.Visible = false;

                            lblInfoValue8.Visible = false;
                            lblInfoValue9.Visible = false;
                            lblInfoValue10.Visible = false;

                            // Button and panel follow row 7, the last visible row in this layout.
                            btInfoOK.Top = lblInfoName7.Bottom + 8;
                            panelNote.Height = lblInfoName7.Bottom + 32;
                        }
                        #endregion
                    }
                }
                #endregion
                #region set info for linearisation trends

                else
                {
                    // Non-device trends get no info rows. The button and panel are still placed
                    // from lblInfoName1, even though it is hidden.
                    lblInfoName1.Visible = false;
                    lblInfoName2.Visible = false;
                    lblInfoName3.Visible = false;
                    lblInfoName4.Visible = false;
                    lblInfoName5.Visible = false;
                    lblInfoName6.Visible = false;
                    lblInfoName7.Visible = false;
                    lblInfoName8.Visible = false;
                    lblInfoName9.Visible = false;
                    lblInfoName10.Visible = false;

                    lblInfoValue1.Visible = false;
                    lblInfoValue2.Visible = false;
                    lblInfoValue3.Visible = false;
                    lblInfoValue4.Visible = false;
                    lblInfoValue5.Visible = false;
                    lblInfoValue6.Visible = false;
                    lblInfoValue7.Visible = false;
                    lblInfoValue8.Visible = false;
                    lblInfoValue9.Visible = false;
                    lblInfoValue10.Visible = false;

                    btInfoOK.Top = lblInfoName1.Bottom + 8;
                    panelNote.Height = lblInfoName1.Bottom + 32;
                }
                #endregion

                // in days
                double dOldStartXPic = dStartXPic;
                // The old picture range is kept to test below whether the new data end falls
                // inside it.
                double dOldEndXPic = dEndXPic;

                // The previous picture and shown limits are converted to pixel positions after
                // SetData. The differences tell whether the view was showing the bitmap's end
                // (iDiffEnd) and its start (iDiffStart).
                int iEndXBitmap = curveViewer.PositionOfTime(dEndXPic);
                int iEndXShow = curveViewer.PositionOfTime(dEndXShow);
                int iStartXBitmap = curveViewer.PositionOfTime(dStartXPic);
                int iStartXShow = curveViewer.PositionOfTime(dStartXShow);

                // when is there new data
                int iDiffEnd = iEndXBitmap - iEndXShow;
                int iDiffStart = iStartXBitmap - iStartXShow;

                // border on x-axle
                double daysToUse = TimeSpan.FromSeconds(1).TotalDays;
                // X values are OLE Automation dates in days, so one second is converted to days
                // and added as a margin on each side of the data limits.
                dStartXPic = curveViewer.dMinDate -daysToUse;
                dEndXPic = curveViewer.dMaxDate +daysToUse;   

                // only 10 seconds displayed
                if (dEndXPic - dStartXPic < d10Seconds)
                {
                    // A padded span shorter than d10Seconds is widened to that length. On the
                    // first record it is centred: a span 4 seconds shorter than d10Seconds moves
                    // the start back by 2 seconds. bStartRecord is cleared so centring happens
                    // once.
                    if (bStartRecord == true)
                    {
                        dStartXPic -= (d10Seconds - (dEndXPic - dStartXPic)) / 2.0;
                        dEndXPic = dStartXPic + d10Seconds;

                        bStartRecord = false;
                    }
                    // new data comes in
                    else if (dEndXPic < dOldEndXPic && dEndXPic > dOldStartXPic)
                    {
                        // If the new end lies inside the previous window, that window is kept, so
                        // a short trend does not jump while samples arrive. Otherwise the window
                        // is anchored to the data end.
                        dStartXPic = dOldStartXPic;
                        dEndXPic = dOldEndXPic;
                    }
                    // old data is scrolled
                    else
                        dStartXPic = dEndXPic - d10Seconds;
                }

                // Y ranges come from the viewer's per-curve min and max for the selected indices.
                // An index of -1 or past the arrays falls back to 0 to 100.
                if (curveViewer.daMinValue.Length > iCurve1Nr && iCurve1Nr >= 0)
                {
                    dStartYPic = curveViewer.daMinValue[iCurve1Nr];
                    dEndYPic = curveViewer.daMaxValue[iCurve1Nr];
                }
                else
                {
                    dStartYPic = 0;
                    dEndYPic = 100;
                }

                if (curveViewer.daMinValue.Length > iCurve2Nr && iCurve2Nr >= 0)
                {
                    dStartY2Pic = curveViewer.daMinValue[iCurve2Nr];
                    dEndY2Pic = curveViewer.daMaxValue[iCurve2Nr];
                }
                else
                {
                    dStartY2Pic = 0;
                    dEndY2Pic = 100;
                }
                // For new data, or when trendManager reports a new trend, the shown and back
                // ranges are reset to the full picture ranges and bNewData is cleared. Otherwise
                // the user's current view is kept and only adjusted below.
                if (bNewData || trendManager.NewTrend == true)
                {
                    bNewData = false;

                    dStartXBack = dStartXShow = dStartXPic;
                    dEndXBack = dEndXShow = dEndXPic;
                    dStartYBack = dStartYShow = dStartYPic;
                    dEndYBack = dEndYShow = dEndYPic;

                    dStartY2Back = dStartY2Show = dStartY2Pic;
                    dEndY2Back = dEndY2Show = dEndY2Pic;
                }
                else
                {
                    // The view follows new data only when its end was at or right of the old
                    // bitmap end in pixels and the data now reaches further. If the start was
                    // shown too, the whole range is shown; otherwise the current width slides to
                    // the new end. Example: a 60-second view ending at the old data end now ends
                    // at dEndXPic, still 60 seconds wide. In both cases the width is kept at least
                    // d10Seconds.
                    if (iDiffEnd <= 0 && dEndXPic > dEndXShow) // only at the end something new
                    {
                        if (iDiffStart == 0)
                        {
                            dEndXBack = dEndXShow = dEndXPic;
                            dStartXBack = dStartXShow = dStartXPic;

                            if (dEndXShow - dStartXShow < d10Seconds)
                                dStartXShow = dEndXShow - d10Seconds;
                            
                        }
                        else
                        {
                            double length = dEndXShow - dStartXShow;

                            dEndXBack = dEndXShow = dEndXPic;
                            dStartXBack = dStartXShow = dEndXPic - length;

                            if (dEndXShow - dStartXShow < d10Seconds)
                                dStartXShow = dEndXShow - d10Seconds;
                        }
                    }

                    //Datenbereich
                    int xVal = trendData.GetLength() - 1;
                    // The last sample of each selected curve widens the shown Y range when it
                    // reaches a limit, adding 10% of its distance to the other limit. Example:
                    // with 0 to 100 shown, a value of 120 gives a new maximum of 132 and a value
                    // of -10 gives a new minimum of -21.
                    double value = trendData.GetCurveVal(iCurve1Nr, xVal);
                    if (value <= dStartYShow)
                        dStartYShow = dStartYBack = value - (dEndYShow - value) * 0.1;
                    if (value >= dEndYShow)
                        dEndYShow = dEndYBack = value + (value - dStartYShow) * 0.1;

                    // Same widening for the Y2 range using the second curve.
                    value = trendData.GetCurveVal(iCurve2Nr, xVal);
                    if (value <= dStartY2Show)
                        dStartY2Show = dStartY2Back = value - (dEndY2Show - value) * 0.1;
                    if (value >= dEndY2Show)
                        dEndY2Show = dEndY2Back = value + (value - dStartY2Show) * 0.1;
                }

                // Drawing happens only after all ranges are final, the bitmap before the axes.
                getBitmap();
                getAxies();

                // start new timer
                if (timerScrollWoData.Enabled == true)
                {
                    // Stop followed by Start restarts a running timer's interval, so its countdown
                    // begins again with each new record; a stopped timer stays stopped.
                    timerScrollWoData.Stop();
                    timerScrollWoData.Start();
                }

                // The shown file name is refreshed from trendManager on each update.
                Filename = trendManager.GetFilename();

                // The zoom "to" pickers follow the shown end only while the panel is open and the
                // user has not changed that time. bZoomSettingsSetNoChange is true only during
                // these two assignments, marking them as made here.
                if (panelZoomsettings.Visible && !bZoomSettingsTimeToChanged)
                {
                    bZoomSettingsSetNoChange = true;

                    DateTime toSet = DateTime.FromOADate(dEndXShow);

                    dtpZoomsettingsDateTo.Value = toSet;
                    dtpZoomsettingsTimeTo.Value = toSet;

                    bZoomSettingsSetNoChange = false;
                }

            }

            // Runs even for null data. SetSettingsToManager is skipped once while bInitCurveMenu
            // is set, then the flag is cleared, so the next call stores the settings again.
            if (!bInitCurveMenu)
                SetSettingsToManager();

            bInitCurveMenu = false;
        }

        #endregion
    }
}
