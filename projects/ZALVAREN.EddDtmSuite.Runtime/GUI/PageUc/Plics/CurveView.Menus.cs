/*
 * Handles the curve view's menu items, shot-number controls and host notifications, and keeps
 * flags, menu check marks and the drawn bitmap in step. Most handlers flip or set a field, show it
 * on the menu item, raise the matching event delegate when the host has attached one, then call
 * getBitmap to redraw. The curve-layer toggles also save their settings. SetEchoShot is the main
 * entry for new data: it passes the shot to the ecv viewer, recomputes the visible X range,
 * updates the shot number, date and track bar, then sends the echo lists by platform.
 * SetSensorInfo and NewState let the host push device details and connection state, which resize
 * the info panel and swap the play and record panels. File, print, speed, resolution and unit
 * items leave the real work to host events and only keep the local display consistent.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveView : UserControl, ICurveViewBase, System.Windows.Forms.IMessageFilter
    {
        /// <summary>
        /// Each curve-layer toggle flips its flag first, so the menu check, the event argument and
        /// the redraw all see the new state. Settings are saved after the redraw under the shared
        /// key "CurveAct".
        /// </summary>
        private void miDetectionCurveAct_Click(object sender, EventArgs e)
        {
            bDetectionCurveActive = !bDetectionCurveActive;

            miDetectionCurveAct.Checked = bDetectionCurveActive;
            if (DetectionCurveSelectedEv != null) DetectionCurveSelectedEv(bDetectionCurveActive);
            getBitmap();
            SaveSettings("CurveAct");
        }

        private void miRawCurveAct_Click(object sender, EventArgs e)
        {
            bRawCurveActive = !bRawCurveActive;

            miRawCurveAct.Checked = bRawCurveActive;
            if (RawCurveSelectedEv != null) RawCurveSelectedEv(bRawCurveActive);
            getBitmap();
            SaveSettings("CurveAct");
        }

        private void miErrorCurveAct_Click(object sender, EventArgs e)
        {
            bErrorCurveActive = !bErrorCurveActive;

            miErrorCurveAct.Checked = bErrorCurveActive;
            if (ErrorCurveSelectedEv != null) ErrorCurveSelectedEv(bErrorCurveActive);
            getBitmap();
            SaveSettings("CurveAct");
        }

        private void miEchoCurveLog_Click(object sender, EventArgs e)
        {
            bEchoCurveLogActive = !bEchoCurveLogActive;

            miEchoCurveLog.Checked = bEchoCurveLogActive;
            if (EchoCurveLogSelectedEv != null) EchoCurveLogSelectedEv(bEchoCurveLogActive);
            getBitmap();
            SaveSettings("CurveAct");
        }

        private void miEchoCurveComparison_Click(object sender, EventArgs e)
        {
            bEchoCurveComparisonActive = !bEchoCurveComparisonActive;

            miEchoCurveComparison.Checked = bEchoCurveComparisonActive;
            if (EchoCurveComparisonSelectedEv != null) EchoCurveComparisonSelectedEv(bEchoCurveComparisonActive);
            getBitmap();
            SaveSettings("CurveAct");
        }

        /// <summary>
        /// Unlike the other curve-layer toggles, the overfill toggle also sets bPosChanged before
        /// the redraw, as the focus area, file-new and unit handlers do.
        /// </summary>
        private void miOverfill_Click(object sender, EventArgs e)
        {
            bOverfillActive = !bOverfillActive;

            miOverfill.Checked = bOverfillActive;
            if (OverfillSelectedEv != null) OverfillSelectedEv(bOverfillActive);
            bPosChanged = true;
            getBitmap();
            SaveSettings("CurveAct");
        }

        private void checkBox5_Click(object sender, EventArgs e)
        {
        }

        private void cbHold_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The focus area toggle sets bPosChanged and redraws, but unlike the curve-layer toggles
        /// it raises no event and saves no settings.
        /// </summary>
        private void miFocusArea_Click(object sender, EventArgs e)
        {
            bFocusAreaActive = !bFocusAreaActive;

            miFocusArea.Checked = bFocusAreaActive;
            bPosChanged = true;
            getBitmap();
        }

        /// <summary>
        /// A double click makes the shot box editable and empties it so a shot number can be typed;
        /// tbShotNr_KeyPress handles the entry.
        /// </summary>
        private void tbShotNr_DoubleClick(object sender, EventArgs e)
        {
            tbShotNr.ReadOnly = false;
            tbShotNr.Text = "";
        }

        private void tbShotNr_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key code 13 is Enter; any other key only edits the text.
            if (e.KeyChar == 13)
            {
                // Text such as "5 / 20" splits into "5 " and " 20". Int32.Parse accepts the
                // trailing space, so 5 is read and index 4 is requested, because the host counts
                // shots from zero while the box counts from one.
                string[] sSplit = tbShotNr.Text.Split('/');
                if (sSplit.Length > 0)
                {
                    try
                    {
                        int iShotNr = Int32.Parse(sSplit[0]);
                        if (SetCurrentIndexEv != null) SetCurrentIndexEv(iShotNr - 1);
                    }
                    catch (Exception exc)
                    {
                        // A non-numeric entry only writes a trace line; the box keeps the typed
                        // text until a later SetEchoShot call rewrites it.
                        Trace.WriteLine("tbShotNr_KeyPress error: " + exc.Message, "CurveView");
                    }
                }
                // Focus moves away from the text box and ends on buttonKeyControls, so further key
                // presses no longer land in the box.
                panelBitmap.Focus();
                buttonKeyControls.Focus();
            }
        }

        private void trackBarSelectShotNr_Scroll(object sender, EventArgs e)
        {
            // The track bar counts shots from one like the text box, so its value is lowered by
            // one for the host. Refresh repaints the number and date at once while the bar is
            // dragged.
            if (SetCurrentIndexEv != null) SetCurrentIndexEv(trackBarSelectShotNr.Value - 1);
            tbShotNr.Refresh();
            lblDatum.Refresh();
        }

        private void trackBarSelectShotNr_MouseDown(object sender, MouseEventArgs e)
        {
            // bMBDownOnTB1 marks an active drag, so MouseMove reacts only while the button is
            // held; MouseUp clears it.
            bMBDownOnTB1 = true;
            if (e.X >= 0 && e.X < trackBarSelectShotNr.Width)
            {
                // Maps the clicked pixel directly to a value instead of the default paging step.
                // With Width 200, Minimum 1 and Maximum 100, e.X 0 gives 0*100/200+1 = 1 and e.X
                // 199 gives 19900/200+1 = 100. The +1 in the range lets the last pixels reach
                // Maximum despite integer division.
                trackBarSelectShotNr.Value = e.X * (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum + 1) / (trackBarSelectShotNr.Width) + trackBarSelectShotNr.Minimum; 
                if (SetCurrentIndexEv != null) SetCurrentIndexEv(trackBarSelectShotNr.Value - 1);
            }
        }

        private void trackBarSelectShotNr_MouseMove(object sender, MouseEventArgs e)
        {
            if (bMBDownOnTB1)
            {
                if (e.X >= 0 && e.X < trackBarSelectShotNr.Width)
                {
                    // Uses the same pixel-to-value mapping as MouseDown; the event is raised only
                    // when the computed value differs from the bar's current Value.
                    int iv = e.X * (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum + 1) / (trackBarSelectShotNr.Width) + trackBarSelectShotNr.Minimum;
                    if (iv != trackBarSelectShotNr.Value)
                    {
                        if (SetCurrentIndexEv != null) SetCurrentIndexEv(trackBarSelectShotNr.Value - 1);
                    }
                }

            }
        }

        private void trackBarSelectShotNr_MouseUp(object sender, MouseEventArgs e)
        {
            bMBDownOnTB1 = false;
        }



        /// <summary>
        /// Only the echo table for the active platform is sent: edt for "P2", edtP3 for "P3"; any
        /// other platform string sends nothing.
        /// </summary>
        private void ShowEchos()
        {
            if (context.Plattform == "P2")
            {
                if (ShowEchoEv != null) ShowEchoEv(edt);
            }
            if (context.Plattform == "P3")
            {
                if (ShowEchoP3Ev != null) ShowEchoP3Ev(edtP3);
            }
        }

        public void SetEchoShot(EchoShot esNew)
        {
            // Holds SetPictureSize's result; when it is true, the shown and backup X ranges are
            // reset to the whole picture further down.
            bool bPicReCalced = false;
            try
            {
                // The navigation panels are enabled first and disabled again only in the null
                // branch, so a shot flagged with Error leaves them enabled.
                panelPlayStop.Enabled = true;
                panel2.Enabled = true; 
                lblFile.Visible = (esNew == null) ? false : true;

                if (esNew != null)
                {
                    // A shot flagged with Error clears es and returns before anything is drawn, so
                    // the viewer, labels, track bar and tick style keep their previous state.
                    if (esNew.Error)
                    {
                        es = null;
                        return; // if response was send as standard response and error byte was set
                    }
                    es = esNew;

                    bPicReCalced = SetPictureSize(false);

                    // bNewFile is set by miFileOpen_Click. The first data shot after it gets a
                    // fresh EchoCurveViewer with the current unit, sensor info, platform, extended
                    // setting and localized labels, and the backup X range starts from the full
                    // picture.
                    if (bNewFile)
                    {
                        bNewFile = false;
                        ecv = new GUI.Util.EchoCurveViewer();
                        ecv.ShowUnit = iUnitId;
                        esSaved = null;
                        if (GetSensorInfoEv != null) ecv.SetSensorInfo(GetSensorInfoEv());
                        bPosChanged = true;
                        ecv.Plattform = context.Plattform;
                        ecv.Extended = miOptionsExtended.Checked;
                        ecv.DistanzString = dictionary.Text("8");
                        ecv.DistanzTrennschicht = dictionary.Text("130");
                        ecv.DistanzFuellstand = dictionary.Text("userA_sId_825");
                        ecv.DistanzProzentString = dictionary.Text("9");
                        fEndXBack = fEndXPic;
                        fStartXBack = fStartXPic;
                    }
                    ecv.SetData(esNew); // has to be called anyway because it checks, for data changes itself

                    lblDatum.Text = esNew.DateStr;
                    int iShotNr = 0;
                    int iShotCount = 0;
                    // The host index counts from zero and is shown counting from one; without a
                    // GetCurrentIndexEv handler the shot shows as 0.
                    if (GetCurrentIndexEv != null) iShotNr = GetCurrentIndexEv() + 1;
                    if (GetNumberOfShotsEv != null) iShotCount = GetNumberOfShotsEv();

                    // The box starts with "0" after the empty state wrote "0 / 0". So the first
                    // shot after an empty view, or any picture recalculation, resets the shown and
                    // backup X ranges to the whole picture.
                    if ((iShotNr == 1 && (tbShotNr.Text.StartsWith("0"))) || bPicReCalced) // set startpoint= endpoint if shot increased to border on display points
                    {
                        fEndXShow = fEndXBack = fEndXPic;
                        fStartXShow = fStartXBack = fStartXPic;
                    }

                    tbShotNr.Text = iShotNr.ToString() + " / " + iShotCount.ToString();
                    // This check runs before ShowInfoOfPoint and getBitmap, so both work from the
                    // size calcBitmapSize produces.
                    if (fEndXShow > fEndXPic) // if amount of shots was lowered
                        calcBitmapSize();

                    ShowInfoOfPoint(); //update the informations about the point (shotnr, date etc) -> with position in m, ... becaus fStartXShow, fEndXshow could be changed

                    getBitmap();

                    // Minimum is set before Maximum and Value so the later assignments are checked
                    // against it. Maximum never drops below Minimum: with iTrackBarMin 1 and 0
                    // shots, Maximum becomes 1. Value falls back to Minimum when the shot number
                    // is outside the range, since TrackBar throws on out-of-range values.
                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    if (iShotCount >= trackBarSelectShotNr.Minimum)
                        trackBarSelectShotNr.Maximum = iShotCount;
                    else
                        trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                    if (iShotNr >= trackBarSelectShotNr.Minimum && iShotNr <= trackBarSelectShotNr.Maximum)
                        trackBarSelectShotNr.Value = iShotNr;
                    else
                        trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;

                    ShowEchos();

                    // The progress panel is painted at once by calling its Paint handler with a
                    // Graphics made from its window handle, instead of waiting for a repaint; the
                    // using block disposes that Graphics.
                    using (Graphics g = Graphics.FromHwnd(panelProgress.Handle))
                        panelProgress_Paint(this, new PaintEventArgs(g, new Rectangle(new Point(0, 0), panelProgress.Size)));

                    SaveSettings("SetEchoShot");


                    // Shots with a DateValue above 1.0 count as carrying data and switch the
                    // context menu to its with-data form.
                    if (esNew.DateValue > 1.0D)
                        ShowContextMenuWithData(true);
                    else
                        ShowContextMenuWithData(false);
                }
                else
                {
                    // Without a shot the view is emptied: viewer data cleared, bitmap redrawn,
                    // shot box set to "0 / 0", track bar collapsed to its minimum and the
                    // navigation panels disabled.
                    es = null;
                    ecv.ClearData(); // call always anyway because decision is taken in class ecv
                    getBitmap();
                    lblDatum.Text = "";
                    tbShotNr.Text = "0 / 0";

                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                    trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;

                    ShowContextMenuWithData(false);
                    panelPlayStop.Enabled = false;
                    panel2.Enabled = false;
                }

                // Ticks are dropped when the range exceeds half the bar width minus 10 pixels. At
                // Width 300 the limit is 140, so 200 shots (range 199) show no ticks while 100
                // shots (range 99) do. Checking the current style first avoids setting it again on
                // every shot.
                if ((trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum) > ((trackBarSelectShotNr.Width/2) - 10))
                {
                    if (trackBarSelectShotNr.TickStyle != TickStyle.None)
                        trackBarSelectShotNr.TickStyle = TickStyle.None;
                }
                else
                {
                    if (trackBarSelectShotNr.TickStyle == TickStyle.None)
                        trackBarSelectShotNr.TickStyle = TickStyle.BottomRight;
                }
            }
            catch (Exception exc)
            {
                // Any exception is only traced, so the view can be left partly updated.
                Trace.WriteLine("SetEchoShot error: " + exc.Message, "CurveView");
            }
        }

        public void SetSensorInfo(EchoSensorInfo esiNew)
        {
            // The short overload always treats the info as new, so the settings taken from the
            // sensor info are applied again.
            SetSensorInfo(esiNew, true);
        }

        public void SetSensorInfo(EchoSensorInfo esiNew, bool bNewEchodata)
        {
            // Those settings are applied again only when forced or when the device type number
            // differs from the one the viewer holds. ecv and esiNew must both be non-null here,
            // since ecv.SensorInfo is read first.
            bool bSensorInfoChanged = bNewEchodata || esiNew.DeviceTypeNo != ecv.SensorInfo.DeviceTypeNo;

            ecv.SensorInfo = esiNew;
            // set data collected from sensor info to echoCV
            if (bSensorInfoChanged) SetDataFromSensorInfo(esiNew, true);

            getBitmap();

            lblInfoDevNameVal.Text = esiNew.DeviceName.ToString().Trim();
            lblInfoDevSnVal.Text = esiNew.SerialNumber.ToString().Trim();
            lblInfoDevTagVal.Text = esiNew.Tag.ToString().Trim();
            // Each value label may show text up to 10 pixels narrower than its width. Each
            // overflowing measurement replaces the previous amount in iPixelsToAdd, so the later
            // label wins.
            int iPixelsWidthSpareSize = lblInfoDevNameVal.Width - 10;
            int iPixelsToAdd = 0;
            // The Graphics is made from a label's handle only for measuring. It uses
            // textRenderingHint so measured widths match the drawing, and it is disposed after the
            // origin label check.
            Graphics gr = Graphics.FromHwnd(lblInfoDevNameVal.Handle);
            gr.TextRenderingHint = textRenderingHint;
            SizeF sf = gr.MeasureString(lblInfoDevNameVal.Text, lblInfoDevNameVal.Font);
            if (sf.Width > iPixelsWidthSpareSize) iPixelsToAdd = (int)(sf.Width - iPixelsWidthSpareSize);
            sf = gr.MeasureString(lblInfoDevSnVal.Text, lblInfoDevSnVal.Font);
            if (sf.Width > iPixelsWidthSpareSize) iPixelsToAdd = (int)(sf.Width - iPixelsWidthSpareSize);
            sf = gr.MeasureString(lblInfoDevTagVal.Text, lblInfoDevTagVal.Font);
            if (sf.Width > iPixelsWidthSpareSize) iPixelsToAdd = (int)(sf.Width - iPixelsWidthSpareSize);

            // The else belongs to the inner if: without a GetIsEchocurveLoadedFromDeviceEv
            // handler, the origin label is left untouched.
            if (GetIsEchocurveLoadedFromDeviceEv != null)
                if (GetIsEchocurveLoadedFromDeviceEv())
                {
                    lblHerkunft.Text = dictionary.Text("userB_sId_311");
                    // The panel height changes only when the label's visibility actually flips, so
                    // repeated calls do not grow or shrink panelInfo twice.
                    if (!lblHerkunft.Visible)
                    {
                        lblHerkunft.Visible = true;
                        panelInfo.Height += lblHerkunft.Height;
                    }

                    sf = gr.MeasureString(lblHerkunft.Text, lblHerkunft.Font);
                    if (sf.Width > lblHerkunft.Width) iPixelsToAdd = (int)(sf.Width - lblHerkunft.Width);
                }
                else
                {
                    lblHerkunft.Text = "";
                    if (lblHerkunft.Visible)
                    {
                        lblHerkunft.Visible = false;
                        panelInfo.Height -= lblHerkunft.Height;
                    }
                }

            gr.Dispose();
            // The panel and all value labels widen by the same amount; nothing here shrinks them
            // when the texts get shorter.
            if (iPixelsToAdd > 0)
            {
                panelInfo.Width += iPixelsToAdd;
                lblInfoDevNameVal.Width += iPixelsToAdd;
                lblInfoDevSnVal.Width += iPixelsToAdd;
                lblInfoDevTagVal.Width += iPixelsToAdd;
                lblHerkunft.Width += iPixelsToAdd;
            }
        }
        public void NewState(EchoManager.States state, EchoManager.ServiceRecordStates serviceState, bool bShotLoadedFromFile)
        {

            // In storage mode only the load-from-device controls follow the connection: hidden
            // offline, shown in both online states; other states leave them as they are.
            if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Storage)
            {
                switch (state)
                {
                    case EchoManager.States.offline:
                        miLoadFromDevice.Visible = false;
                        panelBtLoad.Visible = false;
                        break;
                    case EchoManager.States.onlineWaitingForRequest:
                    case EchoManager.States.onlineWaitingForAnswer:
                        miLoadFromDevice.Visible = true;
                        panelBtLoad.Visible = true;
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    case EchoManager.States.offline:
                        bOnline = false;
                        // Going offline while recording keeps the record panel and disabled
                        // navigation. Otherwise the play panel takes the record panel's place and
                        // navigation is enabled.
                        if (!bRecordOn)
                        {
                            panelPlayRecordStop.Visible = false;
                            panelPlayStop.Location = panelPlayRecordStop.Location;
                            panelPlayStop.Visible = true;
                            btPrev.Enabled = true;
                            btFirst.Enabled = true;
                            btNext.Enabled = true;
                            btLast.Enabled = true;
                        }
                        else
                        {
                            panelPlayStop.Visible = false;
                            panelPlayRecordStop.Visible = true;
                            btPrev.Enabled = false;
                            btFirst.Enabled = false;
                            btNext.Enabled = false;
                            btLast.Enabled = false;
                        }
                        break;
                    case EchoManager.States.onlineWaitingForRequest:
                    case EchoManager.States.onlineWaitingForAnswer:
                        bOnline = true;
                        panelPlayStop.Visible = false;
                        panelPlayRecordStop.Visible = true;
                        // Recording is read from the host mode. In record mode the playback,
                        // navigation, file and time-scroll controls are locked and bRecordOn is
                        // set, which the offline branch reads later; this method never clears it.
                        if (GetModeEv != null)
                        {
                            EchoManager.Modes emMode = GetModeEv();
                            if (emMode == EchoManager.Modes.record)
                            {
                                btPlay2.Enabled = false;
                                btRecord2.Enabled = false;
                                btPrev.Enabled = false;
                                btFirst.Enabled = false;
                                btNext.Enabled = false;
                                btLast.Enabled = false;
                                miFileNew.Enabled = false;
                                miFileOpen.Enabled = false;
                                trackBarSelectShotNr.Enabled = false;
                                miTimeScroll.Enabled = false;

                                bRecordOn = true;
                            }
                        }
                        break;
                }
            }
        }




        /// <summary>
        /// Moves the top edge of the drawing zone. The Y labels, distance panel, vertical scroll
        /// bar and side panels shift, and panelBitmap moves down while losing the same height, so
        /// its bottom edge stays put: with a delta of 20, Top grows by 20 and Height shrinks by 20.
        /// </summary>
        private void resizeCurveDrawZoneTop(int iDeltaTop)
        {
            labelY.Top += iDeltaTop;
            panelDist.Top += iDeltaTop;
            labelY2.Top += iDeltaTop;
            vScrollBar1.Top += iDeltaTop;
            panelY.Top += iDeltaTop;
            panelY2.Top += iDeltaTop;

            panelBitmap.Top += iDeltaTop;
            panelBitmap.Height -= iDeltaTop;
        }

        /// <summary>
        /// The bottom and right edges change only the bitmap panel's size, since no neighbouring
        /// control is moved.
        /// </summary>
        private void resizeCurveDrawZoneBottom(int iDeltaBottom)
        {
            panelBitmap.Height += iDeltaBottom;
        }

        /// <summary>
        /// Works like the top edge: the Y panels, X axis panel, horizontal scroll bar and track bar
        /// shift, and panelBitmap keeps its right edge by losing the width it moved.
        /// </summary>
        private void resizeCurveDrawZoneLeft(int iDeltaLeft)
        {
            labelY.Left += iDeltaLeft;
            panelDist.Left += iDeltaLeft;
            panelY.Left += iDeltaLeft;
            panelX.Left += iDeltaLeft;
            hScrollBar1.Left += iDeltaLeft;
            trackBarSelectShotNr.Left += iDeltaLeft;

            panelBitmap.Left += iDeltaLeft;
            panelBitmap.Width -= iDeltaLeft;
        }

        private void resizeCurveDrawZoneRight(int iDeltaRight)
        {
            panelBitmap.Width += iDeltaRight;
        }

        /// <summary>
        /// Hold is cleared and bNewFile set before the host opens the file, so the next data shot
        /// passed to SetEchoShot gets a fresh viewer. An empty path leaves the name and menus as
        /// they were.
        /// </summary>
        private void miFileOpen_Click(object sender, EventArgs e)
        {
            if (OpenFileEv != null)
            {
                cbHold.Checked = false;
                bNewFile = true;
                string sFile = OpenFileEv();
                if (sFile != "")
                {
                    FileName = Path.GetFileName(sFile);
                    if (NewFileLoadedEv != null) NewFileLoadedEv(FileName);
                    // Save As is disabled when the file already has the echo curve extension; the
                    // lowercased file extension is compared with EchoFileBase.EchoCurveExt as it
                    // stands.
                    string sExt = EchoFileBase.EchoCurveExt;
                    if (Path.GetExtension(FileName).ToLower() == sExt)
                        miFileSaveAs.Enabled = false;
                    else
                        miFileSaveAs.Enabled = true;
                }
            }
        }

        private void miFileSaveAs_Click(object sender, EventArgs e)
        {
            if (SaveFileEv != null)
            {
                string sFile = SaveFileEv();
                if (sFile != "")
                {
                    FileName = Path.GetFileName(sFile);
                    if (NewFileLoadedEv != null) NewFileLoadedEv(FileName);
                }
            }
        }

        /// <summary>
        /// bPosChanged is set even when the host returns no file name. On success the viewer takes
        /// the current sensor info and Save As becomes available.
        /// </summary>
        private void miFileNew_Click(object sender, EventArgs e)
        {
            if (NewFileEv != null)
            {
                bPosChanged = true;
                string sFileName = NewFileEv();
                if (sFileName != "")
                {
                    if (GetSensorInfoEv != null) ecv.SetSensorInfo(GetSensorInfoEv());
                    FileName = Path.GetFileName(sFileName);
                    if (NewFileLoadedEv != null) NewFileLoadedEv(FileName);
                    miFileSaveAs.Enabled = true;
                }
            }
        }

        private void miFilePrint_Click(object sender, EventArgs e)
        {
            // Printing needs both a current shot and a print handler; otherwise the click does
            // nothing.
            if (es != null && PrintDocumentEv != null)
            {
                Bitmap bmp = BuildCurvesForPrinting();
                // Empty 0x0 tables are passed when the platform has no echo or false-signal data.
                string[,] sEchos = new string[0, 0];
                string[,] sDamping = new string[0, 0];

                if (context.Plattform == "P2")
                {
                    if (edt != null && edt.EchoDatenEK != null)
                    {
                        sEchos = new string[edt.EchoDatenEK.Length, 6];
                        int iRow = 0;
                        foreach (EchoDataElement ede in edt.EchoDatenEK)
                        {
                            // P2 positions and lengths arrive in cm and are converted into the
                            // selected unit with two decimals. The fourth column divides Nutz by
                            // ten, so 457 prints as "45.7".
                            sEchos[iRow, 0] = DtmLibrary.UnitConversionTable.ConvertUnit(ede.OrtKorr, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00");
                            sEchos[iRow, 1] = ede.AmpNorm.ToString("0");
                            sEchos[iRow, 2] = DtmLibrary.UnitConversionTable.ConvertUnit(ede.Laenge, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00");
                            sEchos[iRow, 3] = (((float)ede.Nutz) / 10).ToString("0.0");
                            sEchos[iRow, 4] = ede.RelAmplitude.ToString("0");
                            sEchos[iRow, 5] = ede.Schwellwert.ToString("0");
                            iRow++;
                        }
                    }
                    if (edtStoer != null && edtStoer.EchoDatenSE != null)
                    {
                        sDamping = new string[edtStoer.EchoDatenSE.Length, 4];
                        int iRow = 0;
                        foreach (StoerEchoDataElement sede in edtStoer.EchoDatenSE)
                        {
                            sDamping[iRow, 0] = sede.IdNr.ToString();
                            sDamping[iRow, 1] = DtmLibrary.UnitConversionTable.ConvertUnit(sede.Anfang, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00");
                            sDamping[iRow, 2] = DtmLibrary.UnitConversionTable.ConvertUnit(sede.Ende, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00");
                            sDamping[iRow, 3] = sede.Amp.ToString();
                            iRow++;
                        }
                    }

                }
                else if (context.Plattform == "P3")
                {
                    if (edtP3 != null && edtP3.EchoDatenP3 != null)
                    {
                        sEchos = new string[edtP3.EchoDatenP3.Length, 7];
                        int iRow = 0;
                        foreach (EchoDataElementP3 e3 in edtP3.EchoDatenP3)
                        {
                            // P3 positions and lengths arrive in m and get three decimals, and the
                            // echo table has seven columns instead of six.
                            sEchos[iRow, 0] = DtmLibrary.UnitConversionTable.ConvertUnit(e3.Ort, (int)UnitValues.enDevDescr_m, iUnitId).ToString("0.000");
                            sEchos[iRow, 1] = e3.Amplitude.ToString("0.0");
                            sEchos[iRow, 2] = DtmLibrary.UnitConversionTable.ConvertUnit(e3.Laenge, (int)UnitValues.enDevDescr_m, iUnitId).ToString("0.000");
                            sEchos[iRow, 3] = e3.Stoerechow.ToString("0.0");
                            sEchos[iRow, 4] = e3.Messsicherheit.ToString("0.0");
                            sEchos[iRow, 5] = e3.Mobilitaet.ToString("0.0");
                            sEchos[iRow, 6] = e3.Fuellstandsw.ToString("0.0");
                            iRow++;
                        }
                    }
                    if (edtFalseSigP3 != null && edtFalseSigP3.FalseSignalDataP3 != null)
                    {
                        sDamping = new string[edtFalseSigP3.FalseSignalDataP3.Length, 4];
                        int iRow = 0;
                        foreach (FalseSignalDataElementP3 fs3 in edtFalseSigP3.FalseSignalDataP3)
                        {
                            sDamping[iRow, 0] = fs3.IdNr.ToString();
                            sDamping[iRow, 1] = DtmLibrary.UnitConversionTable.ConvertUnit(fs3.Begin, (int)UnitValues.enDevDescr_m, iUnitId).ToString("0.000");
                            sDamping[iRow, 2] = DtmLibrary.UnitConversionTable.ConvertUnit(fs3.End, (int)UnitValues.enDevDescr_m, iUnitId).ToString("0.000");
                            sDamping[iRow, 3] = fs3.Amplitude.ToString();
                            iRow++;
                        }
                    }
                }


                // Without sensor info the print details keep their defaults, including the
                // headline. An empty DTM version prints as "---", and the record start and end
                // stay empty.
                DeviceDocumentation.PrintDetails pd = new DeviceDocumentation.PrintDetails();
                if (GetSensorInfoEv != null)
                {
                    EchoSensorInfo esi = GetSensorInfoEv();
                    if (esi != null)
                    {
                        pd.SerialNr = esi.SerialNumber;
                        pd.DeviceName = esi.DeviceName;
                        pd.DeviceTag = esi.Tag;
                        if (esi.DtmVersion != "")
                            pd.RecordDtmVersion = esi.DtmVersion;
                        else
                            pd.RecordDtmVersion = "---";
                        pd.RecordStartAt = "";
                        pd.RecordEndAt = "";

                        // The headline follows the view mode; every mode other than comparison and
                        // storage gets the recording headline.
                        switch (eCurveViewMode)
                        {
                            case CurveViewEvents.CurveViewMode.DTM_Comparison:
                                pd.Headline = dictionary.Text("userB_sId_134"); // "Vergleich zweier Echokurven";
                                break;
                            case CurveViewEvents.CurveViewMode.DTM_Storage:
                                pd.Headline = dictionary.Text("userC_sId_447"); // "Echokurvenarchivierung";
                                break;
                            default:
                                pd.Headline = dictionary.Text("2807"); // "Echokurvenaufzeichnung";
                                break;
                        }

                    }
                }

                // The printed shot label is the text box content, for example "5 / 20". note holds
                // whatever the field contains, as loaded in miFileNote_Click.
                PrintDocumentEv(bmp, es.DateStr, FileName, tbShotNr.Text, sEchos, sDamping, note, pd);
            }
        }

        /// <summary>
        /// The speed items act as a radio group: each sets the play timer interval in milliseconds
        /// (3000, 500 or 100), checks itself, unchecks the other two and reports speed code 1, 2 or
        /// 3.
        /// </summary>
        private void miSpeedSlow_Click(object sender, EventArgs e)
        {
            timerPlay.Interval = 3000;
            miSpeedSlow.Checked = true;
            miSpeedMedium.Checked = false;
            miSpeedFast.Checked = false;
            if (NewSpeedEv != null) NewSpeedEv(1);
        }

        private void miSpeedMedium_Click(object sender, EventArgs e)
        {
            timerPlay.Interval = 500;
            miSpeedSlow.Checked = false;
            miSpeedMedium.Checked = true;
            miSpeedFast.Checked = false;
            if (NewSpeedEv != null) NewSpeedEv(2);
        }

        private void miSpeedFast_Click(object sender, EventArgs e)
        {
            timerPlay.Interval = 100;
            miSpeedSlow.Checked = false;
            miSpeedMedium.Checked = false;
            miSpeedFast.Checked = true;
            if (NewSpeedEv != null) NewSpeedEv(3);
        }

        private void miOptionsHighres_Click(object sender, EventArgs e)
        {
            bool b = true;
            // XOR with true toggles the check mark.
            miOptionsHighres.Checked ^= b;

            if (ResolutionChangedEv != null)
            {
                // Standard = 4
                // High Res = 1

                if (context.Plattform == "P2")
                    if (miOptionsHighres.Checked) ResolutionChangedEv(1);
                    else ResolutionChangedEv(4);

                // P3 uses different codes from P2: 0 for high resolution and 1 for standard. Each
                // if-else pair binds to its own platform check.
                if (context.Plattform == "P3")
                    if (miOptionsHighres.Checked) ResolutionChangedEv(0);
                    else ResolutionChangedEv(1);
            }

        }

        private void miOptionsEchodata_Click(object sender, EventArgs e)
        {
            bool b = true;
            // The flag mirrors the new check mark before the host is told and the bitmap is
            // redrawn.
            miOptionsEchodata.Checked ^= b;
            bEchoDataActive = miOptionsEchodata.Checked;

            if (EchodataActiveEv != null) EchodataActiveEv(miOptionsEchodata.Checked);

            getBitmap();
        }

        private void miOptionsExtended_Click(object sender, EventArgs e)
        {
            bool b = true;
            miOptionsExtended.Checked ^= b;

            if (ExtendedRangeActiveEv != null) ExtendedRangeActiveEv(miOptionsExtended.Checked);
            // The host is told before SetPictureSize(true) runs, so both work from the new check
            // state.
            SetPictureSize(true);
        }

        private void miUnitM_Click(object sender, EventArgs e)
        {
            // Metres and feet exclude each other. Unit id 45, paired with the label "m", goes into
            // iUnitId, which also drives print conversions and new viewers, and into the current
            // viewer if one exists; ecv may still be null before the first shot.
            miUnitM.Checked = true;
            miUnitFt.Checked = false;
            labelX.Text = "m";
            iUnitId = 45;
            if (ecv != null) ecv.ShowUnit = iUnitId;
            bPosChanged = true;
            getBitmap();
            if (UnitChangedEv != null) UnitChangedEv(iUnitId);
        }

        /// <summary>
        /// Feet use unit id 44, paired with the label "ft", and follow the same steps.
        /// </summary>
        private void miUnitFt_Click(object sender, EventArgs e)
        {
            miUnitM.Checked = false;
            miUnitFt.Checked = true;
            labelX.Text = "ft";
            iUnitId = 44;
            if (ecv != null) ecv.ShowUnit = iUnitId;
            bPosChanged = true;
            getBitmap();
            if (UnitChangedEv != null) UnitChangedEv(iUnitId);
        }

        /// <summary>
        /// The note panel is shown full frame, brought to the front and focused. The comment is
        /// fetched from the host when a handler exists; otherwise the last note is shown.
        /// </summary>
        private void miFileNote_Click(object sender, EventArgs e)
        {
            ShowFullFrame(panelNote);
            panelNote.Visible = true;
            panelNote.BringToFront();
            panelNote.Focus();
            if (GetCommentEv != null) note = GetCommentEv();
            richTextBoxNote.Text = note;

        }

        private void miTimeScroll_Click(object sender, EventArgs e)
        {
            // The menu check mark follows the track bar's visibility.
            if (trackBarSelectShotNr.Visible)
            {
                trackBarSelectShotNr.Visible = false;
                miTimeScroll.Checked = false;
            }
            else
            {
                trackBarSelectShotNr.Visible = true;
                miTimeScroll.Checked = true;
            }
        }

    }




}
