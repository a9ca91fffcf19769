/*
 * Reacts to mouse and button input on an echo-curve view. Its work falls into four parts:
 * selecting and labelling an echo near a clicked position; stepping, playing back and recording
 * shots through callback delegates; rendering the curve, grid, held-curve and echo-log bitmaps
 * through ecv; and keeping the visible range within bounds. Clicks map a pixel to a distance using
 * fStartXShow and fEndXShow, and the selected IdNr is raised through SelectedEchoDataIdNoEv.
 * DrawInfoOfPoint then labels that echo from the cached edt and edtP3 data. calcBitmapSize sets
 * the back range and bPosChanged, which getBitmap reads to decide whether the grid and held images
 * must be redrawn.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveView : System.Windows.Forms.UserControl, ICurveViewBase, System.Windows.Forms.IMessageFilter
    {
        #region show info at selected position ( start position is last echo depth)
        // recalculate xpos to Idnr, save all data and get new bitmap
        private void ShowInfoOfPoint(int iX, int iY)
        {
            // Direction 0 means the echo nearest to the click wins, instead of the one to its left
            // or right.
            ShowInfoOfPoint(iX, iY, 0);
        }

        /// <summary>
        /// Picks the echo to label at pixel iX, caches the echo data of es, and stores the chosen
        /// IdNr in iIdNrOfDataToShow (-1 when none is found). A positive iDirection prefers the
        /// next echo to the right and a negative one the echo to the left.
        /// </summary>
        private void ShowInfoOfPoint(int iX, int iY, int iDirection)
        {
            // The previous selection is kept so that clicking the same echo again while its info
            // is shown hides the info.
            int iIdNrOfDataToShowOld = iIdNrOfDataToShow;
            iIdNrOfDataToShow = -1;
            iYPositionOfInfo = iY;
            // Empty containers are set first, so if es is null the draw code finds objects without
            // echoes. The GetItemData results below replace them and may be null.
            edt = new EchodatenType(); // unbekeannt, nicht zeichnen
            edtStoer = new EchodatenType(); // unbekeannt != 0 (mehrfach), soll unterdrückt werden
            edtP3 = new EchosDataP3();
            edtFalseSigP3 = new FalseSignalsDataP3();

            if (es != null)
            {
                // EK
                edt = (EchodatenType)es.GetItemData((int)FunctionsTypeCurve.Echo);
                edtStoer = (EchodatenType)es.GetItemData((int)FunctionsTypeCurve.Detection);
                // P3
                edtP3 = (EchosDataP3)es.GetItemData((int)FunctionsTypeP3Curve.Echo);
                edtFalseSigP3 = (FalseSignalsDataP3)es.GetItemData((int)FunctionsTypeP3Curve.FalseSignals);
                // Converts the pixel to a distance on the shown axis. Example: width 500, iX 250
                // and a shown range of 2..6 give 2 + 0.5 * 4 = 4.
                float xpos = fStartXShow + (float)iX / panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow);
                if ((edt != null && edt.EchoDatenEK != null) || (edtP3 != null && edtP3.EchoDatenP3 != null))
                {
                    float xpos1 = 0;
                    float xpos2 = 0;
                    int idNr = 0;
                    int anzahlEchos = 0;
                    // The P2 count is taken first; when P3 echoes exist, their count replaces it
                    // below.
                    if (edt != null && edt.EchoDatenEK != null && edt.EchoDatenEK.Length > 0) anzahlEchos = edt.EchoDatenEK.Length;
                    if (edtP3 != null && edtP3.EchoDatenP3 != null && edtP3.EchoDatenP3.Length > 0)
                    {
                        anzahlEchos = edtP3.EchoDatenP3.Length;
                        // Insertion sort by Ort into AL. Each element is put before the first
                        // entry with a larger Ort, or appended at the end. Because the test uses a
                        // strict <, equal distances keep their original order. Example: Ort 3, 1,
                        // 2 gives [3], then [1, 3], then [1, 2, 3].
                        ArrayList AL = new ArrayList(anzahlEchos);
                        for (int i = 0; i < anzahlEchos; i++)
                        {
                            EchoDataElementP3 eP3 = edtP3.EchoDatenP3[i];
                            for (int p = 0; p <= i; p++)
                            {
                                if (p == AL.Count)
                                {
                                    AL.Add(eP3);
                                    // Setting p to i ends the inner loop once the element is
                                    // placed. AL.Count equals i at the start of each pass, so
                                    // every element is placed exactly once.
                                    p = i;
                                }
                                else
                                {
                                    EchoDataElementP3 eP3temp = (EchoDataElementP3)AL[p];
                                    if (eP3.Ort < eP3temp.Ort)
                                    {
                                        AL.Insert(p, eP3);
                                        p = i;
                                    }
                                }
                            }
                        }
                        // The sorted array is written back into edtP3. The walk below and
                        // DrawInfoOfPoint therefore both see P3 echoes in ascending distance.
                        edtP3.EchoDatenP3 = (EchoDataElementP3[])AL.ToArray(typeof(EchoDataElementP3));
                    }
                    // Walks the echoes in ascending order and stops at the first one that
                    // satisfies a selection rule. Echoes outside the shown range are skipped.
                    for (int k = 0; k < anzahlEchos; k++)
                    {
                        // Echodaten anzeigen, wenn nicht unterdrückt
                        if (context.Plattform == "P2")
                        {
                            // Korrekturabstand, umgerechnet von SmallInt-DZ in Single
                            xpos1 = edt.EchoDatenEK[k].OrtKorr / 100f;
                            // xpos2 is the next echo's distance. On the last echo it keeps its old
                            // value, but the k + 1 == anzahlEchos test is reached before it is
                            // used.
                            if (k + 1 < anzahlEchos) xpos2 = edt.EchoDatenEK[k + 1].OrtKorr / 100f;
                            idNr = edt.EchoDatenEK[k].IdNr;
                        }
                        else if (context.Plattform == "P3")
                        {
                            xpos1 = (float)edtP3.EchoDatenP3[k].Ort;
                            if (k + 1 < anzahlEchos) xpos2 = (float)edtP3.EchoDatenP3[k + 1].Ort;
                            idNr = edtP3.EchoDatenP3[k].IdNr;
                        }
                        // wenn true, zeichne Echoinfo
                        if (xpos1 >= fStartXShow && xpos1 <= fEndXShow)
                        {
                            // A click left of the first visible echo selects that echo.
                            if (xpos < xpos1)
                            {
                                iIdNrOfDataToShow = idNr;
                                break;
                            }
                            if (k + 1 == anzahlEchos)
                            {
                                iIdNrOfDataToShow = idNr;
                                break;
                            }
                            // If the next echo lies beyond the view, this echo is the last visible
                            // one and is taken.
                            if (xpos2 > fEndXShow)
                            {
                                iIdNrOfDataToShow = idNr;
                                break;
                            }
                            // The click lies between this echo and the next. A positive direction
                            // moves on, and the next pass then takes the right echo through the
                            // xpos < xpos1 test. A negative direction takes the left echo.
                            if (xpos < xpos2)
                            {
                                if (iDirection > 0) continue;
                                if (iDirection < 0)
                                {
                                    iIdNrOfDataToShow = idNr;
                                    break;
                                }
                                // With direction 0 the nearer echo wins. Example: echoes at 2.0
                                // and 3.0 and a click at 2.4 give 0.4 < 0.6, so 2.0 is taken. A
                                // click at 2.7 falls through, and the next pass takes 3.0.
                                if (xpos - xpos1 < xpos2 - xpos)
                                {
                                    iIdNrOfDataToShow = idNr;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Selecting the shown echo again toggles its info off by reporting -1.
            if (bInfoOfPointIsVisible && iIdNrOfDataToShow == iIdNrOfDataToShowOld)
            {
                bInfoOfPointIsVisible = false;
                iIdNrOfDataToShow = -1;
            }
            // Listeners receive the new IdNr, or -1 when nothing is selected or the info was
            // toggled off.
            if (SelectedEchoDataIdNoEv != null) SelectedEchoDataIdNoEv(iIdNrOfDataToShow);
        }

        // save all echo data, show value
        private void ShowInfoOfPoint()
        {
            // Reloads and sorts the echo data of es like the overload above, but keeps the current
            // selection and reports it unchanged.
            edt = new EchodatenType();
            edtStoer = new EchodatenType();
            edtP3 = new EchosDataP3();
            edtFalseSigP3 = new FalseSignalsDataP3();
            if (es != null)
            {
                // EK
                edt = (EchodatenType)es.GetItemData((int)FunctionsTypeCurve.Echo);
                edtStoer = (EchodatenType)es.GetItemData((int)FunctionsTypeCurve.Detection);
                // P3
                edtP3 = (EchosDataP3)es.GetItemData((int)FunctionsTypeP3Curve.Echo);
                edtFalseSigP3 = (FalseSignalsDataP3)es.GetItemData((int)FunctionsTypeP3Curve.FalseSignals);
                // Same insertion sort by Ort as above, so a later DrawInfoOfPoint finds P3 echoes
                // in distance order.
                if (edtP3 != null && edtP3.EchoDatenP3 != null && edtP3.EchoDatenP3.Length > 0)
                {
                    // sort EchoDatenP3 by distance ascending
                    int iAnz = edtP3.EchoDatenP3.Length;
                    ArrayList AL = new ArrayList(iAnz);
                    for (int i = 0; i < iAnz; i++)
                    {
                        EchoDataElementP3 eP3 = edtP3.EchoDatenP3[i];
                        for (int p = 0; p <= i; p++)
                        {
                            if (p == AL.Count)
                            {
                                AL.Add(eP3);
                                p = i;
                            }
                            else
                            {
                                EchoDataElementP3 eP3temp = (EchoDataElementP3)AL[p];
                                if (eP3.Ort < eP3temp.Ort)
                                {
                                    AL.Insert(p, eP3);
                                    p = i;
                                }
                            }
                        }
                    }
                    edtP3.EchoDatenP3 = (EchoDataElementP3[])AL.ToArray(typeof(EchoDataElementP3));
                }
            }
            // The id is not recomputed here; listeners get whatever iIdNrOfDataToShow already
            // holds.
            if (SelectedEchoDataIdNoEv != null) SelectedEchoDataIdNoEv(iIdNrOfDataToShow);
        }

        /// <summary>
        /// Returns a panel-sized bitmap holding the selected echo's dashed marker line and its info
        /// box. Pixels not drawn stay transparent. bInfoOfPointIsVisible ends true only if the box
        /// was drawn, which the toggle test in ShowInfoOfPoint relies on.
        /// </summary>
        private Bitmap DrawInfoOfPoint()
        {
            // create a bitmap with the size of the bitmap panel 
            Bitmap bm = new Bitmap(panelBitmap.ClientSize.Width, panelBitmap.ClientSize.Height);
            bInfoOfPointIsVisible = false;
            Font fontInfoOfPoint = new Font("Arial", 8);
            // Info is drawn only while the echo curve or the raw voltage curve is shown. Otherwise
            // an empty bitmap is returned.
            if (bEchoCurveActive || bRawCurveVoltActive)
            {
                EchoDataElement ed = null;
                EchoDataElementP3 edP3 = null;
                if (context.Plattform == "P2")
                {
                    if (edt != null && edt.EchoDatenEK != null)
                    {
                        for (int i = 0; i < edt.EchoDatenEK.Length; i++)
                        {
                            if (edt.EchoDatenEK[i].IdNr == iIdNrOfDataToShow)
                            {
                                ed = edt.EchoDatenEK[i];
                                break;
                            }
                        }
                    }
                }
                if (context.Plattform == "P3")
                {
                    if (edtP3 != null)
                    {
                        // Linear search for the cached echo whose IdNr matches the selection. No
                        // match leaves edP3 null, and nothing is drawn.
                        for (int i = 0; i < edtP3.EchoDatenP3.Length; i++)
                        {
                            if (edtP3.EchoDatenP3[i].IdNr == iIdNrOfDataToShow)
                            {
                                edP3 = edtP3.EchoDatenP3[i];
                                break;
                            }
                        }
                    }
                }
                if (ed != null || edP3 != null)
                {
                    float dShow1 = 0;
                    // OrtKorr is converted below as centimetres, so dividing by 100 puts it on the
                    // same metre axis as the P3 Ort.
                    if (ed != null) dShow1 = ed.OrtKorr / 100f;
                    if (edP3 != null) dShow1 = (float)edP3.Ort;
                    // Inverse of the click mapping in ShowInfoOfPoint. Example: distance 4 in a
                    // shown range of 2..6 on a 500 px panel gives 0.5 * 500 = 250 px.
                    float xpos = (dShow1 - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width;
                    if (dShow1 >= fStartXShow && dShow1 <= fEndXShow)
                    {
                        Graphics grInfoOfPoint = Graphics.FromImage(bm);
                        grInfoOfPoint.TextRenderingHint = textRenderingHint;
                        Pen penLine = new Pen(Color.DarkBlue);
                        penLine.DashStyle = DashStyle.Dash;
                        // draw a vertical line
                        grInfoOfPoint.DrawLine(penLine, xpos, 0, xpos, panelBitmap.ClientSize.Height);
                        UnitList units = new UnitList("HART");
                        String unit = units.Unit(iUnitId);
                        String unit1 = unit;
                        // line1 holds the labels and line2 the values. Each is one string with a
                        // label or value per line, and the two are drawn side by side, so every
                        // condition below must add a label and its value together and in the same
                        // order.
                        string line1 = "";
                        line1 = line1 + dictionary.Text("2801") + ":\r\n";
                        line1 = line1 + dictionary.Text("2802") + ":\r\n";
                        line1 = line1 + dictionary.Text("2804") + ":\r\n";
                        line1 = line1 + dictionary.Text("2706") + ":\r\n";
                        // ECHO64
                        if (ed != null) line1 = line1 + dictionary.Text("2805") + ":";
                        // P3
                        if (edP3 != null)
                        {
                            if (ecv.SensorInfo.IsFlex())
                            {
                                line1 = line1 + dictionary.Text("axel_sId_120426_144043") + ":\r\n";
                            }
                            else
                            {
                                line1 = line1 + dictionary.Text("axel_sId_368") + ":\r\n";
                                line1 = line1 + dictionary.Text("4654") + ":\r\n";
                            }
                            if (!ecv.SensorInfo.IsFmcw())
                                line1 = line1 + dictionary.Text("axel_sId_94") + ":\r\n";
                            line1 = line1 + dictionary.Text("roland_sId_598") + ":";
                        }
                        string line2 = "";
                        // Nutz is stored in tenths of a percent: 456 is shown as 45.6 %.
                        if (ed != null)
                        {
                            line2 = line2 + ed.IdNr.ToString() + "\r\n";
                            line2 = line2 + UnitConversionTable.ConvertUnit((double)ed.OrtKorr, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00") + " " + unit + "\r\n";
                            line2 = line2 + UnitConversionTable.ConvertUnit((double)ed.Laenge, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00") + " " + unit1 + "\r\n";
                            line2 = line2 + ed.AmpNorm.ToString() + " dB\r\n";
                            line2 = line2 + (ed.Nutz / 10f).ToString("0.0") + " %";
                        }
                        if (edP3 != null)
                        {
                            // The decimal places follow the unit: millimetres get none, inches
                            // two, and every other unit three.
                            string format = "0.000";
                            if (iUnitId == (int)UnitValues.enDevDescr_mm) format = "0";
                            if (iUnitId == (int)UnitValues.enDevDescr_in) format = "0.00";//inch uses two digits after dot
                            line2 = line2 + edP3.IdNr.ToString() + "\r\n";
                            line2 = line2 + UnitConversionTable.ConvertUnit(edP3.Ort, (int)UnitValues.enDevDescr_m, iUnitId).ToString(format) + " " + unit + "\r\n";
                            line2 = line2 + UnitConversionTable.ConvertUnit(edP3.Laenge, (int)UnitValues.enDevDescr_m, iUnitId).ToString(format) + " " + unit1 + "\r\n";
                            if (ecv.SensorInfo.IsFlex())
                            {
                                line2 = line2 + edP3.Amplitude.ToString("0") + " mV\r\n";
                                line2 = line2 + edP3.Messsicherheit.ToString("0.0") + " mV\r\n";
                            }
                            else
                            {
                                line2 = line2 + edP3.Amplitude.ToString("0.0") + " dB\r\n";
                                line2 = line2 + edP3.Stoerechow.ToString("0.0") + " %\r\n";
                                line2 = line2 + edP3.Messsicherheit.ToString("0.0") + " dB\r\n";
                            }
                            if (!ecv.SensorInfo.IsFmcw())
                                line2 = line2 + edP3.Mobilitaet.ToString("0.0") + " %\r\n";
                            line2 = line2 + edP3.Fuellstandsw.ToString("0.0") + " %";
                        }
                        SizeF s1 = grInfoOfPoint.MeasureString(line1, fontInfoOfPoint);
                        SizeF s2 = grInfoOfPoint.MeasureString(line2, fontInfoOfPoint);
                        // If the box would run past the right edge, it is moved to the left of the
                        // marker line. If it would run past the bottom, it is moved up by its
                        // height, and it is never placed above the top.
                        if (xpos > panelBitmap.ClientSize.Width - (s1.Width + s2.Width + 25))
                            xpos -= (s1.Width + s2.Width + 30);
                        if (iYPositionOfInfo > panelBitmap.ClientSize.Height - (s1.Height + 5))
                            iYPositionOfInfo -= (int)s1.Height + 5;
                        if (iYPositionOfInfo < 0) iYPositionOfInfo = 0;
                        grInfoOfPoint.FillRectangle(Brushes.Beige, xpos + 5, (float)iYPositionOfInfo, s1.Width + s2.Width + 20, s1.Height + 4);
                        grInfoOfPoint.DrawString(line1, fontInfoOfPoint, Brushes.Black, xpos + 7, iYPositionOfInfo + 2);
                        grInfoOfPoint.DrawString(line2, fontInfoOfPoint, Brushes.Black, xpos + 7 + s1.Width + 5, iYPositionOfInfo + 2);
                        bInfoOfPointIsVisible = true;
                        // Stores the box's final left reference after any shift to the left.
                        iXPositionOfLastEcho = (int)xpos;
                        if (grInfoOfPoint != null) grInfoOfPoint.Dispose();
                    }
                }
            }
            return bm;
        }
        #endregion

        #region Bitmap stuff

        #region panelBitmap methods
        private void panelBitmap_Resize(object sender, EventArgs e)
        {
            // Replaces the cached window Graphics after a resize and disposes the previous one
            // first.
            if (gr != null) gr.Dispose();
            gr = Graphics.FromHwnd(panelBitmap.Handle);
        }
        private void panelProgress_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            string shotnr = this.tbShotNr.Text;
            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            if (progress > 0)
            {
                // The bar width is the clip width times the percentage. Example: 200 px at 25
                // gives 50 px.
                Rectangle markRect = new Rectangle(0, 0, (int)((double)e.ClipRectangle.Size.Width * progress / 100), e.ClipRectangle.Size.Height);
                Brush progressBrush = new SolidBrush(barCol);
                e.Graphics.FillRectangle(progressBrush, markRect);
            }
            if (shotnr != "")
            {
                Brush textBrush = new SolidBrush(textCol);
                // The shot-number text is drawn centred over the bar, and only when the text box
                // is not empty.
                e.Graphics.DrawString(shotnr, fnt, textBrush, new Rectangle(e.ClipRectangle.Location, e.ClipRectangle.Size), strFormat);
            }
        }
        #endregion

        #region timerShowContextMenu
        private void timerShowContextMenu_Tick(System.Object myObject, System.EventArgs e)
        {
            // One-shot timer: it is stopped first so the context menu opens only once, at pStart.
            timerShowContextMenu.Stop();
            cmPanelBitmap.Show(panelBitmap, pStart);
        }
        #endregion

        #region timerPlay
        private void timerPlay_Tick(object sender, System.EventArgs e)
        {
            // The timer is stopped before stepping, so a slow NextShotEv can't be entered
            // again by the next tick. Playback continues only while the callback returns true.
            // With no callback set, playback stops.
            timerPlay.Stop();
            bool bContinue = false;
            if (NextShotEv != null) bContinue = NextShotEv();// calc and set next recorded curve
            if (bContinue)
                timerPlay.Start();
        }
        private void timerNoDblClick_Tick(object sender, System.EventArgs e)
        {
            // One-shot timer that clears the double-click suppression flag after its interval.
            timerNoDblClick.Stop();
            bNoDblClick = false;
        }
        #endregion

        #region navigation buttons
        private void btFirst_Click(System.Object myObject, System.EventArgs e)
        {
            if (FirstShotEv != null) FirstShotEv();
            // Focus passes through panelBitmap and ends on buttonKeyControls, so key presses after
            // a button click go to that control. The same order is used by every navigation and
            // playback button.
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        private void btPrev_Click(System.Object myObject, System.EventArgs e)
        {
            if (PreviousShotEv != null) PreviousShotEv();
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        private void btNext_Click(System.Object myObject, System.EventArgs e)
        {
            if (NextShotEv != null) NextShotEv();
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        private void btLast_Click(System.Object myObject, System.EventArgs e)
        {
            if (LastShotEv != null) LastShotEv();
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        #endregion

        #region play/record/stop buttons
        private void btPlay_Click(object sender, System.EventArgs e)
        {
            // nur einmalig bei Recordstart 
            if (sender == btPlay2 && !bOnline)
            {
                // Play from btPlay2 while offline first refreshes the view state. NewState is
                // called only when all three state callbacks are set. The timer is then started,
                // and each tick steps through NextShotEv.
                if (GetStateEv != null &&
                    GetServiceRecordStateEv != null &&
                    GetShotIsFromFileEv != null)
                    NewState(GetStateEv(),
                      GetServiceRecordStateEv(),
                      GetShotIsFromFileEv());
            }
            // start timer
            timerPlay.Start();
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        private void btStop_Click(object sender, System.EventArgs e)
        {
            // stop timer
            timerPlay.Stop();
            // falls Record an war, dann wieder enablen
            if (bRecordOn)
            {
                // Re-enables exactly the controls that btRecord2_Click disables when recording
                // starts, and swaps the progress bar back for the shot-number box.
                btPlay2.Enabled = true;
                btRecord2.Enabled = true;
                btPrev.Enabled = true;
                btFirst.Enabled = true;
                btNext.Enabled = true;
                btLast.Enabled = true;
                trackBarSelectShotNr.Enabled = true;
                miTimeScroll.Enabled = true;
                miFileNew.Enabled = true;
                miFileOpen.Enabled = true;
                panelProgress.Visible = false;
                tbShotNr.Visible = true;
                bRecordOn = false;
                if (StopRecordEv != null) StopRecordEv();
                // bei ONLINE: letzten Shot update
                int lastshot = 0;
                // After recording, the view jumps to the last shot, at index count - 1. Without a
                // count callback the index is 0, and with zero shots it is -1.
                if (GetNumberOfShotsEv != null) lastshot = GetNumberOfShotsEv() - 1;
                if (SetCurrentIndexEv != null) SetCurrentIndexEv(lastshot);
            }
            // Only btStop2 refreshes the state when offline; btStop stops the timer and ends
            // recording only.
            if (sender == btStop2)
            {
                if (!bOnline)
                {
                    if (GetStateEv != null &&
                      GetServiceRecordStateEv != null &&
                      GetShotIsFromFileEv != null)
                        NewState(GetStateEv(),
                          GetServiceRecordStateEv(),
                          GetShotIsFromFileEv());
                }
            }
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        private void btRecord2_Click(object sender, System.EventArgs e)
        {
            // The state is refreshed before bOnline is tested below.
            if (GetStateEv != null &&
                GetServiceRecordStateEv != null &&
                GetShotIsFromFileEv != null)
                NewState(GetStateEv(),
                    GetServiceRecordStateEv(),
                    GetShotIsFromFileEv());
            if (bOnline)
            {
                // stop timer
                timerPlay.Stop();
                // disable stuff
                btPlay2.Enabled = false;
                btRecord2.Enabled = false;
                btPrev.Enabled = false;
                btFirst.Enabled = false;
                btNext.Enabled = false;
                btLast.Enabled = false;
                trackBarSelectShotNr.Enabled = false;
                miTimeScroll.Enabled = false;
                miFileNew.Enabled = false;
                miFileOpen.Enabled = false;
                // progress
                tbShotNr.Visible = false;
                panelProgress.Visible = true;
                bRecordOn = true;
                // Every current curve and option selection is pushed to listeners before
                // StartRecordEv, so recording starts from the view's settings.
                if (EchoCurveLogSelectedEv != null) EchoCurveLogSelectedEv(bEchoCurveLogActive);
                if (EchoCurveSelectedEv != null) EchoCurveSelectedEv(bEchoCurveActive);
                if (DetectionCurveSelectedEv != null) DetectionCurveSelectedEv(bDetectionCurveActive);
                if (ErrorCurveSelectedEv != null) ErrorCurveSelectedEv(bErrorCurveActive);
                if (RawCurveSelectedEv != null) RawCurveSelectedEv(bRawCurveActive);
                if (EchodataActiveEv != null) EchodataActiveEv(miOptionsEchodata.Checked);
                if (ExtendedRangeActiveEv != null) ExtendedRangeActiveEv(miOptionsExtended.Checked);
                if (ResolutionChangedEv != null)
                {
                    // The high-resolution check maps to high or low on P2, and to high or medium
                    // on P3.
                    if (context.Plattform == "P2")
                        ResolutionChangedEv(miOptionsHighres.Checked ? (int)PI_PlicsCurveResolution.high : (int)PI_PlicsCurveResolution.low);
                    if (context.Plattform == "P3")
                        ResolutionChangedEv(miOptionsHighres.Checked ? (int)PI_P3CurveResolution.P3HighRes : (int)PI_P3CurveResolution.P3MedRes);
                }
                if (BaselineCurveSelectedEv != null) BaselineCurveSelectedEv(bBaselineCurveActive);
                if (DifferenceBaselineCurveSelectedEv != null) DifferenceBaselineCurveSelectedEv(bDifferenceBaselineCurveActive);
                if (RawCurveVoltCurveSelectedEv != null) RawCurveVoltCurveSelectedEv(bRawCurveVoltActive);
                if (DetectionCurveSelectedEv != null) DetectionCurveSelectedEv(bDetectionCurveActive);
                if (StartRecordEv != null) StartRecordEv(); // ist in Prioliste nach oben gerutscht, überschreibt die Einstellungen von oben
                // Anzahl aktueller Kurven
                int shownr = 0; int anzahlRecord = 0;
                // The shot number is shown 1-based: index 2 of 10 shots displays "3 / 10".
                if (GetCurrentIndexEv != null) shownr = GetCurrentIndexEv() + 1;
                if (GetNumberOfShotsEv != null) anzahlRecord = GetNumberOfShotsEv();
                tbShotNr.Text = shownr.ToString() + " / " + anzahlRecord.ToString();
                if (anzahlRecord > 0)
                {
                    // The track bar spans iTrackBarMin up to the shot count, or collapses to the
                    // minimum if the count is smaller. A shot number outside that range puts the
                    // thumb at the minimum.
                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    if (anzahlRecord >= trackBarSelectShotNr.Minimum) trackBarSelectShotNr.Maximum = anzahlRecord;
                    else trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                    if (shownr >= trackBarSelectShotNr.Minimum && shownr <= trackBarSelectShotNr.Maximum)
                        trackBarSelectShotNr.Value = shownr;
                    else trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
                }
                else
                {
                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                    trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
                }
                if (GetFileNameEv != null) FileName = GetFileNameEv();
                // if no Records, clear display
                if (anzahlRecord == 0)
                {
                    // With no recorded shots the curve view and the date label are cleared.
                    SetEchoShot(new EchoShot());
                    lblDatum.Text = "";
                }
            }
            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }
        #endregion

        #region bitmap paint methods
        private void getBitmap()
        {
            // Nothing is rendered without a curve source or while the panel has no area.
            if (ecv != null && panelBitmap.Width > 0 && panelBitmap.Height > 0)
            {
                ecv.Zoom(fStartXBack, fEndXBack, fStartYBack, fEndYBack);
                // iShow is a bit mask of the curves to render, built from the active flags. P3 and
                // P2 use different curve bits.
                int iShow = 0;
                if (context.Plattform == "P3")
                {
                    if (bRawCurveActive) iShow += (int)CPS.RAW;
                    if (bEchoCurveActive) iShow += (int)CPS.P3_ECHO;
                    if (bDetectionCurveActive) iShow += (int)CPS.P3_DETECT;
                    if (bErrorCurveActive) iShow += (int)CPS.P3_ERROR;
                    if (bEchoCurveComparisonActive) iShow += (int)CPS.P3_ECHOCOMP;
                    if (bOverfillActive) iShow += (int)CPS.P3_OVERFILL;
                    if (bRawCurveVoltActive) iShow += (int)CPS.P3_RAWCURVEVOLT;
                    if (bBaselineCurveActive) iShow += (int)CPS.P3_BASELINECURVE;
                    if (bDifferenceBaselineCurveActive) iShow += (int)CPS.P3_DIFFERENCEBASELINECURVE;
                    if (bDetectionCurveVoltActive)
                    {
                        iShow += (int)CPS.P3_DETECTCURVEVOLT;
                        iShow += (int)CPS.P3_DETECTREFERENCECURVEVOLT;
                    }
                }
                else if (context.Plattform == "P2")
                {
                    if (bEchoCurveActive) iShow += (int)CPS.ECHO;
                    if (bDetectionCurveActive) iShow += (int)CPS.DETECT;
                    if (bErrorCurveActive) iShow += (int)CPS.ERROR;
                }
                // Echo data markers are added on both platforms.
                if (bEchoDataActive)
                    iShow += (int)CPS.ECHODATA;
                // The ratio of the back range to the shown range scales the rendered bitmap.
                // Example: back 0..20 and shown 5..10 give 4, so the bitmap is four panel widths
                // wide. calcBitmapSize sets both ranges equal, which gives 1.
                double iWithAdd = (fStartXBack - fEndXBack) / (fStartXShow - fEndXShow);
                double iHightAdd = (fStartYBack - fEndYBack) / (fStartYShow - fEndYShow);
                // Rendering is skipped when the bitmap would exceed ten panel sizes in either
                // direction; the previous images are then kept.
                if (iWithAdd <= 10 && iHightAdd <= 10)
                {
                    if (img != null) img.Dispose();
                    img = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), (int)(panelBitmap.ClientSize.Height * iHightAdd)), ref epi, (int)CCS.ORIGINS | iShow, iWithAdd, iHightAdd);
                    #region change view -> draw gridlines and axis
                    // bitGrid neu und auch bei gespeichertem
                    // bei Neuzeichnung
                    bPosChanged |= ((int)(dGridStart * 1000) != (int)(ecv.actualRange.Xstart * 1000)) || ((int)(dGridEnd * 1000) != (int)(ecv.actualRange.Xend * 1000));
                    // bPosChanged is also set when the actual range start or end differs from the
                    // last grid at 1/1000 resolution. Example: a stored 1.2345 and a new 1.2349
                    // both truncate to 1234, so the grid is not redrawn.
                    if (bPosChanged)
                    {
                        dGridStart = ecv.actualRange.Xstart; dGridEnd = ecv.actualRange.Xend;
                        if (imgGrid != null) imgGrid.Dispose();
                        // With overfill active the grid image also carries the level lines.
                        if (bOverfillActive)
                            imgGrid = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), (int)(panelBitmap.ClientSize.Height * iHightAdd)), ref epi, (int)CCS.ORIGINS | (int)CCS.AXIS | (int)CCS.GRID | (int)CCS.LEVELS, iWithAdd, iHightAdd);
                        else
                            imgGrid = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), (int)(panelBitmap.ClientSize.Height * iHightAdd)), ref epi, (int)CCS.ORIGINS | (int)CCS.AXIS | (int)CCS.GRID, iWithAdd, iHightAdd);
                        // bitmap saved
                        if (esSaved != null && es != null)
                        {
                            // save changes
                            ecv.SetData(esSaved); // for correct scaling
                            int iShowSaved = iSavedCurvesShows & ~(int)CPS.ECHOLOG; // GetBitmap hält erkennt log nicht als Kurve sondern als Option
                            if (imgSaved != null) imgSaved.Dispose();
                            imgSaved = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), (int)(panelBitmap.ClientSize.Height * iHightAdd)), ref epi, (int)CCS.ORIGINS | iShowSaved, iWithAdd, iHightAdd);
                            if (imgSaved2 != null) imgSaved2.Dispose();
                            imgSaved2 = null;
                            // When a held snapshot included the echo log, it is drawn separately
                            // on a 0..MaxDb scale. The zoom is then set back to the shown range.
                            if ((iSavedCurvesShows & (int)CPS.ECHOLOG) != 0)
                            {
                                ecv.Zoom(fStartXShow, fEndXShow, 0, ecv.SensorInfo.MaxDb);
                                imgSaved2 = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), (int)(panelBitmap.ClientSize.Height * iHightAdd)), ref epi, (int)CCS.ORIGINS | (int)CCS.AXIS | (int)CCS.ECHOLOG | (int)CPS.HOLD, 1, 1);
                                ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);
                            }
                            // ecv is switched back to the live shot, because the held curves were
                            // rendered from esSaved just above.
                            ecv.SetData(es); // for correct scaling
                        }
                        // Clearing the flag means the grid and held images are rebuilt only after
                        // the next range change or hold toggle.
                        bPosChanged = false;
                    }
                    #endregion
                    #region change view or echo data -> draw echolog bitmap
                    // bitEchoLog neu
                    if (img2 != null) img2.Dispose(); img2 = null;
                    // The echo-log image is rebuilt on every call, on a 0..MaxDb Y scale at panel
                    // height.
                    if (bEchoCurveLogActive)
                    {
                        ecv.Zoom(fStartXBack, fEndXBack, 0, ecv.SensorInfo.MaxDb);
                        iShow += (int)CPS.ECHOLOG;
                        img2 = ecv.GetBitmap(new System.Drawing.Size((int)(panelBitmap.ClientSize.Width * iWithAdd), panelBitmap.ClientSize.Height), ref epi, (int)CCS.ORIGINS | (int)CCS.AXIS | (int)CCS.ECHOLOG, 1, 1);
                    }
                    // The second Y axis is shown or hidden only when the echo-log state changes.
                    // bNoPaintNow is saved and restored around this switch, so it leaves the block
                    // with its value on entry.
                    bool bLokalbNoPaintNow = this.bNoPaintNow;
                    if (bEchoCurveLogIsActive && !(bEchoCurveLogActive || (iSavedCurvesShows & (int)CPS.ECHOLOG) != 0))
                    {
                        bEchoCurveLogIsActive = false;
                        panelY2.Visible = false;
                        labelY2.Visible = false;
                        this.bNoPaintNow = true;
                    }
                    else
                        if (!bEchoCurveLogIsActive && (bEchoCurveLogActive || (iSavedCurvesShows & (int)CPS.ECHOLOG) != 0))
                    {
                        bEchoCurveLogIsActive = true;
                        panelY2.Visible = true;
                        labelY2.Visible = true;
                        this.bNoPaintNow = true;
                    }
                    this.bNoPaintNow = bLokalbNoPaintNow;
                    #endregion
                    // Composes the images prepared above on the panel.
                    panelBitmapPaint();
                }
            }
        }
        private void calcBitmapSize()
        {
            // set minimum view
            // 10cm minimum X view
            if (fEndXShow - fStartXShow < 0.1)
            {
                // Enforces a minimum X span of 0.1, with the result ending at 0.11. Example:
                // 5.00..5.04 becomes end 5.04 + 0.03 = 5.07 and start 5.07 - 0.11 = 4.96.
                float f1 = fEndXShow - fStartXShow;
                fEndXShow = fEndXShow + (0.1f - f1) / 2;
                fStartXShow = fEndXShow - 0.11f;
            }
            // 10cm Minimum, 1dB Fuellstand minimum Y
            // FLEX fuellstand in mV, sonst dB fehler, default Fuellstand ist sowieso das
            // Level in EKs, daher nicht benutzen
            float fFuell = 1;
            // The minimum Y span is 1 for dB sensors and 0.1 for flex sensors, whose amplitudes
            // are in mV.
            if (ecv.SensorInfo.IsFlex())
                fFuell = 0.1f;

            if (fEndYShow - fStartYShow < fFuell)
            {
                float f1 = fEndYShow - fStartYShow;
                fEndYShow = fEndYShow + (fFuell - f1) / 2;
                // As for X, the widened Y span ends 10 percent above the minimum.
                fStartYShow = fEndYShow - fFuell * 1.1f;
            }

            // adjust fStartXShow, fEndXShow to be numbers inline with fStartXPic,fEndXPic
            if (fEndXShow - fStartXShow > fEndXPic - fStartXPic)
            {
                fStartXShow = fStartXPic; fEndXShow = fEndXPic; // all
            }
            else if (fStartXShow < fStartXPic)
            {
                // A range reaching outside the picture is shifted back inside with its span kept.
                // Example: picture 0..20 and shown -2..3 become 0..5. A span wider than the
                // picture is replaced by the whole picture.
                fEndXShow = fStartXPic + (fEndXShow - fStartXShow); fStartXShow = fStartXPic;
            }
            else if (fEndXShow > fEndXPic)
            {
                fStartXShow = fEndXPic - fEndXShow + fStartXShow; fEndXShow = fEndXPic;
            }

            // adjust fStartYShow, fEndYShow to be numbers inline with fStartYPic,fEndYPic
            if (fEndYShow - fStartYShow > fEndYPic - fStartYPic)
            {
                fStartYShow = fStartYPic; fEndYShow = fEndYPic; // all
            }
            else if (fStartYShow < fStartYPic)
            {
                fEndYShow = fStartYPic + (fEndYShow - fStartYShow); fStartYShow = fStartYPic;
            }
            else if (fEndYShow > fEndYPic)
            {
                fStartYShow = fEndYPic - fEndYShow + fStartYShow; fEndYShow = fEndYPic;
            }

            float fStartXAdd = fStartXShow;
            float fEndXAdd = fEndXShow;
            float fStartYAdd = fStartYShow;
            float fEndYAdd = fEndYShow;
            // The back range equals the shown range, so getBitmap computes a size ratio of 1.
            fStartXBack = fStartXAdd; fEndXBack = fEndXAdd; fStartYBack = fStartYAdd; fEndYBack = fEndYAdd;
            // Forces getBitmap to rebuild the grid and held images for the new range, and the
            // range is persisted.
            bPosChanged = true;
            SaveSettings("calcBitmapSize");

        }
        #endregion

        #region save last gained data
        private void cbHold_CheckedChanged(object sender, System.EventArgs e)
        {
            // Holding snapshots the current shot and records in iSavedCurvesShows which curves
            // were shown, starting from the HOLD bit. On P3 the echo comparison and echo log bits
            // are not recorded.
            if (cbHold.Checked)
            {
                esSaved = es;
                iSavedCurvesShows = (int)CPS.HOLD;
                if (context.Plattform == "P3")
                {
                    if (bRawCurveActive) iSavedCurvesShows += (int)CPS.RAW;
                    if (bEchoCurveActive) iSavedCurvesShows += (int)CPS.P3_ECHO;
                    if (bDetectionCurveActive) iSavedCurvesShows += (int)CPS.P3_DETECT;
                    if (bErrorCurveActive) iSavedCurvesShows += (int)CPS.P3_ERROR;
                    if (bOverfillActive) iSavedCurvesShows += (int)CPS.P3_OVERFILL;
                    if (bRawCurveVoltActive) iSavedCurvesShows += (int)CPS.P3_RAWCURVEVOLT;
                    if (bBaselineCurveActive) iSavedCurvesShows += (int)CPS.P3_BASELINECURVE;
                    if (bDifferenceBaselineCurveActive) iSavedCurvesShows += (int)CPS.P3_DIFFERENCEBASELINECURVE;
                    if (bDetectionCurveVoltActive)
                    {
                        iSavedCurvesShows += (int)CPS.P3_DETECTCURVEVOLT;
                        iSavedCurvesShows += (int)CPS.P3_DETECTREFERENCECURVEVOLT;
                    }
                }
                else
                {
                    if (bEchoCurveActive) iSavedCurvesShows += (int)CPS.ECHO;
                    if (bDetectionCurveActive) iSavedCurvesShows += (int)CPS.DETECT;
                    if (bErrorCurveActive) iSavedCurvesShows += (int)CPS.ERROR;
                    if (bEchoCurveLogActive) iSavedCurvesShows += (int)CPS.ECHOLOG;
                }
                if (bEchoDataActive)
                    iSavedCurvesShows += (int)CPS.ECHODATA;
                // The held image is rendered only inside getBitmap's position-changed branch, so
                // the flag must be set before the redraw.
                bPosChanged = true;
                getBitmap();
            }
            else
            {
                // Releasing the hold clears the snapshot and its mask before redrawing; getBitmap
                // renders held curves only while esSaved is set.
                iSavedCurvesShows = 0;
                esSaved = null;
                getBitmap();
            }
            SaveSettings("cbHold_CheckedChanged");
        }
        #endregion

        #region change curves contextmenu
        private void miEchoCurveAct_Click(object sender, System.EventArgs e)
        {
            // Toggles the echo curve, keeps the menu check mark in step, notifies listeners,
            // redraws and persists the choice.
            bEchoCurveActive = !bEchoCurveActive;
            miEchoCurveAct.Checked = bEchoCurveActive;
            if (EchoCurveSelectedEv != null) EchoCurveSelectedEv(bEchoCurveActive);
            getBitmap(); SaveSettings("CurveAct");
        }
        #endregion
        #endregion

    }
}
