/*
 * CurveViewEvents groups a flags enum of view modes with the delegate types that CurveView and its
 * host use to call each other. The CurveView members here do several jobs. They compute the
 * horizontal picture range from the loaded shot `es`, set which context-menu items are visible,
 * and toggle the volt-curve layers, raising the matching delegate before redrawing with getBitmap.
 * They also draw rotated text. Left and Right arrow key-downs reach MoveSelectedEcho through
 * PreFilterMessage, but only while buttonKeyControls has focus. MoveSelectedEcho steps
 * iIdNrOfDataToShow to a neighbouring echo inside the visible range fStartXShow..fEndXShow and
 * then puts focus back on buttonKeyControls, so the next arrow key takes the same route.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Event declarations for the CurveView.
    /// </summary>
    public class CurveViewEvents
    {
        /// <summary>
        /// The values are single bits, but ShowContextMenuWithData compares the mode with ==, so a
        /// combined value such as DTM | MultiViewer matches neither of its tests there.
        /// </summary>
        [Flags]
        public enum CurveViewMode
        {
            /// <summary>
            /// The mode is not specfied.
            /// </summary>
            Other = 0,
            /// <summary>
            /// CurveViewMode for DTM.
            /// </summary>
            DTM = 1,
            /// <summary>
            /// CurveViewMode for MultiViewer.
            /// </summary>
            MultiViewer = 2,
            /// <summary>
            /// CurveViewMode for DTM-Comparison.
            /// </summary>
            DTM_Comparison = 4,
            /// <summary>
            /// CurveViewMode for DTM-Storage.
            /// </summary>
            DTM_Storage = 8
        }
        /// <summary>
        /// Delegate for the event, which is sent when a new curve is loaded from a file.
        /// </summary>
        /// <param name="sFlieName">name of the new file</param>
        public delegate void NewFileLoadedEvent(string sFlieName);
        public delegate int GetCurrentIndexEvent();
        /// <summary>
        /// Delegate for the event, which is sent when the speed of the timeline scrolling has changed.
        /// </summary>
        /// <param name="iSpeed">new speed of the timeline scrolling</param>
        public delegate void NewSpeedEvent(int iSpeed);
        /// <summary>
        /// Delegate for the event, which is sent when a new unit has been selected.
        /// </summary>
        /// <param name="iUnitId">the new unit, that has been selected</param>
        public delegate void UnitChangedEvent(int iUnitId);
        /// <summary>
        /// Delegate for the event, which is sent when a new resolution has been selected.
        /// </summary>
        /// <param name="iNewResolution">the new resolution that has been selected</param>
        public delegate void ResolutionChangedEvent(int iNewResolution);
        /// <summary>
        /// Delegate for the event, which is sent if one wants to get the settings of the viewer form.
        /// </summary>
        /// <returns>the settings of the viewer form</returns>
        public delegate ViewerSettings GetViewerSettingsEvent();
        /// <summary>
        /// Delegate for the event, which is sent if one wants to set the settings for the viewer form.
        /// </summary>
        /// <param name="vs">the settings of the viewer form</param>
        public delegate void SetSettingsToManagerEvent(ViewerSettings vs);
        /// <summary>
        /// Delegate for the event, which is sent if one ios in "echokurve"-mode and wants to activate/deactivate an extended range of view.
        /// </summary>
        /// <param name="bSelected">status of the setting</param>
        public delegate void ExtendedRangeActiveEvent(bool bSelected);
        /// <summary>
        /// Delegate for the event, which is sent if the echo table is activated/deactivated.
        /// </summary>
        /// <param name="bShow">status of the setting</param>
        public delegate void ShowEchoTableEvent(bool bShow);

        /// <summary>
        /// Each bool delegate from here on carries an on/off state; the click handlers below pass
        /// the flag after toggling it, so handlers receive the new state.
        /// </summary>
        public delegate void OverfillSelectedEvent(bool bSelected);

        public delegate void ErrorCurveSelectedEvent(bool bSelected);

        public delegate void RawCurveSelectedEvent(bool bSelected);

        public delegate void EchoCurveSelectedEvent(bool bSelected);

        /// <summary>
        /// Raised by miBaseline_Click with bBaselineCurveActive already inverted.
        /// </summary>
        public delegate void BaselineCurveSelectedEvent(bool bSelected);

        public delegate void DifferenceBaselineCurveSelectedEvent(bool bSelected);

        public delegate void RawCurveVoltCurveSelectedEvent(bool bSelected);

        public delegate void DetectionVoltCurveSelectedEvent(bool bSelected);

        public delegate void DetectionCurveSelectedEvent(bool bSelected);

        public delegate void EchodataActiveEvent(bool bSelected);

        /// <summary>
        /// Raised by MoveSelectedEcho after an arrow key, with the id that is now selected
        /// (unchanged if no neighbour qualified).
        /// </summary>
        public delegate void SelectedEchoDataIdNoEvent(int iIdNo);

        public delegate void EchoCurveComparisonSelectedEvent(bool bSelected);

        public delegate void EchoCurveLogSelectedEvent(bool bSelected);

        public delegate int GetNumberOfShotsEvent();

        public delegate void SetCurrentIndexEvent(int currentIndex);

        public delegate EchoShot GetCurrentShotEvent();

        public delegate bool FileIsTemporaryEvent();

        /// <summary>
        /// Raised by miLoadFromDevice_Click, which does nothing when no handler is attached.
        /// </summary>
        public delegate void GetSavedCurvesFromDeviceEvent();

        public delegate bool GetIsEchocurveLoadedFromDeviceEvent();

        public delegate bool PreviousShotEvent();

        public delegate bool NextShotEvent();

        public delegate bool FirstShotEvent();

        public delegate bool LastShotEvent();

        public delegate bool GetShotIsFromFileEvent();

        public delegate void ShowEchoEvent(EchodatenType edt);

        public delegate void ShowEchoP3Event(EchosDataP3 edtP3);

        public delegate bool PrintDocumentEvent(Bitmap img, string date, string filename, string shotNr, string[,] Echodata, string[,] StoerEchodata, string Note, PrintDetails details);

        public delegate string NewFileEvent();

        public delegate string OpenFileEvent();

        public delegate string SaveFileEvent();

        public delegate void StopRecordEvent();

        public delegate EchoManager.States GetStateEvent();

        public delegate EchoManager.Modes GetModeEvent();

        public delegate EchoManager.ServiceRecordStates GetServiceRecordStateEvent();

        public delegate EchoSensorInfo GetSensorInfoEvent();

        public delegate string GetFileNameEvent();

        public delegate string GetCommentEvent();

        public delegate void SetCommentEvent(string sComment);

        public delegate void StartRecordEvent();
    }

    /// <summary>
    /// Window/UserControl for displaying a curve and evaluating its echoes.
    /// </summary>
    public partial class CurveView : System.Windows.Forms.UserControl, ICurveViewBase, IMessageFilter
    {
        /// <summary>
        /// Recomputes fStartXPic and fEndXPic from the shot `es`. It returns true when the view was
        /// showing the whole picture and the curve length (item 8) changed, so the caller can treat
        /// the zoom as reset. With bReNewPicture set and the range changed, the show and back
        /// ranges are reset to the full picture and the bitmap is rebuilt. When `es` is null the
        /// range is left as it was, but bPosChanged is still set.
        /// </summary>
        private bool SetPictureSize(bool bReNewPicture)
        {
            bool bZoomReset = false;
            bPosChanged     = true;

            // The old bounds are kept so the bReNewPicture branch can tell whether anything moved.
            float fOldXPic = fStartXPic;
            float fOldZPic = fEndXPic;

            if (es != null)
            {
                // standard: the starting point of the echo curve should be positioned as far left as possible
                fStartXPic = 0;

                // Item 8 holds the curve length; a value of zero or less leaves fEndXPic at its
                // previous value.
                double dLength = DtmMethodsBase.DoubleParse(es.GetItemData(8).ToString());
                if (dLength > 0)
                {
                    float fLength = (float)dLength;
                    // fStartXPic was just set to 0, so this only reports a reset when the view
                    // starts at 0 and ends exactly at the old end. Example: picture and view
                    // 0..10, new length 12 gives true; a zoomed view 2..8 gives false.
                    if (fEndXShow == fEndXPic && fStartXShow == fStartXPic && fLength != fEndXPic)
                    {
                        bZoomReset = true;
                    }
                    fEndXPic = fLength;
                }

                // On P3 the start is pulled left to the most negative start among the curves in
                // items 20, 21, 22, 24, 32, 33 and 34. Example: XOffset 0.5 gives -0.5 < 0, so the
                // start becomes -0.5; XOffset -0.3 gives 0.3, which changes nothing. A non-null
                // item of another type throws InvalidCastException at the cast.
                if (context.Plattform == "P3")
                {
                    CurveDataP3 cdP3 = (CurveDataP3)es.GetItemData(22);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(21);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(20);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(24);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(33);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(34);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }
                    cdP3 = (CurveDataP3)es.GetItemData(32);
                    if (cdP3 != null)
                    {
                        if (-cdP3.XOffset < fStartXPic)
                        {
                            fStartXPic = (float)(-cdP3.XOffset);
                        }
                    }

                    // Without the extended option, the start found from the offsets is discarded
                    // again, so it survives only when miOptionsExtended is checked.
                    if (!miOptionsExtended.Checked)
                    {
                        // standard: the range of the echo curve should end at its measuring range end or - if existing - at the total range end
                        float fStandardMeasuringRange = 0.0f;

                        fStartXPic = 0;

                        if (es != null && es.Items[27] != null)
                        {
                            object oAdditionalInformation = es.GetItemData(27);
                            if (oAdditionalInformation != null)
                            {
                                AdditionalInformationEchoCurveP3 impEC = oAdditionalInformation as AdditionalInformationEchoCurveP3;
                                // The standard range is vessel height plus the additional range,
                                // and it is used only when positive.
                                float range = (float)(impEC.VesselHeight + impEC.AddRange);
                                if (range > 0)
                                {
                                    fStandardMeasuringRange = range;
                                }
                            }

                        }
                        // Item 25 is a fallback used only when item 27 gave no positive range; the
                        // unboxing cast requires the item to be a boxed double.
                        if (fStandardMeasuringRange == 0.0f && es.Items[25] != null)
                        {
                            object oMeasuringRangeEnd = es.GetItemData(25);
                            if (oMeasuringRangeEnd != null)
                            {
                                // the range of the echo curve should end at its measuring range end
                                float mreTemp = (float)(double)oMeasuringRangeEnd;
                                if (mreTemp > 0)
                                {
                                    fStandardMeasuringRange = mreTemp;
                                }
                            }
                        }

                        // The clamp only ever shrinks the end. Example: end 20 with standard range
                        // 15 becomes 15, while end 10 stays 10.
                        if (fStandardMeasuringRange > 0 && fEndXPic > fStandardMeasuringRange)
                        {
                            fEndXPic = fStandardMeasuringRange;
                        }
                    }
                }
            }

            // resize width - if it was enlarged
            if (bReNewPicture)
            {
                // Y bounds are reset to the picture too, although they are not recomputed here;
                // the bitmap size is recalculated before getBitmap is called.
                if (fOldXPic != fStartXPic || fOldZPic != fEndXPic)
                {
                    fEndXShow = fEndXBack = fEndXPic;
                    fStartXShow = fStartXBack = fStartXPic;
                    fEndYShow = fEndYBack = fEndYPic;
                    fStartYShow = fStartYBack = fStartYPic;

                    calcBitmapSize();

                    getBitmap();
                }
            }

            return (bZoomReset);
        }

        /// <summary>
        /// Sets the context-menu items from four inputs: whether data is loaded, the licence
        /// (DtmLicence == 1), whether the private dialog is enabled, and the view mode. With a null
        /// context, licence and private dialog count as false, so only the items that need data
        /// alone can appear.
        /// </summary>
        private void ShowContextMenuWithData(bool bWithData)
        {
            bool bLicence = false;
            bool bInAddingMode = false;
            bool bPrivateDialog = false;
            bool bCurvecomparingMode = false;

            bInAddingMode = eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer;
            bCurvecomparingMode = eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Storage;

            if (context != null)
            {
                bLicence = context.DtmLicence == 1;
                bPrivateDialog = context.PrivateDialogEnabled;
            }

            // DTM-GUI-The_curve_dialog-Menus
            miFileOpen.Visible = bPrivateDialog && !bInAddingMode;
            // Open does not depend on bWithData, so it can be offered on an empty view, while New,
            // Save As, Note and Print need loaded data.
            miFileNew.Visible = bWithData && bLicence && !bInAddingMode;
            miFileSaveAs.Visible = bWithData && bLicence && bPrivateDialog;
            menuItem5.Visible = bWithData && bLicence;              // separator line before print
            miFileNote.Visible = bWithData && bLicence;
            menuItem2.Visible = bWithData;
            miCurve.Visible = bWithData;
            miSpeed.Visible = bWithData;
            miOptions.Visible = bWithData;
            miTimeScroll.Visible = bWithData;
            menuItem3.Visible = bWithData;
            // Print has the same conditions as Save As: data, licence and the private dialog.
            miFilePrint.Visible = bWithData && bLicence && bPrivateDialog;
            miInfo.Visible = bWithData;
        }

        #region Methods and Functions for Data-Printing

        /// <summary>
        /// Uses the same code path as the Print menu item; the event args passed are null.
        /// </summary>
        public void PrintCurrentView()
        {
            miFilePrint_Click(this, null);
        }

        #endregion

        #region IMessageFilter Members

        /// <summary>
        /// Opens the zoom settings through the menu handler, passing null event args.
        /// </summary>
        public void ZoomSettings()
        {
            menuItemZoomSettings_Click(this, null);
        }

        /// <summary>
        /// Both branches store the id; a negative id such as -1 hides the point info and any other
        /// id shows it, and either way the info and the panel are refreshed. Unlike
        /// MoveSelectedEcho, this does not raise SelectedEchoDataIdNoEv.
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
        /// Returns true for all four arrow keys so the caller can consume them, but only Left (-1)
        /// and Right (+1) move the selection, and only while the echo curve layer is active.
        /// </summary>
        private bool MoveSelectedEcho(System.Windows.Forms.Keys keyData)
        {
            bool bRet = false;
            int iStep = 0;
            bool bOk = false;

            switch (keyData)
            {
                case Keys.Left:
                    iStep = -1;
                    bRet = true;
                    break;
                case Keys.Right:
                    iStep = 1;
                    bRet = true;
                    break;
                case Keys.Up:
                    bRet = true;
                    break;
                case Keys.Down:
                    bRet = true;
                    break;
            }

            if (bEchoCurveActive == true)
            {
                if (iStep != 0)
                {
                    // On P2 the current id is looked up in EchoDatenEK, and the neighbour at i +
                    // iStep is taken only if it exists and its OrtKorr lies strictly inside the
                    // visible range scaled by 100. Example: view 1.0..5.0 needs 100 < OrtKorr <
                    // 500.
                    if (context.Plattform == "P2")
                    {
                        if (edt != null)
                        {
                            for (int i = 0; i < edt.EchoDatenEK.Length; i++)
                            {
                                if (edt.EchoDatenEK[i].IdNr == iIdNrOfDataToShow)
                                {
                                    if (i + iStep < edt.EchoDatenEK.Length && i + iStep >= 0)
                                    {
                                        if (edt.EchoDatenEK[i + iStep].OrtKorr > fStartXShow * 100 && edt.EchoDatenEK[i + iStep].OrtKorr < fEndXShow * 100)
                                        {
                                            iIdNrOfDataToShow = edt.EchoDatenEK[i + iStep].IdNr;
                                        }
                                    }
                                    // Finding the current id counts as success even if no
                                    // neighbour qualified, so the selection simply stays put.
                                    bOk = true;
                                    break;
                                }
                            }
                        }
                    }
                    // On P3, Ort is compared with the visible range directly, without scaling.
                    if (context.Plattform == "P3")
                    {
                        if (edtP3 != null)
                        {
                            for (int i = 0; i < edtP3.EchoDatenP3.Length; i++)
                            {
                                if (edtP3.EchoDatenP3[i].IdNr == iIdNrOfDataToShow)
                                {
                                    if (i + iStep < edtP3.EchoDatenP3.Length && i + iStep >= 0)
                                    {
                                        if (edtP3.EchoDatenP3[i + iStep].Ort > fStartXShow && edtP3.EchoDatenP3[i + iStep].Ort < fEndXShow)
                                        {
                                            iIdNrOfDataToShow = edtP3.EchoDatenP3[i + iStep].IdNr;
                                        }
                                    }
                                    bOk = true;
                                    break;
                                }
                            }
                        }
                    }
                    // When the current id was not found, or no echo data exists for the platform,
                    // the step is handed to ShowInfoOfPoint with the last echo's x position
                    // instead.
                    if (bOk == false)
                    {
                        int iX = iXPositionOfLastEcho;
                        ShowInfoOfPoint(iXPositionOfLastEcho, iYPositionOfInfo, iStep);
                    }
                    else if (SelectedEchoDataIdNoEv != null)
                    {
                        SelectedEchoDataIdNoEv(iIdNrOfDataToShow);
                    }
                    // Focus ends on buttonKeyControls, the window PreFilterMessage checks, so the
                    // next arrow key is routed here again.
                    panelBitmapPaint();
                    panelBitmap.Focus();
                    buttonKeyControls.Focus();
                }
            }

            return bRet;
        }

        /// <returns>true, if the event shall be handled in new method PreFilterMessage, false if it should not be handled</returns>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            // The key code is the low 16 bits of WParam; WM_KEYDOWN is checked before it is used.
            System.Windows.Forms.Keys keyData = (System.Windows.Forms.Keys)((Int32)m.WParam & 0xFFFF);

            if (m.Msg == WM_KEYDOWN)
            {
                if (keyData == Keys.Left || keyData == Keys.Right)
                {
                    try
                    {
                        // Only key-downs aimed at buttonKeyControls are taken; returning true from
                        // an IMessageFilter stops the message from being dispatched further.
                        if (m.HWnd == buttonKeyControls.Handle)
                        {
                            return MoveSelectedEcho(keyData);
                        }
                    }
                    catch (Exception e)
                    {
                        // On an exception the error is written to debug output and false is
                        // returned, so the key reaches its window as usual.
                        System.Diagnostics.Debug.WriteLine("PreFilterMessage Error: " + e.Message, "CurveView");
                    }
                }
            }

            return false;
        }

        #endregion

        #region Buttons and Key

        private void miLoadFromDevice_Click(object sender, System.EventArgs e)
        {
            if (GetSavedCurvesFromDeviceEv != null)
            {
                GetSavedCurvesFromDeviceEv();
            }
        }

        #endregion

        #region resetPanel
        /// <summary>
        /// Puts pFrame back at the location and size saved in rectFrame and turns off scrolling.
        /// Clearing the reference makes a second call do nothing until pFrame is set again.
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
        #endregion

        #region  popup-data*/
        /// <summary>
        /// Inverts the flag, sets the check on miBaselineVolt, notifies the host with the new state
        /// and then redraws. miDifferenceBaseline_Click, miRawCurveVolt_Click and
        /// miDetectionVolt_Click follow the same order for their own flags.
        /// </summary>
        private void miBaseline_Click(object sender, System.EventArgs e)
        {
            bBaselineCurveActive = !bBaselineCurveActive;
            miBaselineVolt.Checked = bBaselineCurveActive;

            if (BaselineCurveSelectedEv != null)
            {
                BaselineCurveSelectedEv(bBaselineCurveActive);
            }
            getBitmap();
        }

        private void miDifferenceBaseline_Click(object sender, System.EventArgs e)
        {
            bDifferenceBaselineCurveActive = !bDifferenceBaselineCurveActive;
            miDifferenceBaselineVolt.Checked = bDifferenceBaselineCurveActive;

            if (DifferenceBaselineCurveSelectedEv != null)
            {
                DifferenceBaselineCurveSelectedEv(bDifferenceBaselineCurveActive);
            }
            getBitmap();
        }

        private void miRawCurveVolt_Click(object sender, System.EventArgs e)
        {
            bRawCurveVoltActive = !bRawCurveVoltActive;
            miRawCurveVolt.Checked = bRawCurveVoltActive;

            if (RawCurveVoltCurveSelectedEv != null)
            {
                RawCurveVoltCurveSelectedEv(bRawCurveVoltActive);
            }
            getBitmap();
        }

        private void miDetectionVolt_Click(object sender, System.EventArgs e)
        {
            bDetectionCurveVoltActive = !bDetectionCurveVoltActive;
            miDetectionVolt.Checked = bDetectionCurveVoltActive;

            if (DetectionVoltCurveSelectedEv != null)
            {
                DetectionVoltCurveSelectedEv(bDetectionCurveVoltActive);
            }
            getBitmap();
        }

        #endregion

        #region vertical text
        /// <summary>
        /// Renders the text into a separate bitmap whose sides are the measured size swapped,
        /// rotated so it reads bottom to top, and then copies that bitmap onto gr. The StringFormat
        /// alignments are mapped to offsets around iPosX and iPosY.
        /// </summary>
        private void DrawVerticalText(Graphics gr, string sText, Font font, Brush textColor, int iPosX, int iPosY, StringFormat sf)
        {
            SizeF sizeF = gr.MeasureString(sText, fnt);

            // Width comes from the text height and height from the text width, each rounded down
            // and plus one. Example: text 50 x 12 gives a 13 x 51 bitmap.
            Bitmap textBmp = new Bitmap((int)sizeF.Height + 1, (int)sizeF.Width + 1);

            Graphics textGr = Graphics.FromImage(textBmp);
            textGr.TextRenderingHint = textRenderingHint;
            // RotateTransform prepends, so points are rotated first, (x, y) to (y, -x), and then
            // shifted by (0, Width). For the 13 x 51 bitmap, drawing at x = 13 - 51 = -38 puts the
            // text start at (0, 51) and its end near (0, 1).
            textGr.TranslateTransform(0, textBmp.Width);
            textGr.RotateTransform(-90);
            textGr.DrawString(sText, font, textColor, textBmp.Width - textBmp.Height, 0);
            textGr.ResetTransform();
            textGr.Flush();
            textGr.Dispose();
            int xOffset = 0;
            int yOffset = 0;
            // Alignment is along the rotated text, so it shifts y: Center gives half the bitmap
            // height upward, and Far gives the full height. StringAlignment.Far (2) has no bit in
            // common with Center (1), so the tests do not overlap.
            if ((sf.Alignment & StringAlignment.Center) == StringAlignment.Center)
                yOffset = -textBmp.Height / 2;
            else if ((sf.Alignment & StringAlignment.Far) == StringAlignment.Far)
                yOffset = -textBmp.Height;
            // LineAlignment shifts x in the same way, using the bitmap width.
            if ((sf.LineAlignment & StringAlignment.Center) == StringAlignment.Center)
                xOffset = -textBmp.Width / 2;
            else if ((sf.LineAlignment & StringAlignment.Far) == StringAlignment.Far)
                xOffset = -textBmp.Width;

            gr.DrawImage(textBmp, iPosX + xOffset, iPosY + yOffset);
            textBmp.Dispose();

        }
        #endregion
    }
}
