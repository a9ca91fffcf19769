/*
 * Renders the echo-curve plot into an off-screen bitmap and then updates the scroll bars and axis
 * bitmaps that go with it. panelBitmapPaint first works out where the current view sits inside the
 * prerendered curve image img. It then paints a white canvas in layers: adjustment-range shading,
 * focus bands, a leakage line, the grid, vessel and range markers, an optional legend, the curve
 * images, the frame and a message when there is no usable shot. Next it sets both scroll bars from
 * the shown window relative to the picture range, zooms ecv to that window and rebuilds the
 * bitmaps for panelX, panelY, panelY2 and panelDist. State is shared through fields: the shown,
 * back and picture ranges, the shot es and bNoPaintNow, which blocks painting while a scroll bar
 * is shown or hidden and makes the method run once more at its end. Exceptions inside the body are
 * written to Trace, with their inner-exception chain, instead of propagating.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// CurveView
    /// </summary>
    public partial class CurveView : System.Windows.Forms.UserControl, ICurveViewBase, System.Windows.Forms.IMessageFilter
    {
        #region Drawing

        /// <summary>
        /// panelBitmapPaint
        /// </summary>
        private void panelBitmapPaint()
        {
            // Every step runs inside the try, so a failure at any layer, such as a bad cast of
            // shot data, ends the paint and is traced instead of reaching the caller.
            try
            {
                // Nothing is drawn while bNoPaintNow is set, while the panel has zero width or
                // height (a Bitmap cannot have a zero size) or before img exists; in those cases
                // the canvas and scroll bars are left as they were.
                if (bNoPaintNow == false && panelBitmap.Width > 0 && panelBitmap.Height > 0 && img != null)
                {
                    // iX and iY are the pixel offsets at which img, the grid and the saved images
                    // are drawn, so that the shown window lines up with the panel; they stay 0
                    // when the back range is empty.
                    int iX = 0;
                    int iY = 0;

                    // Shown start minus back start, scaled to img pixels and negated to shift the
                    // image left. Example: back 0..10, shown start 2, img width 1000 gives iX =
                    // -200. The guard avoids a division by zero.
                    if (fEndXBack != fStartXBack)
                        iX = -1 * (int)Math.Round((double)((fStartXShow - fStartXBack) * img.Width / (fEndXBack - fStartXBack)));

                    // Y uses the top (end) values because pixel rows grow downward. Example: back
                    // Y 0..100, img height 500, shown end 80 gives iY = (80-100)*500/100 = -100,
                    // so the image is drawn 100 px higher.
                    if (fEndYBack != fStartYBack)
                        iY = (int)Math.Round((double)((fEndYShow - fEndYBack) * img.Height / (fEndYBack - fStartYBack)));

                    // The previous frame is disposed before it is replaced, which releases its GDI
                    // resources; the canvas is rebuilt on each call at the current panel size, so
                    // a resize is picked up on the next paint.
                    if (imgBitmap != null)
                        imgBitmap.Dispose();

                    imgBitmap = new Bitmap(panelBitmap.Width, panelBitmap.Height);
                    Graphics g = Graphics.FromImage(imgBitmap);

                    g.TextRenderingHint = textRenderingHint;
                    g.Clear(Color.White);

                    // Both info blocks are declared outside the es block because the focus-band
                    // and vessel-marker steps below read them again.
                    AdditionalInformationEchoCurveP3 aicv = null;
                    AdditionalInformationEchoCurveP3Flex aicvf = null;

                    // fMin and fMax hold the adjustment range in X units. Later sources overwrite
                    // earlier ones, so the last one present decides the value.
                    float fMin = 0;
                    float fMax = 0;
                    float fMinSep = 0;
                    float fMaxSep = 0;

                    // Sensor-info strings give starting values only in DTM or MultiViewer mode and
                    // only when both strings are non-empty; any shot data found below replaces
                    // them.
                    if ((this.eCurveViewMode == CurveViewEvents.CurveViewMode.DTM) || (this.eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer))
                        if ((ecv.SensorInfo.Min_abgleich != "") && (ecv.SensorInfo.Max_abgleich != ""))
                        {
                            fMin = (float)DtmMethodsBase.DoubleParse(ecv.SensorInfo.Min_abgleich);
                            fMax = (float)DtmMethodsBase.DoubleParse(ecv.SensorInfo.Max_abgleich);
                        }

                    // Precedence inside this block is aicv, then item 31, then aicvf, because each
                    // assignment overwrites the one before. Example: when aicv and item 31 both
                    // exist, item 31's bounds are used.
                    if (es != null)
                    {
                        // GetItemData is cast directly, so a null item stays null, while an item
                        // of another type throws InvalidCastException and ends the paint in the
                        // catch.
                        aicv = (AdditionalInformationEchoCurveP3)es.GetItemData(27);
                        aicvf = (AdditionalInformationEchoCurveP3Flex)es.GetItemData(36);

                        int iReplicaIndexVar = 0;
                        int iR = 0;

                        if (GetCurrentIndexEv != null)
                            iReplicaIndexVar = GetCurrentIndexEv() + 1;
                        if (GetNumberOfShotsEv != null)
                            iR = GetNumberOfShotsEv();

                        if (aicv != null)
                        {
                            fMin = (float)aicv.MinAdjustment;
                            fMax = (float)aicv.MaxAdjustment;
                        }
                        AbgleichInformationen abgleichInformationen = (AbgleichInformationen)es.GetItemData(31);
                        if (abgleichInformationen != null)
                        {
                            fMin = (float)abgleichInformationen.MinAbgleich;
                            fMax = (float)abgleichInformationen.MaxAbgleich;
                        }

                        if (aicvf != null)
                        {
                            fMin = (float)aicvf.AbgleichMinGesamtfuellstand;
                            fMax = (float)aicvf.AbgleichMaxGesamtfuellstand;
                            fMinSep = (float)aicvf.AbgleichMinTrennschicht;
                            fMaxSep = (float)aicvf.AbgleichMaxTrennschicht;
                        }
                    }

                    // The flags record that a triangle marker is needed. The markers are filled
                    // near the end, after the curves and frame, so they stay on top.
                    bool bMarkStart = false;
                    bool bMarkEnd = false;

                    int iMarkStart = int.MinValue;
                    int iMarkEnd = int.MaxValue;

                    // Shading and markers appear only when at least one bound is positive; two
                    // zero bounds count as no adjustment data.
                    if ((fMin > 0) || (fMax > 0))
                    {
                        string sMarkStart = "0 %";
                        string sMarkEnd = "100 %";

                        // An X value maps to a pixel as (value - shown start) / shown span *
                        // client width. Example: shown 0..20, width 400, fMin 5 gives pixel 100.
                        // Values outside the window give pixels outside 0..width.
                        iMarkStart = (int)((fMin - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);
                        iMarkEnd = (int)((fMax - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);
                        // After this step iMarkEnd is never right of iMarkStart, and each label
                        // stays with its bound. On a normal axis the left mark is fMin and shows
                        // "0 %". If fMax maps left of fMin, there is no swap and the left mark
                        // shows "100 %".
                        if (iMarkEnd > iMarkStart)
                        {
                            int iX2 = iMarkEnd;
                            iMarkEnd = iMarkStart;
                            iMarkStart = iX2;

                            string sX = sMarkStart;
                            sMarkStart = sMarkEnd;
                            sMarkEnd = sX;
                        }

                        // imgMinMax is a 12-pixel-high strip as wide as panelX that holds the
                        // percentage labels. It is rebuilt only when adjustment data exist and is
                        // otherwise left as it was.
                        if (imgMinMax != null)
                            imgMinMax.Dispose();

                        imgMinMax = new Bitmap(panelX.Width, 12);
                        Graphics gY = Graphics.FromImage(imgMinMax);
                        gY.TextRenderingHint = textRenderingHint;

                        gY.Clear(Color.White);

                        // The area left of the left mark is greyed. A mark at or past the right
                        // edge greys the whole panel because the entire view lies outside the
                        // range. A negative mark shades nothing and sets no marker.
                        if (iMarkEnd >= 0)
                            if (iMarkEnd < this.panelBitmap.Width - 1)
                            {
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, iMarkEnd, this.panelBitmap.Height);
                                bMarkStart = true;

                                Point p = new Point(iMarkEnd, this.panelBitmap.Height);
                                Point[] points = new Point[] {p, new Point(p.X, p.Y - 15), new Point(p.X + 7, p.Y) };

                                SizeF strMarkMin = gY.MeasureString(sMarkEnd, fnt);
                                // The label is centred on the mark and shifted by the width
                                // difference between panelX and panelBitmap, because the strip
                                // uses panelX coordinates while the mark uses panelBitmap pixels.
                                gY.DrawString(sMarkEnd, fnt, System.Drawing.Brushes.Black, p.X - strMarkMin.Width / 2 + (this.panelX.Width - this.panelBitmap.Width), 0);
                            }
                            else g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, this.panelBitmap.Width, this.panelBitmap.Height);

                        // The area right of the right mark is greyed. A mark at or left of zero
                        // greys the whole panel, and a mark at the right edge or beyond shades
                        // nothing.
                        if (iMarkStart < this.panelBitmap.Width - 1)
                            if (iMarkStart > 0)
                            {
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), iMarkStart, 0, this.panelBitmap.Width - iMarkStart, this.panelBitmap.Height);
                                bMarkEnd = true;

                                Point p = new Point(iMarkStart, this.panelBitmap.Height);
                                Point[] points = new Point[] {p, new Point(p.X, p.Y - 15), new Point(p.X - 7, p.Y) };

                                SizeF strMarkMax = gY.MeasureString(sMarkStart, fnt);
                                gY.DrawString(sMarkStart, fnt, System.Drawing.Brushes.Black, p.X - strMarkMax.Width / 2 + (this.panelX.Width - this.panelBitmap.Width), 0);
                            }
                            else g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, this.panelBitmap.Width, this.panelBitmap.Height);

                        gY.Flush();
                    }

                    // The focus bands are drawn only when bFocusAreaActive is set and a shot
                    // exists. When both info blocks are present, the aicvf values replace the aicv
                    // ones.
                    float fFocMin = 0;
                    float fFocMax = 0;

                    if ((bFocusAreaActive) && (es != null))
                    {
                        if (aicv != null)
                        {
                            fFocMin = (float)aicv.FocusRangeStart;
                            fFocMax = (float)aicv.FocusRangeEnd;
                        }
                        float fSepFocMin = 0;
                        float fSepFocMax = 0;

                        if (aicvf != null)
                        {
                            fFocMin = (float)aicvf.FokussierbereichAnfang;
                            fFocMax = (float)aicvf.FokussierbereichEnde;
                            fSepFocMin = (float)aicvf.FokussierbereichTrennschichtAnfang;
                            fSepFocMax = (float)aicvf.FokussierbereichTrennschichtEnde;
                        }

                        // The band is a translucent green fill at alpha 75. It is drawn before the
                        // grid and curves, so those remain visible on top of it.
                        if ((fFocMin > 0) || (fFocMax > 0))
                        {
                            int iX1 = (int)((fFocMin - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);
                            int iX2 = (int)((fFocMax - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);

                            if (iX1 > iX2)
                            {
                                int iXSwap = iX2;
                                iX2 = iX1;
                                iX1 = iXSwap;
                            }

                            // iLeft ends up as the left pixel and iRight as the right pixel, both clamped
                            // to 0..width-1. The fill is inclusive, so its width is iRight - iLeft + 1,
                            // and the band is drawn only when it spans more than one pixel.
                            int iRight = 0;
                            int iLeft = this.panelBitmap.Width - 1;

                            // Example with width 400: iX1 -50 and iX2 120 give iLeft 0 and iRight
                            // 120, so the fill is 121 px wide.
                            if (iX2 > 0)
                                if (iX2 < this.panelBitmap.Width - 1)
                                    iRight = iX2;
                                else iRight = this.panelBitmap.Width - 1;

                            if (iX1 < this.panelBitmap.Width - 1)
                                if (iX1 > 0)
                                    iLeft = iX1;
                                else iLeft = 0;

                            // A band wholly off screen draws nothing. If both ends are past the
                            // right edge, iLeft and iRight both become 399. If both are below
                            // zero, both become 0.
                            if (iLeft < iRight)
                                g.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)),
                                    iLeft, 0, iRight - iLeft + 1, this.panelBitmap.Height);
                        }

                        // The second band uses the aicvf separation-layer focus values with the
                        // same mapping and clamping; those values are non-zero only when aicvf was
                        // found.
                        if ((fSepFocMin > 0) || (fSepFocMax > 0))
                        {
                            int iX1 = (int)((fSepFocMin - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);
                            int iX2 = (int)((fSepFocMax - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);

                            if (iX1 > iX2)
                            {
                                int iXSwap = iX2;
                                iX2 = iX1;
                                iX1 = iXSwap;
                            }

                            int iRight = 0;
                            int iLeft = this.panelBitmap.Width - 1;

                            if (iX2 > 0)
                                if (iX2 < this.panelBitmap.Width - 1)
                                    iRight = iX2;
                                else iRight = this.panelBitmap.Width - 1;

                            if (iX1 < this.panelBitmap.Width - 1)
                                if (iX1 > 0)
                                    iLeft = iX1;
                                else iLeft = 0;

                            if (iLeft < iRight)
                                g.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)),
                                    iLeft, 0, iRight - iLeft + 1, this.panelBitmap.Height);
                        }
                    }

                    // The leakage position comes from item 3's EndStoerechospeicher divided by 100
                    // (250 gives 2.5) when that field is positive. Otherwise item 9's text is
                    // parsed as a number and used if positive.
                    if (es != null)
                    {
                        float fLeakage = 0;
                        EchoKurveData echoKurveData = (EchoKurveData)es.GetItemData(3);
                        if ((echoKurveData != null) && (echoKurveData.EndStoerechospeicher > 0))
                            fLeakage = (float)echoKurveData.EndStoerechospeicher / 100;
                        else
                        {
                            if ((es.GetItemData(9) != null) && (DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString()) > 0))
                                fLeakage = (float)DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString());
                        }

                        if (fLeakage > 0)
                        {
                            // The line is a 2-px dashed blue vertical line with no clamping, so a
                            // position outside the window just falls off the bitmap.
                            int iXLeakage = (int)((fLeakage - fStartXShow) / (fEndXShow - fStartXShow) * this.panelBitmap.ClientSize.Width);
                            Pen p = new Pen(Color.Blue, 2);
                            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                            p.DashPattern = new float[] { 5, 5 };

                            g.DrawLine(p, iXLeakage, 0, iXLeakage, this.panelBitmap.Height);
                        }
                    }

                    // The grid goes over the shading and bands but under the markers and curves.
                    // It uses the same iX/iY as img, so it scrolls with the curves.
                    g.DrawImage(imgGrid, iX, iY);

                    float fVessel = 0;
                    float fVesselEnd = 0;
                    float fRangeStorEnd = 0;

                    // When both blocks exist, the aicvf vessel length and label replace the aicv
                    // ones. fRangeStorEnd is set only from aicvf.
                    if ((aicv != null) || (aicvf != null))
                    {
                        string sVessel = "";
                        string sVesselEnd = "";

                        if (aicv != null)
                        {
                            fVessel = (float)aicv.VesselHeight;
                            fVesselEnd = (float)(aicv.VesselHeight + aicv.AddRange);

                            sVessel = dictionary.Text("dev1_sId_229");
                            sVesselEnd = dictionary.Text("dev2_sId_379");
                        }

                        if (aicvf != null)
                        {
                            fVessel = (float)aicvf.SondenLaenge;
                            fVesselEnd = (float)(aicvf.SicherheitAmSondenende + aicvf.SondenLaenge);

                            sVessel = dictionary.Text("4702");
                            sVesselEnd = dictionary.Text("dev3_sId_120412_082139");

                            fRangeStorEnd = (float)aicvf.EndeWirksameStoersignalausblendung;
                        }

                        // The vessel end is capped by item 8. That item is unboxed as double, so
                        // anything other than a boxed double, or null, throws and ends in the
                        // catch.
                        if (fVesselEnd > (double)es.GetItemData(8))
                            fVesselEnd = (float)(double)es.GetItemData(8);

                        StringFormat strF = new StringFormat();
                        strF.FormatFlags = StringFormatFlags.DirectionVertical;
                        strF.Alignment = StringAlignment.Center;

                        Pen pen = new Pen(Color.CadetBlue);
                        pen.DashStyle = DashStyle.Dash;

                        Pen penB = new Pen(Color.Blue);
                        penB.DashStyle = DashStyle.Dash;

                        int iYTitel;
                        // When the Y label reads "dB", the vertical labels are centred on the
                        // panel height; otherwise they are anchored at the bottom row with Far
                        // alignment.
                        if (labelY.Text == "dB")
                        {
                            iYTitel = this.panelBitmap.ClientSize.Height / 2;
                            strF.Alignment = StringAlignment.Center;
                        }
                        else
                        {
                            iYTitel = this.panelBitmap.ClientSize.Height - 1;
                            strF.Alignment = StringAlignment.Far;
                        }

                        // The range line appears for the two service user types or a Flex P3
                        // sensor, and only when its pixel lies strictly inside the panel.
                        if (es != null)
                            if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools ||
                                context.DtmUser == DtmContext.DtmUsers.DtmLoginService ||
                                ecv.SensorInfo.IsFlexP3())
                            {
                                int iXRange = 0;
                                if (fRangeStorEnd > 0)
                                {
                                    iXRange = (int)((fRangeStorEnd - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width);

                                    if ((iXRange > 0) && (iXRange < panelBitmap.ClientSize.Width - 1))
                                    {
                                        StringFormat strFPP = new StringFormat(strF);
                                        strFPP.Alignment = StringAlignment.Far;
                                        string text = dictionary.Text("178");

                                        // The label is placed left of the line (Far, x-3) when
                                        // there is more than one font height of room; otherwise it
                                        // goes right of it (Near). Example: fnt.Height 13 and
                                        // iXRange 10 put the text on the right.
                                        if (iXRange > fnt.Height + 1)
                                        {
                                            strFPP.LineAlignment = StringAlignment.Far;
                                            this.DrawVerticalText(g, text, fnt, Brushes.Blue, iXRange - 3, iYTitel, strFPP);
                                        }
                                        else
                                        {
                                            strFPP.LineAlignment = StringAlignment.Near;
                                            this.DrawVerticalText(g, text, fnt, Brushes.Blue, iXRange, iYTitel, strFPP);
                                        }

                                        g.DrawLine(penB, iXRange, 0, iXRange, panelBitmap.ClientSize.Height);
                                    }
                                }
                            }

                        // The vessel-height and vessel-end markers are drawn only for the two
                        // service user types.
                        if (es != null)
                            if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools ||
                                context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
                            {
                                int iXV = 0;
                                if (fVessel > 0)
                                {
                                    iXV = (int)((fVessel - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width);
                                    if ((iXV > 0) && (iXV < panelBitmap.ClientSize.Width - 1))
                                    {
                                        if (iXV > fnt.Height + 1)
                                        {
                                            strF.LineAlignment = StringAlignment.Far;
                                            this.DrawVerticalText(g, sVessel, fnt, Brushes.CadetBlue, iXV - 3, iYTitel, strF);
                                        }
                                        else
                                        {
                                            strF.LineAlignment = StringAlignment.Near;
                                            this.DrawVerticalText(g, sVessel, fnt, Brushes.CadetBlue, iXV, iYTitel, strF);
                                        }

                                        g.DrawLine(pen, iXV, 0, iXV, panelBitmap.ClientSize.Height);
                                    }
                                }

                                // The end marker needs a valid add range and a positive vessel
                                // height, and it allows a pixel equal to the full width. Its label
                                // is drawn only when aicv exists, but the line is drawn either
                                // way.
                                if ((ecv.SensorInfo.HasValidVesselHeightAddRange) && (fVesselEnd >= 0) && (fVessel > 0))
                                {
                                    int iXE = (int)((fVesselEnd - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width);
                                    if ((iXE > 0) && (iXE <= panelBitmap.ClientSize.Width))
                                    {
                                        if (aicv != null)
                                            if ((iXE > fnt.Height + 1) && (iXE > iXV + fnt.Height + 3))
                                            {
                                                strF.LineAlignment = StringAlignment.Far;
                                                this.DrawVerticalText(g, sVesselEnd, fnt, Brushes.CadetBlue, iXE - 3, iYTitel, strF);
                                            }
                                            else
                                            {
                                                strF.LineAlignment = StringAlignment.Near;
                                                this.DrawVerticalText(g, sVesselEnd, fnt, Brushes.CadetBlue, iXE, iYTitel, strF);
                                            }

                                        g.DrawLine(pen, iXE, 0, iXE, panelBitmap.ClientSize.Height);
                                    }
                                }
                            }
                    }

                    // sLegende is built only to measure the widest entry; the entries themselves
                    // are drawn one by one below. Duplicate names do no harm because only the
                    // width is used.
                    if (miOptionsLegende.Checked)
                    {
                        string sLegende = "";

                        if (bEchoCurveActive) sLegende += "\n" + sEchoCurveName;
                        if (bDetectionCurveActive) sLegende += "\n" + sDetektionCurveName;
                        if (bErrorCurveActive) sLegende += "\n" + sFalseSignalCurveName;
                        if (bEchoCurveLogActive) sLegende += "\n" + sLogEchoCurveName;
                        if (bRawCurveActive) sLegende += "\n" + sRawCurveName;
                        if (bEchoCurveComparisonActive) sLegende += "\n" + sEchoCurveComparisonName;
                        if (bOverfillActive) sLegende += "\n" + sOverfillName;
                        if (bRawCurveVoltActive) sLegende += "\n" + sEchoCurveName;
                        if (bBaselineCurveActive) sLegende += "\n" + sBaselineCurve;
                        if (bDifferenceBaselineCurveActive) sLegende += "\n" + sDifferenceBaselineCurve;
                        if (bDetectionCurveVoltActive) sLegende += "\n" + sDetectionTresholdCurve;

                        // The held names are added to the measurement only when cbHold is checked.
                        // The drawing code below tests iSavedCurvesShows bits directly.
                        if (cbHold.Checked)
                        {
                            if ((this.iSavedCurvesShows & 16384) != 0) sLegende += "\n" + sEchoCurveNameHold;
                            if ((this.iSavedCurvesShows & 8192) != 0) sLegende += "\n" + sDetektionCurveNameHold;
                            if ((this.iSavedCurvesShows & 32768) != 0) sLegende += "\n" + sFalseSignalCurveNameHold;
                            if ((this.iSavedCurvesShows & 4096) != 0) sLegende += "\n" + sRawCurveNameHold;
                            if ((this.iSavedCurvesShows & 1024) != 0) sLegende += "\n" + sEchoCurveNameHold;
                            if ((this.iSavedCurvesShows & 256) != 0) sLegende += "\n" + sDetektionCurveNameHold;
                            if ((this.iSavedCurvesShows & 512) != 0) sLegende += "\n" + sFalseSignalCurveNameHold;
                            if ((this.iSavedCurvesShows & 2048) != 0) sLegende += "\n" + sLogEchoCurveNameHold;
                            if ((this.iSavedCurvesShows & 131072) != 0) sLegende += "\n" + sOverfillNameHold;
                            if ((this.iSavedCurvesShows & 1048576) != 0) sLegende += "\n" + sEchoCurveNameHold;
                            if ((this.iSavedCurvesShows & 2097152) != 0) sLegende += "\n" + sBaselineCurveHold;
                            if ((this.iSavedCurvesShows & 4194304) != 0) sLegende += "\n" + sDifferenceBaselineCurveHold;
                            if ((this.iSavedCurvesShows & 8388608) != 0) sLegende += "\n" + sDetectionTresholdCurveHold;
                        }

                        // Every part starts with "\n", so removing the first character leaves the
                        // names one per line.
                        if (sLegende.Length > 0)
                            sLegende = sLegende.Remove(0, 1);

                        // For a multi-line string, MeasureString returns the widest line. All
                        // entries start at Width - iLength, with a 15-px sample stroke from x-20
                        // to x-5, and each row moves iOff down one line height from a top margin
                        // of 5.
                        float iLength = g.MeasureString(sLegende, labelX.Font).Width;
                        float iHeight = g.MeasureString("X", labelX.Font).Height;
                        float iOff = 5;

                        if (bEchoCurveActive)
                        {
                            string sTextEcho = sEchoCurveName;
                            g.DrawString(sTextEcho, labelX.Font, System.Drawing.Brushes.Red, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Red, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bDetectionCurveActive)
                        {
                            string sTextDetection = sDetektionCurveName;
                            
                            // The detection entry is drawn green for Flex sensors and black
                            // otherwise.
                            if (ecv.SensorInfo.IsFlex())
                            {
                                g.DrawString(sTextDetection, labelX.Font, System.Drawing.Brushes.Green, panelBitmap.Width - iLength, iOff);
                                g.DrawLine(System.Drawing.Pens.Green, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            }
                            else
                            {
                                g.DrawString(sTextDetection, labelX.Font, System.Drawing.Brushes.Black, panelBitmap.Width - iLength, iOff);
                                g.DrawLine(System.Drawing.Pens.Black, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            }
                            iOff += iHeight;
                        }

                        if (bErrorCurveActive)
                        {
                            string sTextError = sFalseSignalCurveName;
                            g.DrawString(sTextError, labelX.Font, System.Drawing.Brushes.Blue, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Blue, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bEchoCurveLogActive)
                        {
                            string sTextLog = sLogEchoCurveName;
                            g.DrawString(sTextLog, labelX.Font, System.Drawing.Brushes.Black, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Black, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bRawCurveActive)
                        {
                            string sTextRaw = sRawCurveName;
                            g.DrawString(sTextRaw, labelX.Font, System.Drawing.Brushes.Green, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Green, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bEchoCurveComparisonActive)
                        {
                            string sTextComparison = sEchoCurveComparisonName;
                            g.DrawString(sTextComparison, labelX.Font, System.Drawing.Brushes.Coral, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Coral, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bOverfillActive)
                        {
                            string sTextOverfill = sOverfillName;
                            g.DrawString(sTextOverfill, labelX.Font, System.Drawing.Brushes.DarkViolet, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.DarkViolet, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            // A second, wider translucent violet stroke is drawn 3 px below the
                            // thin one.
                            g.DrawLine(new System.Drawing.Pen(Color.FromArgb(System.Drawing.Color.Violet.ToArgb() + unchecked((int)0x78000000)), 5), panelBitmap.Width - iLength - 20, iOff + iHeight / 2 + 3, panelBitmap.Width - iLength - 5, iOff + iHeight / 2 + 3);
                            iOff += iHeight;
                        }

                        if (bRawCurveVoltActive)
                        {
                            string sTextRawVolt = sEchoCurveName;
                            g.DrawString(sTextRawVolt, labelX.Font, System.Drawing.Brushes.Red, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Red, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bBaselineCurveActive)
                        {
                            string sTextBaseLine = sBaselineCurve;
                            g.DrawString(sTextBaseLine, labelX.Font, System.Drawing.Brushes.Blue, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Blue, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bDifferenceBaselineCurveActive)
                        {
                            string sTextDifference = sDifferenceBaselineCurve;
                            g.DrawString(sTextDifference, labelX.Font, System.Drawing.Brushes.Black, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Black, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (bDetectionCurveVoltActive)
                        {
                            string sTextBreakVolt = sDetectionTresholdCurve;
                            g.DrawString(sTextBreakVolt, labelX.Font, System.Drawing.Brushes.Brown, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Brown, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        // Two bits share this row, so the held echo entry appears once even when
                        // both bits are set; the detection and false-signal rows below work the
                        // same way.
                        if (((this.iSavedCurvesShows & 1024) != 0) || ((this.iSavedCurvesShows & 16384) != 0))
                        {
                            string sTextHoldEcho = sEchoCurveNameHold;
                            g.DrawString(sTextHoldEcho, labelX.Font, System.Drawing.Brushes.Orange, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Orange, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if (((this.iSavedCurvesShows & 256) != 0) || ((this.iSavedCurvesShows & 8192) != 0))
                        {
                            string sTextHoldDetect = sDetektionCurveNameHold;

                            if (ecv.SensorInfo.IsFlex())
                            {
                                g.DrawString(sTextHoldDetect, labelX.Font, System.Drawing.Brushes.DarkSeaGreen, panelBitmap.Width - iLength, iOff);
                                g.DrawLine(System.Drawing.Pens.DarkSeaGreen, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            }
                            else
                            {
                                g.DrawString(sTextHoldDetect, labelX.Font, System.Drawing.Brushes.Gray, panelBitmap.Width - iLength, iOff);
                                g.DrawLine(System.Drawing.Pens.Gray, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            }
                            iOff += iHeight;
                        }

                        if (((this.iSavedCurvesShows & 512) != 0) || ((this.iSavedCurvesShows & 32768) != 0))
                        {
                            string sTextHoldError = sFalseSignalCurveNameHold;
                            g.DrawString(sTextHoldError, labelX.Font, System.Drawing.Brushes.DodgerBlue, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.DodgerBlue, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 2048) != 0)
                        {
                            string sTextHoldLog = sLogEchoCurveNameHold;
                            g.DrawString(sTextHoldLog, labelX.Font, System.Drawing.Brushes.Gray, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Gray, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 4096) != 0)
                        {
                            string sTextHoldRaw = sRawCurveNameHold;
                            g.DrawString(sTextHoldRaw, labelX.Font, System.Drawing.Brushes.DarkSeaGreen, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.DarkSeaGreen, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 131072) != 0)
                        {
                            string sTextHoldOverfill = sOverfillNameHold;
                            g.DrawString(sTextHoldOverfill, labelX.Font, System.Drawing.Brushes.Violet, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Violet, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }
                        
                        if ((this.iSavedCurvesShows & 1048576) != 0)
                        {
                            string sTextHoldRawVolt = sEchoCurveNameHold;
                            g.DrawString(sTextHoldRawVolt, labelX.Font, System.Drawing.Brushes.Orange, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Orange, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 2097152) != 0)
                        {
                            string sTextHoldBaseLine = sBaselineCurveHold;
                            g.DrawString(sTextHoldBaseLine, labelX.Font, System.Drawing.Brushes.DodgerBlue, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.DodgerBlue, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 4194304) != 0)
                        {
                            string sTextHoldDifference = sDifferenceBaselineCurveHold;
                            g.DrawString(sTextHoldDifference, labelX.Font, System.Drawing.Brushes.Gray, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.Gray, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }

                        if ((this.iSavedCurvesShows & 8388608) != 0)
                        {
                            string sTextHoldBreakVolt = sDetectionTresholdCurveHold;
                            g.DrawString(sTextHoldBreakVolt, labelX.Font, System.Drawing.Brushes.RosyBrown, panelBitmap.Width - iLength, iOff);
                            g.DrawLine(System.Drawing.Pens.RosyBrown, panelBitmap.Width - iLength - 20, iOff + iHeight / 2, panelBitmap.Width - iLength - 5, iOff + iHeight / 2);
                            iOff += iHeight;
                        }
                    }

                    // Layer order: saved images under the live img, then img2, then
                    // DrawInfoOfPoint on top. img2 uses a Y offset of 0 instead of iY, so it
                    // follows only horizontal scrolling.
                    if (es != null)
                    {
                        if (esSaved != null && imgSaved != null)
                        {
                            g.DrawImage(imgSaved, iX, iY);
                            if (imgSaved2 != null)
                                g.DrawImage(imgSaved2, iX, iY);
                        }

                        g.DrawImage(this.img, iX, iY);
                        g.Flush();
                        if (img2 != null)
                            g.DrawImage(this.img2, iX, 0);

                        g.DrawImage(this.DrawInfoOfPoint(), 0, 0);
                    }

                    // The rectangle runs to Width-1 and Height-1 because DrawRectangle covers
                    // width+1 pixels, and a larger one would clip its right and bottom edges.
                    g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black), 0, 0,
                        this.panelBitmap.Width - 1, this.panelBitmap.Height - 1);

                    // Despite its name, bZeroContent becomes true as soon as es has a non-null
                    // item. It stays false when the item list is empty or every item is null.
                    bool bZeroContent = false;
                    if (es != null)
                        foreach (EchoShotItem esi in es.Items)
                            if (esi != null)
                            {
                                bZeroContent = true;
                                break;
                            }

                    // A centred grey message is shown when there is no shot, the shot has Error
                    // set, or no item is usable. A null shot uses a different dictionary text from
                    // the other two cases.
                    if ((es == null) ||
                        (es.Error == true) ||
                        (bZeroContent == false))
                    {
                        StringFormat format = new StringFormat();
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;

                        // The font starts at 25 and shrinks by 5 while the text overflows the
                        // bitmap or does not fit completely, stopping at 5. That is at most four
                        // re-measures: 20, 15, 10, 5.
                        int iMax = 25;
                        string text;

                        if (es == null)
                            if (dictionary != null) text = dictionary.Text("dev2_sId_16");
                            else text = "";
                        else if (dictionary != null) text = dictionary.Text("dev2_sId_17");
                        else text = "";

                        int linesFilled;
                        int charactersFitted;

                        SizeF size = g.MeasureString(text,
                            new Font("Arial", iMax),
                            new Size(imgBitmap.Width, imgBitmap.Height),
                            format, out charactersFitted, out linesFilled);

                        while (((size.Width >= imgBitmap.Width) ||
                            (size.Height >= imgBitmap.Height)
                            ||
                            (charactersFitted < text.Length)) && (iMax > 5))
                        {
                            iMax -= 5;
                            size = g.MeasureString(text,
                            new Font("Arial", iMax),
                            new Size(imgBitmap.Width, imgBitmap.Height),
                            format, out charactersFitted, out linesFilled);
                        }

                        g.DrawString(text, new Font("Arial", iMax), System.Drawing.Brushes.LightGray,
                        new Rectangle(0, 0, imgBitmap.Width, imgBitmap.Height), format);
                    }

                    // The triangles are filled last so they sit above the curves, frame and
                    // message. Their positions are the mark pixels clamped by the shading step.
                    if (bMarkStart)
                    {
                        // rechts unten
                        Point p = new Point(iMarkEnd, this.panelBitmap.Height);
                        Point[] points = new Point[] {p, new Point(p.X, p.Y - 15), new Point(p.X + 7, p.Y) };
                        g.FillPolygon(System.Drawing.Brushes.Black, points);
                    }

                    if (bMarkEnd)
                    {
                        // links unten
                        Point p = new Point(iMarkStart, this.panelBitmap.Height);
                        Point[] points = new Point[] {p, new Point(p.X, p.Y - 15), new Point(p.X - 7, p.Y) };
                        g.FillPolygon(System.Drawing.Brushes.Black, points);
                    }

                    g.Flush();

                    // The scroll bars work in panel pixels. Example: picture 0..100, shown 25..50,
                    // width 400 gives Value 100, LargeChange 100 and SmallChange 10.
                    hScrollBar1.Minimum = 0;
                    hScrollBar1.Maximum = panelBitmap.Width;

                    int iScrollValue = (int)((fStartXShow - fStartXPic) / (fEndXPic - fStartXPic) * panelBitmap.Width);
                    if (iScrollValue < hScrollBar1.Minimum) iScrollValue = hScrollBar1.Minimum;
                    if (iScrollValue > hScrollBar1.Maximum) iScrollValue = hScrollBar1.Maximum;
                    hScrollBar1.Value = iScrollValue;

                    int iScrollLarge = (int)((fEndXShow - fStartXShow) / (fEndXPic - fStartXPic) * panelBitmap.Width);
                    if (iScrollLarge < hScrollBar1.Minimum) iScrollLarge = hScrollBar1.Minimum;
                    if (iScrollLarge > hScrollBar1.Maximum) iScrollLarge = hScrollBar1.Maximum;
                    hScrollBar1.LargeChange = iScrollLarge;
                    hScrollBar1.SmallChange = hScrollBar1.LargeChange / 10;

                    // The bar is shown only when the view covers less than the whole picture.
                    // Changing Visible sets bNoPaintNow, so the method repaints itself once at its
                    // end after the scroll bar change.
                    if (hScrollBar1.LargeChange < hScrollBar1.Maximum - hScrollBar1.Minimum - 1)
                    {
                        if (hScrollBar1.Visible == false && this.Visible)
                        {
                            hScrollBar1.Visible = true;
                            bNoPaintNow = true;
                            bPosChanged = true;
                        }
                    }
                    else if (hScrollBar1.Visible && this.Visible)
                    {
                        hScrollBar1.Visible = false;
                        bNoPaintNow = true;
                        bPosChanged = true;
                    }

                    vScrollBar1.Minimum = 0;
                    vScrollBar1.Maximum = panelBitmap.Height;

                    // The vertical scroll bar measures from the top (end) values over the picture
                    // span. Example: picture 0..100, shown 40..80, height 300 gives Value 60 and
                    // LargeChange 120.
                    iScrollValue = (int)((fEndYShow - fEndYPic) / (fStartYPic - fEndYPic) * panelBitmap.Height);
                    if (iScrollValue < vScrollBar1.Minimum) iScrollValue = vScrollBar1.Minimum;
                    if (iScrollValue > vScrollBar1.Maximum) iScrollValue = vScrollBar1.Maximum;
                    vScrollBar1.Value = iScrollValue;

                    iScrollLarge = (int)((fStartYShow - fEndYShow) / (fStartYPic - fEndYPic) * panelBitmap.Height);
                    if (iScrollLarge < vScrollBar1.Minimum) iScrollLarge = vScrollBar1.Minimum;
                    if (iScrollLarge > vScrollBar1.Maximum) iScrollLarge = vScrollBar1.Maximum;
                    vScrollBar1.LargeChange = iScrollLarge;
                    vScrollBar1.SmallChange = vScrollBar1.LargeChange / 10;

                    if (vScrollBar1.LargeChange < vScrollBar1.Maximum - vScrollBar1.Minimum - 1)
                    {
                        if (vScrollBar1.Visible == false && this.Visible)
                        {
                            bNoPaintNow = true;
                            vScrollBar1.Visible = true;
                            bPosChanged = true;
                        }
                    }
                    else if (vScrollBar1.Visible && this.Visible)
                    {
                        bNoPaintNow = true;
                        vScrollBar1.Visible = false;
                        bPosChanged = true;
                    }

                    // ecv is zoomed to the shown window before the axis bitmaps are made, so their
                    // scales match the plot.
                    this.ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);

                    if (imgX != null)
                        imgX.Dispose();


                    // The axis bitmap is drawn into a rectangle 10 px in and 6 px down, as wide as
                    // panelBitmap, so its horizontal extent matches the plot area.
                    imgX = ecv.GetBitmap(new Size(panelX.Width, panelX.Height),
                        new Rectangle(10, 6, panelBitmap.Width, panelX.Height - 6), ref epi, 4, 1.0, 1.0);
                    panelX.Refresh();

                    if (imgY != null)
                        imgY.Dispose();

                    imgY = ecv.GetBitmap(new Size(panelY.Width, panelY.Height),
                        new Rectangle(0, 5, panelY.Width, panelBitmap.Height), ref epi, 8, 1.0, 1.0);
                    panelY.Refresh();

                    if (panelY2.Visible == true)
                    {
                        // This re-zoom sets Y to 0..MaxDb. imgDist is generated afterwards, so
                        // when panelY2 is visible it is made with this Y zoom instead of the shown
                        // one.
                        ecv.Zoom(fStartXShow, fEndXShow, 0.0, ecv.SensorInfo.MaxDb);
                        if (imgY2 != null)
                            imgY2.Dispose();

                        imgY2 = ecv.GetBitmap(new Size(panelY.Width, panelY.Height),
                            new Rectangle(0, 5, panelY.Width, panelBitmap.Height), ref epi, 64, 1.0, 1.0);
                        panelY2.Refresh();
                    }

                    if (imgDist != null)
                        imgDist.Dispose();


                    // iOffPanelDistLeft shifts the drawing rectangle left, and the bitmap is 30 px
                    // taller than panelDist.
                    imgDist = ecv.GetBitmap(new Size(panelDist.Width, panelDist.Height + 30),
                        new Rectangle(-iOffPanelDistLeft, 0, panelBitmap.Width, panelDist.Height + 30), ref epi, 16, 1.0, 1.0);
                    panelDist.Refresh();

                    // If a scroll bar changed visibility during this pass, the flag is cleared and
                    // the method runs once more. Otherwise the panel is refreshed to show
                    // imgBitmap.
                    if (bNoPaintNow == true)
                    {
                        bNoPaintNow = false;
                        this.panelBitmapPaint();
                    }
                    else panelBitmap.Refresh();
                }
            }
            catch (Exception ex)
            {
                // The outer message is traced under the "CurveView" category. Then each inner
                // exception is traced one indent level deeper, and the starting indent is restored
                // so later trace output is unaffected.
                System.Diagnostics.Trace.WriteLine("panelBitmapPaint Error: " + ex.Message, "CurveView");

                if (ex.InnerException != null)
                {
                    int iIndent = System.Diagnostics.Trace.IndentLevel;

                    while (ex.InnerException != null)
                    {
                        System.Diagnostics.Trace.Indent();
                        ex = ex.InnerException;

                        System.Diagnostics.Trace.WriteLine(ex.Message, "CurveView");
                    }
                    System.Diagnostics.Trace.IndentLevel = iIndent;
                }
            }
        }
        #endregion

    }
}
