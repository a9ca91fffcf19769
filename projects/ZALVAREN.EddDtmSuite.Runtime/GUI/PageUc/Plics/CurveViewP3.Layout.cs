/*
 * Lays out, labels and redraws an echo-curve view and runs its small note, info and zoom-settings
 * panels. Dictionary and Context are stored locally and also forwarded to helper. SetLocalizedText
 * turns dictionary keys into curve names, pushes them to helper and rebuilds its curves, then
 * labels menus and dialogs. Zoom settings keep distances in meters internally and convert to the
 * chosen unit only for display and input. ResizeCurveViewP3 places every child control relative to
 * panelBitmap and then rebuilds the bitmap. Several members read context, dictionary or ecv
 * without null checks, so Context and Dictionary need to be set before the control is localized,
 * shown or resized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Benutzersteuerelement für die Darstellung einer Echokurve.
    /// </summary>
    public partial class CurveViewP3 : UserControl, ICurveViewBase, IMessageFilter
    {

        /// <summary>
        /// Grows the drawing surface by iAddWidth and iAddHeight and copies the old image into the
        /// top-left corner, so existing content keeps its place. Both references are replaced, so
        /// the caller keeps drawing on the larger bitmap through the new Graphics. For example, a
        /// 400x300 bitmap with (50, 0) becomes 450x300.
        /// </summary>
        private void ResizePicture(ref Bitmap bmp, ref Graphics gr, int iAddWidth, int iAddHeight)
        {
            gr.Flush();
            Bitmap newBmp = new Bitmap(bmp.Width + iAddWidth, bmp.Height + iAddHeight);
            if (gr != null) gr.Dispose();
            gr = Graphics.FromImage(newBmp);
            gr.DrawImage(bmp, 0, 0);
            bmp = newBmp;
        }
        /// <summary>
        /// Empty handler; clicking the print preview panel does nothing here.
        /// </summary>
        private void panelPrintPreview_Click(object sender, EventArgs e)
        {
        }

        #region "Notiz"
        /// <summary>
        /// The note label mouse handlers have no body, so pressing, dragging or leaving the label
        /// has no effect.
        /// </summary>
        private void lblNote_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void lblNote_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void lblNote_MouseLeave(object sender, EventArgs e)
        {
        }

        private void lblNote_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Closes the note panel and restores the normal frame before the edited text is stored in
        /// note. The setComment callback is raised only when one is assigned.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            panelNote.Visible = false;
            ResetFrameSize();
            note = richTextBoxNote.Text;
            if (setComment != null) setComment(note);
        }

        /// <summary>
        /// Closes the note panel without reading richTextBoxNote, so note and the setComment
        /// callback stay untouched.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            panelNote.Visible = false;
            ResetFrameSize();
        }
        #endregion

        #region "Interface-Property's"
        /// <summary>
        /// Wörterbuch, set-only
        /// </summary>
        public TextProvider Dictionary
        {
            // Besides storing the dictionary, the setter relabels the distance texts of ecv. While
            // ecv is still null those four texts are left as they are.
            set
            {
                dictionary = value;
                helper.Dictionary = value;
                if (ecv != null)
                {
                    ecv.DistanzString = dictionary.Text("8");
                    ecv.DistanzTrennschicht = dictionary.Text("130");
                    ecv.DistanzFuellstand = dictionary.Text("dev_b_sId_825");
                    ecv.DistanzProzentString = dictionary.Text("9");
                }
            }
        }

        /// <summary>
        /// DTM-Kontext, set-only
        /// </summary>
        public DtmContext Context
        {
            // Stores the context, forwards it to helper and derives helper's three device-family
            // flags from DeviceTypeId. A null value fails once DeviceTypeId is read.
            set
            {
                context = value;
                helper.Context = value;
                // The context menu is offered with data only when es already exists.
                ShowContextMenuWithData(es != null);
                helper.IsFlex80 = P3Functions.IsFlex(context.DeviceTypeId);
                helper.IsPulsP3 = P3Functions.IsPuls(context.DeviceTypeId);
                helper.IsFmcwP3 = P3Functions.IsFmcw(context.DeviceTypeId);
            }
        }
        #endregion

        /// <summary>
        /// Namen der Kurven 
        /// </summary> 
        #region "Names"
        private void SetCurveNames()
        {
            // Comparison mode names only the echo and raw curves, both with the same text, and
            // blanks the rest. Baseline and threshold names are not assigned in that branch, so
            // they keep whatever they held before.
            if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Comparison)
            {
                sEchoCurveName = dictionary.Text("dev_a_sId_134"); // Echokurve                         
                sDetektionCurveName = "";
                sFalseSignalCurveName = "";
                sRawCurveName = dictionary.Text("dev_a_sId_134"); // Echokurve
                sEchoCurveComparisonName = ""; // Echokurve
                sOverfillName = "";
                //Hold
                sEchoCurveNameHold = dictionary.Text("dev_a_sId_150408_170606"); // Echokurve                         
                sDetektionCurveNameHold = "";
                sFalseSignalCurveNameHold = "";
                sRawCurveNameHold = dictionary.Text("dev_a_sId_150408_170606"); // Echokurve
                sOverfillNameHold = ""; // Overfill
            }
            else
            {
                sEchoCurveName = dictionary.Text("2807"); // Echokurve                      
                sDetektionCurveName = dictionary.Text("2806"); // Detektionskurve
                sFalseSignalCurveName = dictionary.Text("178"); // Störsignal
                sRawCurveName = dictionary.Text("dev_a_sId_89"); // Rohsignalkurve
                sEchoCurveComparisonName = dictionary.Text("dev_a_sId_134"); // Echokurve
                sOverfillName = dictionary.Text("dev_a_sId_384"); // Overfillkurve
                sBaselineCurve = dictionary.Text("2797");           // Baseline
                sDifferenceBaselineCurve = dictionary.Text("dev_b_sId_120410_133314");           // differenziert Baseline
                sDetectionTresholdCurvePos = dictionary.Text("dev_a_sId_130403_150158");
                sDetectionTresholdCurveNeg = dictionary.Text("dev_a_sId_130403_150229");

                //Hold
                sEchoCurveNameHold = dictionary.Text("2863"); // Echokurve                        
                sDetektionCurveNameHold = dictionary.Text("2864"); // Detektionskurve
                sFalseSignalCurveNameHold = dictionary.Text("2793"); // Störsignal
                sRawCurveNameHold = dictionary.Text("dev_a_sId_90"); // Rohsignalkurve
                sOverfillNameHold = dictionary.Text("dev_a_sId_386"); // Overfillkurve
                sBaselineCurveHold = dictionary.Text("2796");           // Baseline Hold
                sDifferenceBaselineCurveHold = dictionary.Text("dev_b_sId_120410_133805");           // differenziert Baseline Hold
                sDetectionTresholdCurvePosHold = dictionary.Text("dev_a_sId_130403_150249");
                sDetectionTresholdCurveNegHold = dictionary.Text("dev_a_sId_130403_150304");

            }
            // Only the live curve names go to helper; the Hold names stay in this class. SetCurves
            // runs after all names are set, so it sees the complete set.
            helper.sEchoCurveName = sEchoCurveName;                    // Echokurve
            helper.sDetektionCurveName = sDetektionCurveName;               // Detektionskurve
            helper.sFalseSignalCurveName = sFalseSignalCurveName;
            helper.sRawCurveName = sRawCurveName;
            helper.sEchoCurveComparisonName = sEchoCurveComparisonName;
            helper.sOverfillName = sOverfillName;         // Overfillkurve
            helper.sBaselineCurve = sBaselineCurve;         // Baseline
            helper.sDifferenceBaselineCurve = sDifferenceBaselineCurve;         // differenziert Baseline

            helper.sDetectionTresholdCurvePos = sDetectionTresholdCurvePos;
            helper.sDetectionTresholdCurveNeg = sDetectionTresholdCurveNeg;

            helper.SetCurves();
        }
        #endregion
        /// <summary>
        /// Methode, die die Texte des Dictionary-Objekts in die Eigenschaften des 
        /// Benutzersteuerelements schreibt.
        /// </summary>
        public void SetLocalizedText()
        {
            // Does nothing until a dictionary is set. It relies on context as well, because the
            // tag label is chosen from context.Plattform.
            if (dictionary != null)
            {
                SetCurveNames();

                sFilenameName = dictionary.Text("29953");
                // Assigning FileName to itself runs its setter again after sFilenameName has
                // changed.
                FileName = FileName;
                // The hold curve name and the hold checkbox share one key. The tooltip of
                // btCurveHold reads cbHold.Text later on.
                sHoldCurveName = dictionary.Text("2809");
                cbHold.Text = dictionary.Text("2809");

                menuItemUnZoom.Text = dictionary.Text("2831");
                miFile.Text = dictionary.Text("dev_b_sId_1");
                miTimeScroll.Text = dictionary.Text("2862");
                miFilePrint.Text = dictionary.Text("3368");
                miFileOpen.Text = dictionary.Text("3331");
                miLoadFromDevice.Text = dictionary.Text("2147");
                miUnit.Text = dictionary.Text("dev_a_sId_381"); // Einheit
                menuItemZoomSettings.Text = dictionary.Text("29521"); // Darstellung
                miFileSaveAs.Text = dictionary.Text("dev_c_sId_91");
                miInfo.Text = dictionary.Text("3398");
                labelInfo.Text = dictionary.Text("3398"); // & Service
                lblNote.Text = dictionary.Text("2880"); // Notiz
                btOK.Text = dictionary.Text("5"); // OK
                btCancel.Text = dictionary.Text("12"); // Abbrechen
                lblInfoDevName.Text = dictionary.Text("28") + ":"; // Gerätebezeichnung
                lblInfoDevSn.Text = dictionary.Text("1099") + ":"; // Serialnummer
                // A P3 platform gets the measuring-point label key; any other platform value gets
                // the other key.
                if (context.Plattform == "P3")
                    lblInfoDevTag.Text = dictionary.Text("dev_c_sId_235") + ":"; // Messstellenbezeichnung  
                else
                    lblInfoDevTag.Text = dictionary.Text("6052") + ":"; // Anhängebezeichnung

                lblZoomsettings.Text = dictionary.Text("29521"); // Darstellung
                lblZoomsettingsAmplitudeFrom.Text = dictionary.Text("6302"); // von
                lblZoomsettingsAmplitudeTo.Text = dictionary.Text("2073"); // bis
                lblZoomsettingsDistanceFrom.Text = dictionary.Text("6302"); // von
                lblZoomsettingsDistanceTo.Text = dictionary.Text("2073"); // bis                                                
                gbZoomsettingsAmplitude.Text = dictionary.Text("2706"); // Amplitude
                gbZoomsettingsDistance.Text = dictionary.Text("8"); // Distanz
                btZoomsettingsOK.Text = dictionary.Text("5"); // OK                                
                btZoomsettingsCancel.Text = dictionary.Text("12"); // Abbrechen

                dockedDialogCurveSelectAnchor.Text = dictionary.Text("6412"); // Kurvenauswahl
                dockedDialogCurveOptionsAnchor.Text = dictionary.Text("3419"); // Anzeige
                radioButtonViewBasic.Text = dictionary.Text("dev_a_sId_130419_153508"); // Grunddiagnose
                radioButtonViewError.Text = dictionary.Text("dev_a_sId_130419_153621"); // Störsignalausblendung
                radioButtonViewFree.Text = dictionary.Text("dev_a_sId_130419_153644"); // Freie Anzeige
                radioButtonViewNeg.Text = dictionary.Text("dev_a_sId_130419_153711"); // Messentdeckung_neg
                radioButtonViewPos.Text = dictionary.Text("dev_a_sId_130419_153740"); // Messentdeckung_pos
                btnNotizen.Text = dictionary.Text("dev_a_sId_130423_132229"); // Notizen
            }
        }

        /// <summary>
        /// Paints the cached Y-axis image at the origin. Until imgY exists the panel stays blank.
        /// </summary>
        private void panelY_Paint(object sender, PaintEventArgs e)
        {
            if (imgY != null) e.Graphics.DrawImage(imgY, 0, 0);
        }

        private void panelX_Paint(object sender, PaintEventArgs e)
        {
            // The X-axis image is drawn 6 pixels down. The min/max image follows at the top edge,
            // so it lies on top wherever the two overlap.
            if (imgX != null) e.Graphics.DrawImage(imgX, 0, 6);
            if (imgMinMax != null) e.Graphics.DrawImage(imgMinMax, 0, 0);
        }

        private void panelDist_Paint(object sender, PaintEventArgs e)
        {
            // The distance image is drawn 20 pixels up, so its top 20 rows fall outside the panel.
            if (imgDist != null) e.Graphics.DrawImage(imgDist, 0, -20);
        }

        private void CurveViewP3_VisibleChanged(object sender, EventArgs e)
        {
            // Repaints the plot when the control becomes visible. This is skipped while
            // panelBitmap has focus.
            if (Visible && !panelBitmap.Focused) panelBitmapPaint();
        }

        private void btInfoOK_Click(object sender, EventArgs e)
        {
            // Closes the info panel and restores the normal frame size.
            panelInfo.Visible = false;
            ResetFrameSize();
        }

        /// <summary>
        /// Key handlers for the plot panel have no body, so keys pressed there are not handled
        /// here.
        /// </summary>
        private void controlsPanelBitmap_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void controlsPanelBitmap_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Font für die Darstellung von Beschriftungen bzw. Text
        /// </summary>
        public Font Fnt
        {
            // The font is also applied to tbShotNr, so the shot-number box matches the curve
            // labels.
            get { return fnt; }
            set
            {
                fnt = value;
                tbShotNr.Font = value;
            }
        }

        /// <summary>
        /// Farbe der Positionsmarkierung
        /// </summary>
        public Color BarColor
        {
            // Stored only; the setter does not trigger a redraw.
            get { return barCol; }
            set { barCol = value; }
        }

        /// <summary>
        /// Textfarbe für die Darstellung von Beschriftungen bzw. Text
        /// </summary>
        public Color TextColor
        {
            get { return textCol; }
            set
            {
                // The text color is also applied to tbShotNr as its foreground color.
                textCol = value;
                tbShotNr.ForeColor = value;
            }
        }

        /// <summary>
        /// ID für die Messgröße, welche als x-Achse der Kurve dargestellt wird.
        /// </summary>
        public int UnitId
        {
            get
            {
                return iUnitId;
            }
            set
            {
                // The incoming id is first mapped to a HART unit id. The lookup table comes from
                // context.TypeData when available and otherwise from table 2.
                int newUnitId = value;
                UnitList unit;
                if (context != null && context.TypeData != null)
                    unit = new UnitList(context.TypeData.UnitTableSelection);
                else
                    unit = new UnitList(2);
                newUnitId = unit.GetHartUnit(newUnitId);
                // The label, ecv, point info and bitmap are refreshed only when the mapped id
                // actually changes. Setting the same unit again only updates the menu check marks.
                if (iUnitId != newUnitId)
                {
                    unit = new UnitList("HART");
                    iUnitId = newUnitId;
                    if (ecv != null) ecv.ShowUnit = iUnitId;
                    int iID = iUnitId;
                    // The zero-based distance unit has no label of its own here, so its label is
                    // the meter text.
                    if (iUnitId == (int)Units.DistanceInZeroValue)
                        iID = (int)Units.M;
                    labelX.Text = unit.Unit(iID);

                    bPosChanged = true;
                    ShowInfoOfPoint();
                    getBitmap();
                }
                // The menu check marks are set on every call. For a unit other than meters or feet
                // both items end up unchecked.
                miUnitM.Checked = (iUnitId == (int)Units.M);
                miUnitFt.Checked = (iUnitId == (int)Units.FT);
            }
        }

        public bool BNewFile
        {
            // Set-only; storing the flag has no side effect here.
            set
            {
                bNewFile = value;
            }
        }

        /// <summary>
        /// Diese Methode bewirkt, dass das Bild neu gezeichnet wird.
        /// </summary>
        public void RefreshPicture()
        {
            // Redraws the plot by repainting panelBitmap, without rebuilding the bitmap.
            panelBitmapPaint();
        }

        /// <summary>
        /// Fills the zoom dialog from the visible range. Amplitude values are shown as stored, and
        /// distances are converted from meters into the current unit. Values are formatted with at
        /// most three decimals, so 1.23456 shows as "1.235".
        /// </summary>
        private void menuItemZoomSettings_Click(object sender, EventArgs e)
        {
            // einheiten bestimmen 
            lblZoomsettingsAmplitudeFromUnit.Text = ShowAmplitudeUnit;
            lblZoomsettingsAmplitudeToUnit.Text = ShowAmplitudeUnit;

            lblZoomsettingsDistanceFromUnit.Text = ShowDistanceUnit;
            lblZoomsettingsDistanceToUnit.Text = ShowDistanceUnit;

            // Werte eintragen
            tbZoomsettingsAmplitudeFrom.Text = fStartYShow.ToString("0.###");
            tbZoomsettingsAmplitudeTo.Text = fEndYShow.ToString("0.###");

            // The zero-based distance unit is shown without conversion, matching how the OK
            // handler reads it back.
            if (iUnitId == (int)Units.DistanceInZeroValue)
            {
                tbZoomsettingsDistanceFrom.Text = fStartXShow.ToString("0.###");
                tbZoomsettingsDistanceTo.Text = fEndXShow.ToString("0.###");
            }
            else
            {
                tbZoomsettingsDistanceFrom.Text = UnitConversionTable.ConvertUnit(fStartXShow, (int)Units.M, iUnitId).ToString("0.###");
                tbZoomsettingsDistanceTo.Text = UnitConversionTable.ConvertUnit(fEndXShow, (int)Units.M, iUnitId).ToString("0.###");
            }

            // The panel is shown at full frame size before focus moves to the first textbox. This
            // lets the amplitude start value be typed at once.
            ShowFullFrame(panelZoomsettings);

            panelZoomsettings.Visible = true;
            panelZoomsettings.BringToFront();
            panelZoomsettings.Focus();
            tbZoomsettingsAmplitudeFrom.Focus();
        }

        /// <summary>
        /// Hides the dialog first, then reads the four values back. Distances are converted from
        /// the current unit into meters, the reverse of the opening step.
        /// </summary>
        private void btZoomsettingsOK_Click(object sender, EventArgs e)
        {
            panelZoomsettings.Visible = false;
            ResetFrameSize();

            fStartYShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsAmplitudeFrom.Text);
            fEndYShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsAmplitudeTo.Text);

            if (iUnitId == (int)Units.DistanceInZeroValue)
            {
                fStartXShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceFrom.Text);
                fEndXShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceTo.Text);
            }
            else
            {
                fStartXShow = (float)UnitConversionTable.ConvertUnit(DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceFrom.Text), iUnitId, (int)Units.M);
                fEndXShow = (float)UnitConversionTable.ConvertUnit(DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceTo.Text), iUnitId, (int)Units.M);
            }

            float h;

            // Reversed entries are swapped, so an amplitude typed from 10 to 2 becomes 2 to 10.
            if (fStartYShow > fEndYShow)
            {
                h = fStartYShow;
                fStartYShow = fEndYShow;
                fEndYShow = h;
            }

            if (fStartXShow > fEndXShow)
            {
                h = fStartXShow;
                fStartXShow = fEndXShow;
                fEndXShow = h;
            }

            // The Back and Pic ranges are only ever widened to contain the new visible range,
            // never shrunk. For example, a Back range of 0..20 with a new view of 15..25 becomes
            // 0..25.
            if (fStartXShow < fStartXBack) fStartXBack = fStartXShow;
            if (fEndXShow > fEndXBack) fEndXBack = fEndXShow;
            if (fStartYShow < fStartYBack) fStartYBack = fStartYShow;
            if (fEndYShow > fEndYBack) fEndYBack = fEndYShow;

            if (fStartXShow < fStartXPic) fStartXPic = fStartXShow;
            if (fEndXShow > fEndXPic) fEndXPic = fEndXShow;
            if (fStartYShow < fStartYPic) fStartYPic = fStartYShow;
            if (fEndYShow > fEndYPic) fEndYPic = fEndYShow;

            // The bitmap is rebuilt for the new ranges before the panel is repainted.
            getBitmap();
            panelBitmapPaint();
        }

        private void btZoomsettingsCancel_Click(object sender, EventArgs e)
        {
            panelZoomsettings.Visible = false;
            ResetFrameSize();
        }

        /// <summary>
        /// Leaving a button cancels a pending tooltip and hides one that is already showing.
        /// </summary>
        private void bt_MouseLeave(object sender, EventArgs e)
        {
            if (timerToolTip.Enabled) timerToolTip.Stop();
            if (lblToolTip.Visible) lblToolTip.Visible = false;
        }

        private void bt_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip is dismissed only when the pointer moved on both axes since the hover.
            // Movement along one axis alone leaves it in place. Both positions use the sender's
            // client coordinates.
            if (e.X != pMosuePosition.X && e.Y != pMosuePosition.Y)
            {
                if (timerToolTip.Enabled) timerToolTip.Stop();
                if (lblToolTip.Visible) lblToolTip.Visible = false;
            }
        }

        private void bt_MouseHover(object sender, EventArgs e)
        {
            // The hover point is saved in the sender's coordinates for the comparison in
            // bt_MouseMove. The text is picked by which button raised the event.
            pMosuePosition = (sender as Control).PointToClient(Control.MousePosition);
            lblToolTip.Text = "";
            if (sender == bt100Percent) lblToolTip.Text = dictionary.Text("dev_a_sId_29");
            else if (sender == btZoomModus) lblToolTip.Text = dictionary.Text("dev_a_sId_30");
            else if (sender == btShiftModus) lblToolTip.Text =  dictionary.Text("dev_a_sId_21");
            else if (sender == btFirst) lblToolTip.Text =  dictionary.Text("2834");
            else if (sender == btPrev) lblToolTip.Text = dictionary.Text("2835");
            else if (sender == btNext) lblToolTip.Text = dictionary.Text("2840");
            else if (sender == btLast) lblToolTip.Text = dictionary.Text("2841");
            else if (sender == btPlay) lblToolTip.Text = dictionary.Text("dev_a_sId_28");
            else if (sender == btStop) lblToolTip.Text = dictionary.Text("6380");
            else if (sender == btLoadFromDevice) lblToolTip.Text = dictionary.Text("2147");
            else if (sender == btCurveHold) lblToolTip.Text = cbHold.Text;

            // A button without a text, empty string included, stops the timer, so no tooltip
            // appears.
            if (lblToolTip.Text != "")
            {
                // The label is placed in this control's coordinates, centered under the cursor and
                // 20 pixels below it. With the cursor at (300,100) and a label 80 wide it goes to
                // (260,120).
                Point p = PointToClient(Control.MousePosition);
                lblToolTip.Location = new Point(p.X - lblToolTip.Width / 2, p.Y + 20);
                timerToolTip.Start();
            }
            else
                timerToolTip.Stop();
        }

        /// <summary>
        /// Shows the tooltip after the timer delay and stops the timer, so each hover shows it
        /// once.
        /// </summary>
        private void timerToolTip_Tick(object sender, EventArgs e)
        {
            lblToolTip.Visible = true;
            lblToolTip.BringToFront();
            timerToolTip.Stop();
        }

        /// <summary>
        /// Helptexte
        /// </summary>
        public HelpProvider helpProvider
        {
            get { return hp; }
            set { hp = value; }
        }
        /// <summary>
        /// On a Flex P3 sensor this turns on the baseline curve without rebuilding the bitmap.
        /// Other sensors turn on the error curve and redraw at once. It dereferences
        /// ecv.SensorInfo.
        /// </summary>
        public void ShowFalseSignal()
        {
            if (ecv.SensorInfo.IsFlexP3())
            {
                bBaselineCurveActive = true;
            }
            else
            {
                bErrorCurveActive = true;                
                getBitmap();
            }
            
        }
        public void SetStartOptions()
        {
            // Applies the start options without opening the false-signal view.
            SetStartOptions(false);
        }

        public void SetStartOptions(bool bStoersignal)
        {            
            // Resolution, display range and echo-table visibility come from the context's start
            // options, and the legend is always turned on. The echo-table callback is raised only
            // when one is assigned.
            bOptionsHighresActive = context.SpecificFunctionContext.StartOptions.HighResolution;
            bOptionsExtendedActive = context.SpecificFunctionContext.StartOptions.ExtendedDisplayRange;
            bOptionsLegendeActive = true;
            bEchoDataTableVisible = context.SpecificFunctionContext.StartOptions.EchoDataTable;
            if (showEchoTable != null) showEchoTable.Invoke(bEchoDataTableVisible);
            // Curve flags are copied from helper's visibility flags only when all curves are to be
            // loaded. Otherwise they keep their previous values.
            if (context.SpecificFunctionContext.StartOptions.LoadallCurves)
            {
                bEchoCurveActive = helper.bEchoCurveVisible;
                bDetectionCurveActive = helper.bDetectionCurveVisible;
                bErrorCurveActive = helper.bErrorCurveVisible;
                bRawCurveActive = helper.bRawCurveVisible;
                bEchoCurveComparisonActive = helper.bEchoCurveComparisonVisible;
                bOverfillActive = helper.bOverfillVisible;
                bRawCurveVoltActive = helper.bRawCurveVoltVisible;
                bBaselineCurveActive = helper.bBaselineCurveVisible;
                bDifferenceBaselineCurveActive = helper.bDifferenceBaselineCurveVisible;
                bDetectionCurveVoltPosActive = helper.bDetectionCurveVoltPosVisible;
                bDetectionCurveVoltPosActive = helper.bDetectionCurveVoltNegVisible;
                // The focus area is switched on only for the service and engineering tool user or
                // the login-service user.
                if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
                    bFocusAreaActive = true;
            }

            if (bStoersignal)
            {
                // On Flex P3 sensors the false-signal view is also selected through its radio
                // button.
                bOpenWithStoersignalausblendung = true;
                if (ecv.SensorInfo.IsFlexP3()) radioButtonViewError.Checked = true;
            }
            // Checkboxes are synced first, then the bitmap size is computed before the bitmap is
            // built, which depends on that size.
            SetCheckBoxesChecked();
            calcBitmapSize();
            getBitmap();
        }

        private void CurveViewP3_Resize(object sender, EventArgs e)
        {
            // Every resize of the control re-runs the full layout.
            ResizeCurveViewP3();
        }

        private void ResizeCurveViewP3()
        {
            // Layout runs only while visible. Hidden resizes are ignored until a later resize or
            // scroll-bar visibility change triggers it again.
            if (Visible)
            {
                // The plot rectangle is derived from DisplayRectangle plus fixed offsets. Every
                // other control is positioned from its edges.
                int left = iOffPanelBitmapLeft;
                int width = DisplayRectangle.Width + iOffPanelBitmapWidth;
                int right = left + width;

                int top = iOffPanelBitmapTop;
                int height = DisplayRectangle.Height + iOffPanelBitmapHeight;
                int bottom = top + height;

                int iAutoScrollWidth = AutoScrollMargin.Width;
                int iAutoScrollHeight = AutoScrollMargin.Height;

                int iScrollBarWidth = vScrollBar1.Width;
                int iScrollBarHeight = 0;

                int ix = vScrollBar1.Width;
                int iy = hScrollBar1.Height;

                // Without the shot-number track bar, the plot grows upward by the vertical scroll
                // bar's width. With top 40 and a width of 17 it becomes top 23, 17 pixels taller.
                if (!trackBarSelectShotNr.Visible)
                {
                    top = top - ix;
                    height = height + ix;
                }

                // Bargraph oben mit Schiebereglern
                trackBarSelectShotNr.Left = left + iOffTrackBarSeletShotNrLeft;
                trackBarSelectShotNr.Width = width + iOffTrackBarSeletShotNrWidth;

                // Panel für die Einheiten-Beschriftung der Y-Achse
                labelY.Left = left + iOffLabelYLeft;
                labelY.Top = top + iOffLabelYTop;

                // Panel für X-Achse oben
                panelDist.Left = left + iOffPanelDistLeft;
                panelDist.Top = top + iOffPanelDistTop;
                panelDist.Width = width + iOffPanelDistWidth;

                // vScrollBar1 für Y-Achse
                vScrollBar1.Left = left + iOffVScrollBar1Left;
                vScrollBar1.Top = top + iOffVScrollBar1Top;
                vScrollBar1.Height = height + iOffVScrollBar1Height;

                // Panel für Y-Achse
                panelY.Left = left + iOffPanelYLeft;
                panelY.Top = top + iOffPanelYTop;
                panelY.Height = height + iOffPanelYHeight;

                // Hauptgrafik
                panelBitmap.Left = left;
                panelBitmap.Top = top;
                panelBitmap.Width = width;
                panelBitmap.Height = height;

                // Panel für X-Achse
                panelX.Left = left + iOffPanelXLeft;
                panelX.Top = bottom + iOffPanelXTop;
                panelX.Width = width + iOffPanelXWidth;

                // Panel für die Einheiten-Beschriftung der X-Achse
                labelX.Left = right + iOffLabelXLeft;
                labelX.Top = bottom + iOffLabelXTop;

                // hscroll für X-Achse
                hScrollBar1.Left = left + iOffHScrollBar1Left;
                hScrollBar1.Top = bottom + iOffHScrollBar1Top;
                hScrollBar1.Width = width + iOffHScrollBar1Width;

                // The two docked anchors are stacked from the plot top and moved up if they would
                // overflow the control, but never above 0. With Height 300, anchors of 120 and 100
                // plus 6 and top 100, ySelect becomes 74.
                int ySelect = top;
                if (ySelect + dockedDialogCurveSelectAnchor.Height + dockedDialogCurveOptionsAnchor.Height + 6 > Height)
                {
                    ySelect = Height - (dockedDialogCurveSelectAnchor.Height + dockedDialogCurveOptionsAnchor.Height + 6);
                    if (ySelect < 0) ySelect = 0;
                }
                dockedDialogCurveSelectAnchor.Top = ySelect;
                dockedDialogCurveOptionsAnchor.Top = dockedDialogCurveSelectAnchor.Top + dockedDialogCurveSelectAnchor.Height + 6;

                // Anchors are right-aligned, one pixel beyond the control's right edge.
                dockedDialogCurveSelectAnchor.Left = Width - dockedDialogCurveSelectAnchor.Width + 1;
                dockedDialogCurveOptionsAnchor.Left = Width - dockedDialogCurveOptionsAnchor.Width + 1;
                // This later assignment wins, so the options anchor sits 4 pixels below the select
                // anchor.
                dockedDialogCurveOptionsAnchor.Top = dockedDialogCurveSelectAnchor.Top + dockedDialogCurveSelectAnchor.Height + 4;

                // Flex devices in DTM mode get the view-selection panel next to the select anchor.
                // The curve panel is stacked below it only in free view. The comparison panel goes
                // below the last placed panel, and only while it is taller than one pixel.
                if (P3Functions.IsFlex(context.DeviceTypeId) && eCurveViewMode == CurveViewEvents.CurveViewMode.DTM)
                {
                    panelCurveSelectView.Left = Width - dockedDialogCurveSelectAnchor.Width - panelCurveSelectView.Width + 1;
                    panelCurveSelectView.Top = dockedDialogCurveSelectAnchor.Top;

                    if (radioButtonViewFree.Checked)
                    {
                        panelCurveSelectCurve.Left = panelCurveSelectView.Left;
                        panelCurveSelectCurve.Top = panelCurveSelectView.Bottom - 1;

                        if (panelCurveSelectComp.Height > 1)
                        {
                            panelCurveSelectComp.Left = panelCurveSelectCurve.Left;
                            panelCurveSelectComp.Top = panelCurveSelectCurve.Bottom - 1;
                        }
                    }
                    else
                    {
                        if (panelCurveSelectComp.Height > 1)
                        {
                            panelCurveSelectComp.Left = panelCurveSelectView.Left;
                            panelCurveSelectComp.Top = panelCurveSelectView.Bottom - 1;
                        }
                    }
                }
                else
                {
                    // Here the curve panel takes the view panel's slot, positioned using the view
                    // panel's width.
                    panelCurveSelectCurve.Left = Width - dockedDialogCurveSelectAnchor.Width - panelCurveSelectView.Width + 1;
                    panelCurveSelectCurve.Top = dockedDialogCurveSelectAnchor.Top;
                    if (panelCurveSelectComp.Height > 1)
                    {
                        panelCurveSelectComp.Left = panelCurveSelectCurve.Left;
                        panelCurveSelectComp.Top = panelCurveSelectCurve.Bottom - 1;
                    }
                }

                panelCurveOptions.Left = Width - dockedDialogCurveOptionsAnchor.Width - panelCurveOptions.Width + 1;
                panelCurveOptions.Top = dockedDialogCurveOptionsAnchor.Top;

                // Tick marks are dropped when the shot range exceeds half the track bar width
                // minus 10. At 400 pixels the limit is 190, so 250 shots show no ticks.
                if (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum > trackBarSelectShotNr.Width / 2 - 10) // anzahl Kurven
                {
                    if (trackBarSelectShotNr.TickStyle != System.Windows.Forms.TickStyle.None)
                        trackBarSelectShotNr.TickStyle = System.Windows.Forms.TickStyle.None;
                }
                else
                {
                    if (trackBarSelectShotNr.TickStyle == System.Windows.Forms.TickStyle.None)
                        trackBarSelectShotNr.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
                }

                // The bitmap is resized and rebuilt only once ecv has sensor info.
                if (ecv != null && ecv.SensorInfo != null)
                {
                    calcBitmapSize();
                    getBitmap();
                }
            }
        }

        /// <summary>
        /// A scroll bar appearing or disappearing changes the available space, so the layout is
        /// recomputed.
        /// </summary>
        private void scrollBars_VisibleChanged(object sender, EventArgs e)
        {
            ResizeCurveViewP3();
        }
    }
}
