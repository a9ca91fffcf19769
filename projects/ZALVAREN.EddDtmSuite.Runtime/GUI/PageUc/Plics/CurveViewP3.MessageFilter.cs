/*
 * Part of the CurveViewP3 user control: it filters arrow-key messages to step the selected echo,
 * derives the picture's x range and unzoomed y range from the curve items in es, sets context-menu
 * and docked-panel visibility, draws rotated text, and turns curve checkbox clicks into flag
 * changes. Most methods share the control's fields: the range fields (fStartXPic, fEndXPic,
 * fStartYUnzoom, the Show and Back pairs), the selected echo id iIdNrOfDataToShow and the b*Active
 * curve flags. When a range or flag changes, the code recalculates in a fixed order: first the
 * ranges, then calcBitmapSize, then getBitmap, with panelBitmapPaint for repaint-only changes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Security;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveViewP3 : UserControl, ICurveViewBase, IMessageFilter
    {
        /// <summary>
        /// Runs as an IMessageFilter, where returning true consumes the message. It acts only on
        /// WM_KEYDOWN for Left or Right sent to buttonKeyControls, and returns MoveSelectedEcho's
        /// result, which is true for those keys, so they never reach the button. Any exception is
        /// written to debug output and the message is passed on.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            // Masking with Keys.KeyCode keeps only the key-code bits of WParam so the value can be
            // compared directly with Keys.Left and Keys.Right; it is computed before the message
            // type is checked.
            Keys keyCode = (Keys)((int)m.WParam & (int)Keys.KeyCode);
            if (m.Msg == WM_KEYDOWN)
                if (keyCode == Keys.Left || keyCode == Keys.Right)
                {
                    try
                    {

                        // Keys aimed at any other window handle fall through to the final false
                        // and are dispatched normally.
                        if (m.HWnd == buttonKeyControls.Handle)
                        {
                            return MoveSelectedEcho(keyCode);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine("PreFilterMessage Error: " + ex.Message, "CurveViewP3");
                    }
                }
            // False lets the message continue to its target window unchanged.
            return false;
        }

        /// <summary>
        /// Recomputes the full picture x range from the es items and, for Flex sensors, the
        /// unzoomed y range from the active curves. It returns true only when the view was showing
        /// the whole x range and the end from item 8 changes, so the caller can take a new backup.
        /// With bReNewPicture, a changed x range resets the shown and backup ranges and rebuilds
        /// the bitmap. When es is null the ranges stay put and nothing is rebuilt.
        /// </summary>
        private bool SetPictureSize(bool bReNewPicture)
        {
            bool bSetBackupNeeded = false;

            bPosChanged = true; //anderer Zoom -> auch Anfang veraendert, Anfang und Ende merken
            // The old x range is captured here so the end of the method can tell whether it
            // changed.
            float fXStartPic = fStartXPic;
            float fXEndPic = fEndXPic;
            // The default y unzoom range is the current picture y range; the Flex path below
            // replaces it.
            fStartYUnzoom = fStartYPic;
            fEndYUnzoom = fEndYPic;

            if (es != null)
            {
                // The start is reset to 0 and then only moves left: each present curve with a
                // positive XOffset pulls it to -XOffset. For example, offsets 0.5 and 1.2 give a
                // start of -1.2, while a negative offset leaves it at 0.
                fStartXPic = 0;
                double dEndX = DtmMethodsBase.DoubleParse(es.GetItemData(8).ToString());
                // A non-positive or unparsable end value keeps the previous fEndXPic.
                if (dEndX > 0)
                {
                    float fXEnd = (float)dEndX;
                    // fStartXPic is already 0 here, so this tests whether the view shows exactly 0
                    // to the old end, which means it is not zoomed.
                    if (fEndXShow == fEndXPic && fStartXShow == fStartXPic && fXEnd != fEndXPic) bSetBackupNeeded = true;
                    fEndXPic = fXEnd;
                }
                if (context.Plattform == "P3")
                {
                    CurveDataP3 echoCurveDataP3 = (CurveDataP3)es.GetItemData(22);
                    if (echoCurveDataP3 != null) if (-echoCurveDataP3.XOffset < fStartXPic) fStartXPic = (float)(-echoCurveDataP3.XOffset);


                    CurveDataP3 echoCurveLogDataP3 = (CurveDataP3)es.GetItemData(21);
                    if (echoCurveLogDataP3 != null) if (-echoCurveLogDataP3.XOffset < fStartXPic) fStartXPic = (float)(-echoCurveLogDataP3.XOffset);

                    CurveDataP3 additionalCurveDataP3 = (CurveDataP3)es.GetItemData(20);
                    if (additionalCurveDataP3 != null) if (-additionalCurveDataP3.XOffset < fStartXPic) fStartXPic = (float)(-additionalCurveDataP3.XOffset);

                    CurveDataP3 overfillCurveP3 = (CurveDataP3)es.GetItemData(24);
                    if (overfillCurveP3 != null) if (-overfillCurveP3.XOffset < fStartXPic) fStartXPic = (float)(-overfillCurveP3.XOffset);

                    // Sentinels let the first active curve set both y bounds; if no active curve
                    // contributes, they survive and the later check falls to the else branch.
                    if (ecv.SensorInfo.IsFlexP3())
                    {
                        fStartYUnzoom = float.MaxValue;
                        fEndYUnzoom = float.MinValue;
                    }

                    // The baseline, difference and raw-volt curves each affect the x start whether
                    // or not they are shown, but they widen the y range only when their flag is
                    // on.
                    CurveDataP3 echoCurveBaselineDataP3 = (CurveDataP3)es.GetItemData(33);
                    if (echoCurveBaselineDataP3 != null)
                    {
                        if (-echoCurveBaselineDataP3.XOffset < fStartXPic) fStartXPic = (float)(-echoCurveBaselineDataP3.XOffset);

                        if (bBaselineCurveActive)
                        {
                            float fMin = (float)echoCurveBaselineDataP3.MinValue;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = (float)echoCurveBaselineDataP3.MaxValue;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                    }

                    CurveDataP3 echoCurveDifferenceBaselineDataP3 = (CurveDataP3)es.GetItemData(34);
                    if (echoCurveDifferenceBaselineDataP3 != null)
                    {
                        if (-echoCurveDifferenceBaselineDataP3.XOffset < fStartXPic) fStartXPic = (float)(-echoCurveDifferenceBaselineDataP3.XOffset);

                        if (bDifferenceBaselineCurveActive)
                        {
                            float fMin = (float)echoCurveDifferenceBaselineDataP3.MinValue;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = (float)echoCurveDifferenceBaselineDataP3.MaxValue;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                    }

                    CurveDataP3 echoCurveRawVDataP3 = (CurveDataP3)es.GetItemData(32);
                    if (echoCurveRawVDataP3 != null)
                    {
                        if (-echoCurveRawVDataP3.XOffset < fStartXPic) fStartXPic = (float)(-echoCurveRawVDataP3.XOffset);

                        if (bRawCurveVoltActive)
                        {
                            float fMin = (float)echoCurveRawVDataP3.MinValue;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = (float)echoCurveRawVDataP3.MaxValue;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                    }

                    // The comparison curve only affects the y range; its XOffset is not considered
                    // for the x start.
                    CurveDataP3 echoCurveCompDataP3 = (CurveDataP3)es.GetItemData(28);
                    if (echoCurveCompDataP3 != null)
                    {
                        if (bEchoCurveComparisonActive)
                        {
                            float fMin = (float)echoCurveCompDataP3.MinValue;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = (float)echoCurveCompDataP3.MaxValue;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                    }

                    // The detection item carries separate negative and positive limits, and each
                    // set widens the y range only while its own threshold flag is active.
                    DetectionCurveDataFlexP3 detectionCurveVoltFlex = (DetectionCurveDataFlexP3)es.GetItemData(35);
                    if (detectionCurveVoltFlex != null)
                    {
                        if (bDetectionCurveVoltNegActive)
                        {
                            float fMin = detectionCurveVoltFlex.MinValue_negativ;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = detectionCurveVoltFlex.MaxValue_negativ;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                        if (bDetectionCurveVoltPosActive)
                        {
                            float fMin = detectionCurveVoltFlex.MinValue_positiv;
                            if (fStartYUnzoom > fMin) fStartYUnzoom = fMin;

                            float fMax = detectionCurveVoltFlex.MaxValue_positiv;
                            if (fEndYUnzoom < fMax) fEndYUnzoom = fMax;
                        }
                    }


                    //sonst wird xMax zu gross!
                    if (!bOptionsExtendedActive)
                    {
                        // Without extended options the start goes back to 0, undoing the offsets
                        // above, and the end is capped at xMax. For example, VesselHeight 10 and
                        // AddRange 2 give xMax 12, so an end of 15 becomes 12 and an end of 8
                        // stays.
                        float xMax = 0;
                        fStartXPic = 0;

                        if (es != null && es.Items[27] != null)
                        {
                            var item = es.GetItemData(27);
                            if (item != null)
                            {
                                var info = item as AdditionalInformationEchoCurveP3;
                                float fMaxItemX = (float)(info.VesselHeight + info.AddRange);
                                if (fMaxItemX > 0) xMax = fMaxItemX;
                            }
                        }

                        // Item 25 is the fallback limit, used only when item 27 gave no positive
                        // maximum.
                        if (xMax == 0 && es.Items[25] != null)
                        {
                            var itemMax = es.GetItemData(25);
                            if (itemMax != null)
                            {
                                // The item must hold a boxed double for this unboxing cast to
                                // succeed.
                                float fMaxItemX = (float)(double)itemMax;
                                if (fMaxItemX > 0) xMax = fMaxItemX;
                            }
                        }
                        if (xMax > 0 && fEndXPic > xMax) fEndXPic = xMax;
                    }
                  
                    // The bounds are padded by 0.1 and rounded to one decimal: a maximum of 2.34
                    // becomes 2.4 and a minimum of -1.26 becomes -1.4. Otherwise, including for
                    // every non-Flex sensor, the y widening above is discarded.
                    if (ecv.SensorInfo.IsFlexP3() && fStartYUnzoom < float.MaxValue && fEndYUnzoom > float.MinValue)
                    {
                        fEndYUnzoom = (float)Math.Round(fEndYUnzoom + 0.1f, 1);                        
                        fStartYUnzoom = (float)Math.Round(fStartYUnzoom - 0.1f, 1);

                        // The picture y range only grows to include the unzoomed range; it is
                        // never narrowed here.
                        if (fStartYPic > fStartYUnzoom) fStartYPic = fStartYUnzoom;
                        if (fEndYPic < fEndYUnzoom) fEndYPic = fEndYUnzoom;
                    }
                    else
                    {
                        fStartYUnzoom = fStartYPic;
                        fEndYUnzoom = fEndYPic;
                    }

                    // This one-shot flag is cleared on first use, so only the first curve set
                    // moves the shown y range to the unzoomed range.
                    if (bUnzoomToFirstCurve)
                    {
                        bUnzoomToFirstCurve = false;
                        fEndYShow = fEndYUnzoom;
                        fStartYShow = fStartYUnzoom;

                        calcBitmapSize();
                        getBitmap();
                    }                   
                }
            }
            // Rebuilding here discards any x zoom, because the shown and backup ranges are both
            // reset to the full picture.
            if (bReNewPicture) if (fXStartPic != fStartXPic || fXEndPic != fEndXPic)
                {
                    fEndXShow = fEndXBack = fEndXPic;
                    fStartXShow = fStartXBack = fStartXPic;
                    calcBitmapSize();
                    getBitmap();
                }

            return bSetBackupNeeded;
        }

        /// <summary>
        /// Sets context-menu visibility. Printing needs DtmLicence 1, writing needs
        /// PrivateDialogEnabled, and both are false without a context. Open is hidden in the
        /// multi-viewer, and save, print and notes also need data.
        /// </summary>
        private void ShowContextMenuWithData(bool bWithData)
        {
            bool bCanPrint = false;
            bool bIsMultiView = false;
            bool bCanWrite = false;

            if (eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer) bIsMultiView = true;

            if (context != null)
            {
                bCanPrint = context.DtmLicence == 1;
                bCanWrite = context.PrivateDialogEnabled;
            }
            miFileOpen.Visible = helper.miFileOpenVisible && bCanWrite && !bIsMultiView;
            miFileSaveAs.Visible = helper.miFileSaveAsVisible && bWithData && bCanPrint && bCanWrite;
            miFile.Visible = false;
            // The File entry is shown only if at least one of its children is visible, so this
            // must run after those children have been set.
            foreach (MenuItem mi in miFile.MenuItems) { if (mi.Visible) { miFile.Visible = true; break; } }
            // The notes button also requires DTM or MultiViewer mode, and it is hidden while a
            // service record is being recorded unless the state is offline.
            btnNotizen.Visible = bWithData && bCanPrint && context != null && (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM || eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer)
                && (helper.ServiceRecordState != EchoManager.ServiceRecordStates.record || helper.State == EchoManager.States.offline);
            // Time scroll is only enabled or disabled; its visibility is not set here, yet
            // menuItem2 copies it.
            miTimeScroll.Enabled = bWithData;
            miFilePrint.Visible = bWithData && bCanPrint && bCanWrite;
            // The three menuItem entries copy the visibility of File, time scroll and print so
            // each follows the item it accompanies.
            menuItem1.Visible = miFile.Visible;
            menuItem2.Visible = miTimeScroll.Visible;
            menuItem3.Visible = miFilePrint.Visible;
        }

        /// <summary>
        /// These call the click handlers with null EventArgs, so those handlers must not read e.
        /// </summary>
        public void PrintCurrentView() { miFilePrint_Click(this, null); }
        public void ZoomSettings() { this.menuItemZoomSettings_Click(this, null); }

        /// <summary>
        /// Stores the id in both branches; a negative id hides the point info and any other id
        /// shows it. ShowInfoOfPoint runs before the repaint so the repaint uses the updated info.
        /// </summary>
        public void SetSelectedEchoDataIdNo(int iIdNo)
        {
            if (iIdNo >= 0)
            {
                iIdNrOfDataToShow = iIdNo;
                bInfoOfPointIsVisible = true;

                ShowInfoOfPoint();
                panelBitmapPaint();
            }
            else
            {
                iIdNrOfDataToShow = iIdNo;
                bInfoOfPointIsVisible = false;
                ShowInfoOfPoint();
                panelBitmapPaint();
            }
        }

        /// <summary>
        /// Returns true for Left, Right, Up and Down even when nothing moves; only Left and Right
        /// set a direction, and nothing changes unless the echo curve is active. On P3 it finds the
        /// current id in EchoDatenP3 and steps to the neighbour only if that exists and its Ort
        /// lies strictly inside the shown x range. For example, with ids 5, 7 and 9 and current id
        /// 7, Right selects 9 only when 9's Ort is visible.
        /// </summary>
        private bool MoveSelectedEcho(Keys keyData)
        {
            bool bMoved = false;
            int iDirection = 0;
            bool bDone = false;

            switch (keyData)
            {
                case Keys.Left:
                    iDirection = -1;
                    bMoved = true;
                    break;
                case Keys.Right:
                    iDirection = 1;
                    bMoved = true;
                    break;
                case Keys.Up:
                case Keys.Down:
                    bMoved = true;
                    break;
                default:
                    break;
            }
            if (bEchoCurveActive && iDirection != 0)
            {
                if (context.Plattform == "P3" && edtP3 != null)
                {
                    for (int i = 0; i < edtP3.EchoDatenP3.Length; i++)
                    {
                        if (edtP3.EchoDatenP3[i].IdNr == iIdNrOfDataToShow)
                        {
                            if (i + iDirection < edtP3.EchoDatenP3.Length && i + iDirection >= 0 &&
                                edtP3.EchoDatenP3[i + iDirection].Ort > fStartXShow && edtP3.EchoDatenP3[i + iDirection].Ort < fEndXShow)
                                iIdNrOfDataToShow = edtP3.EchoDatenP3[i + iDirection].IdNr;
                            // Finding the current id ends the search even when the neighbour was
                            // rejected, so the event below fires with the id unchanged.
                            bDone = true;
                            break;
                        }
                    }
                }
                // Without a match, or off P3, the move is delegated to ShowInfoOfPoint using the
                // last echo position and the direction.
                if (!bDone)
                {
                    ShowInfoOfPoint(iXPositionOfLastEcho, iYPositionOfInfo, iDirection);
                }
                else if (selectedEchoDataIdNo != null) selectedEchoDataIdNo(iIdNrOfDataToShow);

                panelBitmapPaint();
                // Focus ends on buttonKeyControls, whose handle PreFilterMessage checks, so later
                // arrow presses keep moving the echo.
                panelBitmap.Focus();
                buttonKeyControls.Focus();
            }
            return bMoved;
        }

        private void miLoadFromDevice_Click(object sender, EventArgs e)
        {
            // The handler raises getSavedCurvesFromSensor only if it has subscribers.
            if (getSavedCurvesFromSensor != null) getSavedCurvesFromSensor();
        }

        /// <summary>
        /// Restores pFrame's saved location and size, turns off AutoScroll and drops the reference,
        /// so a second call does nothing until pFrame is set again.
        /// </summary>
        private void ResetFrameSize()
        {
            if (pFrame != null)
            {
                pFrame.Location = rectFrame.Location;
                pFrame.Size = rectFrame.Size;
                pFrame.AutoScroll = false;
                pFrame = null;
            }
        }


        /// <summary>
        /// Draws the text rotated -90 degrees, reading bottom to top, into a temporary bitmap whose
        /// width is the text height + 1 and whose height is the text width + 1, then copies it onto
        /// gr. The translate-then-rotate pair places the text's start at the bitmap's bottom-left
        /// edge.
        /// </summary>
        void DrawVerticalText(Graphics gr, String sText, Font font, Brush textColor
                                , int iPosX, int iPosY, StringFormat sf)
        {
            SizeF size = gr.MeasureString(sText, fnt);
            Bitmap b = new Bitmap((int)size.Height + 1, (int)size.Width + 1);
            Graphics newgr = Graphics.FromImage(b);
            newgr.TextRenderingHint = textRenderingHint;
            newgr.TranslateTransform(0, b.Width);
            newgr.RotateTransform(-90);
            newgr.DrawString(sText, font, textColor, b.Width - b.Height, 0);
            newgr.ResetTransform();
            newgr.Flush();
            newgr.Dispose();

            int ix = 0;
            int iy = 0;
            // Because the text is upright, Alignment, which runs along the text, shifts the image
            // vertically, and LineAlignment shifts it horizontally. For example, Center alignment
            // moves it up by half its height so it is centred on iPosY.
            if ((sf.Alignment & StringAlignment.Center) == StringAlignment.Center)
                iy = -b.Height / 2;
            else if ((sf.Alignment & StringAlignment.Far) == StringAlignment.Far)
                iy = -b.Height;

            if ((sf.LineAlignment & StringAlignment.Center) == StringAlignment.Center)
                ix = -b.Width / 2;
            else if ((sf.LineAlignment & StringAlignment.Far) == StringAlignment.Far)
                ix = -b.Width;

            gr.DrawImage(b, iPosX + ix, iPosY + iy);
            // The temporary bitmap and its Graphics are both disposed inside this method.
            b.Dispose();
        }

        /// <summary>
        /// On a Flex device in DTM mode, the view panel is shown, the free-view choice needs
        /// DtmUser of at least 1, and the curve checkboxes appear only while free view is checked.
        /// Otherwise the curve panel is always shown. In both cases the comparison panel appears
        /// only if its height exceeds 1, and the options panel is hidden.
        /// </summary>
        private void dockedDialogCurveSelectAnchor_MouseHover(object sender, EventArgs e)
        {
            if (P3Functions.IsFlex(context.DeviceTypeId) && (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM))
            {
                panelCurveSelectView.Visible = true;
                panelCurveSelectComp.Visible = panelCurveSelectComp.Height > 1;
                radioButtonViewFree.Visible = (int)context.DtmUser >= 1;
                if (radioButtonViewFree.Checked)
                {
                    panelCurveSelectCurve.Visible = true;
                    checkBoxCurveSel1.Visible = bCheckBoxCurveSel1Visible;
                    checkBoxCurveSel2.Visible = bCheckBoxCurveSel2Visible;
                    checkBoxCurveSel3.Visible = bCheckBoxCurveSel3Visible;
                    checkBoxCurveSel4.Visible = bCheckBoxCurveSel4Visible;
                    checkBoxCurveSel5.Visible = bCheckBoxCurveSel5Visible;
                    checkBoxCurveSelComp.Visible = bCheckBoxCurveSelCompVisible;
                }
            }
            else
            {
                panelCurveSelectView.Visible = false;
                panelCurveSelectComp.Visible = panelCurveSelectComp.Height > 1;
                panelCurveSelectCurve.Visible = true;
                checkBoxCurveSel1.Visible = bCheckBoxCurveSel1Visible;
                checkBoxCurveSel2.Visible = bCheckBoxCurveSel2Visible;
                checkBoxCurveSel3.Visible = bCheckBoxCurveSel3Visible;
                checkBoxCurveSel4.Visible = bCheckBoxCurveSel4Visible;
                checkBoxCurveSel5.Visible = bCheckBoxCurveSel5Visible;
                checkBoxCurveSelComp.Visible = bCheckBoxCurveSelCompVisible;
            }
            panelCurveOptions.Visible = false;
        }

        /// <summary>
        /// This static table is shared by every instance and built lazily on the first click; it
        /// maps checkbox Tag strings to switch indices.
        /// </summary>
        static System.Collections.Hashtable htP3CurveOpt;
        /// <summary>
        /// Works only from the sender's Tag, so it serves any checkbox whose Tag is a key of the
        /// table. Most cases store the flag, raise the matching event if subscribed and rebuild the
        /// bitmap; the curve cases also persist with SaveSettings("CurveAct").
        /// </summary>
        private void checkBoxCurveSel1_Click(object sender, EventArgs e)
        {
            if (htP3CurveOpt == null)
            {
                htP3CurveOpt = new System.Collections.Hashtable(34, 0.5f);
                htP3CurveOpt.Add("bBaselineCurveActive", 0);
                htP3CurveOpt.Add("bDifferenceBaselineCurveActive", 1);
                htP3CurveOpt.Add("bRawCurveVoltActive", 2);
                htP3CurveOpt.Add("bDetectionCurveVoltPosActive", 3);
                htP3CurveOpt.Add("bDetectionCurveVoltNegActive", 4);
                htP3CurveOpt.Add("bEchoCurveActive", 5);
                htP3CurveOpt.Add("bDetectionCurveActive", 6);
                htP3CurveOpt.Add("bRawCurveActive", 7);
                htP3CurveOpt.Add("bErrorCurveActive", 8);
                htP3CurveOpt.Add("bEchoCurveComparisonActive", 9);
                htP3CurveOpt.Add("bOverfillActive", 10);
                htP3CurveOpt.Add("bFocusAreaActive", 11);
                htP3CurveOpt.Add("bEchoCurveLogActive", 12);
                htP3CurveOpt.Add("bOptionsExtended", 13);
                htP3CurveOpt.Add("bOptionsHighres", 14);
                htP3CurveOpt.Add("bEchoDataTableVisible", 15);
                htP3CurveOpt.Add("bOptionsLegende", 16);
            }
            CheckBox check = sender as CheckBox;
            string sTag = check.Tag.ToString();
            object iOption;
            // A tag missing from the table looks up as null and the click is ignored.
            if (sTag != null && (iOption = htP3CurveOpt[sTag]) != null)
            {
                switch ((int)iOption)
                {
                    case 0:	// "bBaselineCurveActive"
                        bBaselineCurveActive = check.Checked;
                        if (baselineCurveSelected != null) baselineCurveSelected(bBaselineCurveActive);
                        getBitmap();
                        break;
                    case 1:	// "bDifferenceBaselineCurveActive"
                        bDifferenceBaselineCurveActive = check.Checked;
                        if (differenceBaselineCurveSelected != null) differenceBaselineCurveSelected(bDifferenceBaselineCurveActive);
                        getBitmap();
                        break;
                    case 2:	// "bRawCurveVoltActive"
                        bRawCurveVoltActive = check.Checked;
                        if (rawCurveVoltCurveSelected != null) rawCurveVoltCurveSelected(bRawCurveVoltActive);
                        getBitmap();
                        break;
                    case 3:	// "bDetectionCurveVoltPosActive"
                        bDetectionCurveVoltPosActive = check.Checked;
                        if (detectionVoltCurveSelected != null) detectionVoltCurveSelected(bDetectionCurveVoltPosActive);
                        getBitmap();
                        break;
                    // This case raises the same event as the positive threshold, passing the
                    // negative flag.
                    case 4:	// "bDetectionCurveVoltNegActive"
                        bDetectionCurveVoltNegActive = check.Checked;
                        if (detectionVoltCurveSelected != null) detectionVoltCurveSelected(bDetectionCurveVoltNegActive);
                        getBitmap();
                        break;
                    case 5:	// "bEchoCurveActive"
                        bEchoCurveActive = check.Checked;
                        if (echoCurveSelected != null) echoCurveSelected(bEchoCurveActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 6:	// "bDetectionCurveActive"
                        bDetectionCurveActive = check.Checked;
                        if (detectionCurveSelected != null) detectionCurveSelected(bDetectionCurveActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 7:	// "bRawCurveActive"
                        bRawCurveActive = check.Checked;
                        if (rawCurveSelected != null) rawCurveSelected(bRawCurveActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 8:	// "bErrorCurveActive"
                        bErrorCurveActive = check.Checked;
                        if (errorCurveSelected != null) errorCurveSelected(bErrorCurveActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 9:	// "bEchoCurveComparisonActive"
                        bEchoCurveComparisonActive = check.Checked;
                        if (echoCurveComparisonSelected != null) echoCurveComparisonSelected(bEchoCurveComparisonActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 10:	// "bOverfillActive"
                        bOverfillActive = check.Checked;
                        if (overfillSelected != null) overfillSelected(bOverfillActive);
                        // Overfill and focus area also set bPosChanged before the rebuild.
                        bPosChanged = true;
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 11:	// "bFocusAreaActive"
                        bFocusAreaActive = check.Checked;
                        bPosChanged = true;
                        getBitmap();
                        break;
                    case 12:	// "bEchoCurveLogActive"
                        bEchoCurveLogActive = check.Checked;
                        if (echoCurveLogSelected != null) echoCurveLogSelected(bEchoCurveLogActive);
                        getBitmap();
                        SaveSettings("CurveAct");
                        break;
                    case 13:    //bOptionsExtended
                        bOptionsExtendedActive = check.Checked;
                        if (extendedRangeActive != null) extendedRangeActive(bOptionsExtendedActive);
                        // SetPictureSize(true) applies or lifts the x cap and rebuilds only if the
                        // x range actually changed.
                        SetPictureSize(true);
                        break;
                    case 14:    //bOptionsHighres
                        bOptionsHighresActive = check.Checked;
                        // The event receives 0 when high resolution is on and 1 when it is off.
                        if (resolutionChanged != null)
                            if (bOptionsHighresActive)
                                resolutionChanged(0);
                            else
                                resolutionChanged(1);
                        break;
                    case 15:
                        // Showing or hiding the echo table only raises showEchoTable; the bitmap
                        // is not rebuilt.
                        bEchoDataTableVisible = check.Checked;
                        if (showEchoTable != null) showEchoTable(check.Checked);
                        break;
                    case 16:    //bOptionsLegende
                        {
                            // The legend option only repaints; the bitmap is not rebuilt.
                            bOptionsLegendeActive = check.Checked;
                            panelBitmapPaint();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets Checked on each curve-select checkbox whose Tag equals tag, and a tag with no match
        /// changes nothing. Setting Checked in code does not raise Click, so the flag handlers do
        /// not run again.
        /// </summary>
        private void SetCurveSelCheckBox(string tag, bool isChecked)
        {
            if (checkBoxCurveSel1.Tag.ToString() == tag) checkBoxCurveSel1.Checked = isChecked;
            if (checkBoxCurveSel2.Tag.ToString() == tag) checkBoxCurveSel2.Checked = isChecked;
            if (checkBoxCurveSel3.Tag.ToString() == tag) checkBoxCurveSel3.Checked = isChecked;
            if (checkBoxCurveSel4.Tag.ToString() == tag) checkBoxCurveSel4.Checked = isChecked;
            if (checkBoxCurveSel5.Tag.ToString() == tag) checkBoxCurveSel5.Checked = isChecked;
            if (checkBoxCurveSelComp.Tag.ToString() == tag) checkBoxCurveSelComp.Checked = isChecked;
        }
        private void SetCurveOptCheckBox(string tag, bool isChecked)
        {
            if (checkBoxCurveOpt1.Tag.ToString() == tag) checkBoxCurveOpt1.Checked = isChecked;
            if (checkBoxCurveOpt2.Tag.ToString() == tag) checkBoxCurveOpt2.Checked = isChecked;
            if (checkBoxCurveOpt3.Tag.ToString() == tag) checkBoxCurveOpt3.Checked = isChecked;
            if (checkBoxCurveOpt4.Tag.ToString() == tag) checkBoxCurveOpt4.Checked = isChecked;
            if (checkBoxCurveOpt5.Tag.ToString() == tag) checkBoxCurveOpt5.Checked = isChecked;
        }

        /// <summary>
        /// Only P3 Flex devices get these volt-based tags, which bind the checkboxes to their flags
        /// in the click handler and in SetCurveSelCheckBox. Checkbox 5 starts hidden, and other
        /// devices keep their existing tags.
        /// </summary>
        private void InitCurveSelPanel()
        {

            if (context.Plattform == "P3" && P3Functions.IsFlex(context.DeviceTypeId))
            {
                checkBoxCurveSel1.Tag = "bRawCurveVoltActive";
                checkBoxCurveSel1.Text = "Echokurve";
                checkBoxCurveSel2.Tag = "bBaselineCurveActive";
                checkBoxCurveSel2.Text = "Bezugslinie";
                checkBoxCurveSel2.ForeColor = Color.Blue;
                checkBoxCurveSel3.Tag = "bDifferenceBaselineCurveActive";
                checkBoxCurveSel3.Text = "Differenzenkurve";
                checkBoxCurveSel3.ForeColor = Color.Black;
                checkBoxCurveSel4.Tag = "bDetectionCurveVoltPosActive";
                checkBoxCurveSel4.Text = "positive Detektionsschwelle";
                checkBoxCurveSel4.ForeColor = Color.Brown;
                checkBoxCurveSel5.Tag = "bDetectionCurveVoltNegActive";
                checkBoxCurveSel5.Text = "negative Detektionsschwelle";
                checkBoxCurveSel5.ForeColor = Color.Brown;
                checkBoxCurveSel5.Visible = false;
                checkBoxCurveSelComp.Tag = "bEchoCurveComparisonActive";
                checkBoxCurveSelComp.Text = "Echokurve der Inbetriebnahme";
                checkBoxCurveSelComp.ForeColor = Color.LightCoral;
            }
        }

        /// <summary>
        /// Showing the options panel hides all three selection panels, so options and curve
        /// selection are never open together.
        /// </summary>
        private void dockedDialogCurveOptionsAnchor_MouseHover(object sender, EventArgs e)
        {
            panelCurveOptions.Visible = true;
            panelCurveSelectView.Visible = false;
            panelCurveSelectComp.Visible = false;
            panelCurveSelectCurve.Visible = false;
        }

        /// <summary>
        /// Pushes the current flags into whichever checkboxes carry the matching tags, and raises
        /// showEchoTable again so its listener matches bEchoDataTableVisible.
        /// </summary>
        private void SetCheckBoxesChecked()
        {
            SetCurveOptCheckBox("bOptionsHighres", bOptionsHighresActive);
            SetCurveOptCheckBox("bOptionsExtended", bOptionsExtendedActive);
            SetCurveOptCheckBox("bOptionsLegende", bOptionsLegendeActive);
            SetCurveOptCheckBox("bFocusAreaActive", bFocusAreaActive);
            SetCurveOptCheckBox("bEchoDataTableVisible", bEchoDataTableVisible);
            if (showEchoTable != null) showEchoTable(bEchoDataTableVisible);
            SetCurveSelCheckBox("bEchoCurveActive", bEchoCurveActive);
            SetCurveSelCheckBox("bDetectionCurveActive", bDetectionCurveActive);
            SetCurveSelCheckBox("bErrorCurveActive", bErrorCurveActive);
            SetCurveSelCheckBox("bRawCurveActive", bRawCurveActive);
            SetCurveSelCheckBox("bEchoCurveComparisonActive", bEchoCurveComparisonActive);
            SetCurveSelCheckBox("bOverfillActive", bOverfillActive);
            SetCurveSelCheckBox("bRawCurveVoltActive", bRawCurveVoltActive);
            SetCurveSelCheckBox("bBaselineCurveActive", bBaselineCurveActive);
            SetCurveSelCheckBox("bDifferenceBaselineCurveActive", bDifferenceBaselineCurveActive);
            SetCurveSelCheckBox("bDetectionCurveVoltPosActive", bDetectionCurveVoltPosActive);
            SetCurveSelCheckBox("bDetectionCurveVoltNegActive", bDetectionCurveVoltNegActive);
        }
    }
}
