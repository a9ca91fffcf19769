/*
 * Renders the echo-curve plot of CurveViewP3 into an off-screen bitmap and then refreshes the
 * visible panels from it. panelBitmapPaint builds imgBitmap in layers, in a fixed order: white
 * background, gray areas outside the adjustment range, translucent green focus bands, a
 * false-signal marker, the grid, vertical height markers, the legend, the saved and current curve
 * images, the point-info overlay, a frame, a message when there is no data, and the range
 * triangles. It then sizes both scroll bars from the shown range against the full picture range,
 * zooms ecv to the same range and rebuilds the axis bitmaps for panelX, panelY and panelDist. The
 * fields fStartXShow/fEndXShow and fStartYShow/fEndYShow are the shared view range that every
 * value-to-pixel conversion here uses. If a scroll bar changes visibility during the pass,
 * bNoPaintNow makes the method run once more, and any exception is only written to Trace.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;



namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Zusammenfassung für CurveViewP3.
    /// </summary>
    public partial class CurveViewP3
        : UserControl, ICurveViewBase, IMessageFilter
    {
        /// <summary>
        /// The resize bitmap.
        /// </summary>
        private void panelBitmapPaint()
        {
            // Pixel shift applied to img, imgGrid and imgSaved when they are drawn, so images laid
            // out for the range fStartXBack..fEndXBack and fStartYBack..fEndYBack line up with the
            // currently shown range without being rendered again.
            int iMoveX = 0;
            int iMoveY = 0;
            Graphics g = null;
            // Optional device records read from the echo shot es further down; each stays null
            // unless es supplies it, and every later block tests them before use.
            AdditionalInformationEchoCurveP3 es13_24 = null;
            AdditionalInformationEchoCurveP3Flex es50 = null;
            // Adjustment bounds in x-axis units; when neither is positive, no gray out-of-range
            // areas or triangles are drawn.
            float fMinAdjustment = 0.0f;
            float fMaxAdjustment = 0.0f;
            int iScopeOfSlaveSensors = 0;
            int iScopeOfPrimarySensor = 0;

            AbgleichInformationen es14_51 = null;

            float fAdjAmpLowerBound = 0.0f;//Fehler Amplitude Abgleichgrenzen MinAmp/MaxAmp

            float fAdjAmpHigherBound = 0.0f;//Fehler Amplitude Abgleichgrenzen MinAmp/MaxAmp
            // Focus ranges in x-axis units; a pair whose start and end are both zero or less
            // produces no band.
            float fFocusRangeStart = 0.0f;
            float fFocusRangeEnd = 0.0f;
            float fTIFocusRangeStart = 0.0f;
            float fTIFocusRangeEnd = 0.0f;
            bool bPaintLeftArea = false;
            bool bPaintRightArea = false;
            // After the swap further down, iX2 holds the pixel of the smaller adjustment mark and
            // iX the larger; these extreme start values are overwritten whenever the marks are
            // computed.
            int iX = int.MinValue;
            int iX2 = int.MaxValue;
            // Labels for the two adjustment marks; they trade places whenever the two mark
            // positions are swapped.
            string sL = "0 %";
            string sR = "100 %";
            int pos;
            string s;


            Graphics graph;
            Point[] pointLRM;
            SizeF sizeLRM;


            Point pointRRM;
            Point[] pointRM;
            SizeF sizeRRM;

            float fTemp1, fTemp2;
            int iPaintFType1, iPaintFType2;
            int iPaintTarget1, iPaintTarget2;

            EchoKurveData curveData;
            float fStoerSignale = 0.0f;
            int iPaint;
            Pen pGr;
            string s1, s2;
            StringFormat sF;

            Pen p11;

            Pen p22;
            int iJPos, iJR, iJRMax;

            StringFormat sF2;
            float fOffX;
            string sText;

            try
            {
                // Painting is skipped while bNoPaintNow is set, while the panel has no area, or
                // before img exists; in that case nothing in the pass runs, including the scroll
                // bar and axis updates.
                if (!bNoPaintNow && panelBitmap.Width > 0 && panelBitmap.Height > 0 && img != null)
                {
                    iMoveX = 0;
                    iMoveY = 0;
                    // The shifts are computed only for a non-empty back range, which avoids a
                    // division by zero. Example: back range 0..10, shown start 2 and img.Width
                    // 1000 give iMoveX = -(2 * 1000 / 10) = -200, so the image moves left. The y
                    // shift is measured from the end values, which lie at the top edge in this
                    // layout.
                    if (fEndXBack != fStartXBack)
                        iMoveX = -1 * (int)Math.Round((double)((fStartXShow - fStartXBack) * img.Width / (fEndXBack - fStartXBack)));
                    if ((fEndYBack != fStartYBack))
                        iMoveY = (int)Math.Round((double)((fEndYShow - fEndYBack) * img.Height / ((fEndYBack - fStartYBack))));


                    // The target bitmap is replaced on every pass so it always matches the current
                    // panel size; the previous one is disposed first.
                    if (imgBitmap != null) imgBitmap.Dispose();
                    imgBitmap = new Bitmap(panelBitmap.Width, panelBitmap.Height);

                    g = Graphics.FromImage(imgBitmap);
                    g.TextRenderingHint = textRenderingHint;

                    // Hintergrund
                    g.Clear(System.Drawing.Color.White);

                    // The adjustment bounds can come from several sources, and each later source
                    // overwrites the earlier one. The order is: the sensor info strings (only in
                    // DTM or MultiViewer mode and only when both strings are non-empty), then the
                    // record from item 27, then item 31, then item 36. When item 36 is present,
                    // its values always win.
                    es13_24 = null;
                    es50 = null;
                    if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM || eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer)
                    {
                        if (ecv.SensorInfo.Min_abgleich != "" && ecv.SensorInfo.Max_abgleich != "")
                        {
                            fMinAdjustment = (float)DtmMethodsBase.DoubleParse(ecv.SensorInfo.Min_abgleich);
                            fMaxAdjustment = (float)DtmMethodsBase.DoubleParse(ecv.SensorInfo.Max_abgleich);
                        }
                    }

                    // The optional records are read from es by fixed item index and cast to the
                    // expected types; an item of another type would make the cast throw and end
                    // this pass in the catch block.
                    if (es != null)
                    {
                        // Version 13+24 P3
                        es13_24 = (AdditionalInformationEchoCurveP3)es.GetItemData(27);

                        //Für die Version 50
                        es50 = (AdditionalInformationEchoCurveP3Flex)es.GetItemData(36);

                        iScopeOfSlaveSensors = 0;
                        iScopeOfPrimarySensor = 0;
                        if (m_pEventCountOfSlaveConnectedToP3 != null)
                            iScopeOfSlaveSensors = m_pEventCountOfSlaveConnectedToP3() + 1;
                        if (m_pEventValueOfCurrentPrimarySensor != null)
                            iScopeOfPrimarySensor = m_pEventValueOfCurrentPrimarySensor();

                        if (es13_24 != null)
                        {
                            fMinAdjustment = (float)es13_24.MinAdjustment;
                            fMaxAdjustment = (float)es13_24.MaxAdjustment;
                        }

                        //Für die Version 14+51 f + F
                        es14_51 = (AbgleichInformationen)es.GetItemData(31);
                        if (es14_51 != null)
                        {
                            fMinAdjustment = (float)es14_51.MinAbgleich;
                            fMaxAdjustment = (float)es14_51.MaxAbgleich;
                        }

                        //Für die Version 50
                        if (es50 != null)
                        {
                            fMinAdjustment = (float)es50.AbgleichMinGesamtfuellstand;
                            fMaxAdjustment = (float)es50.AbgleichMaxGesamtfuellstand;
                            fAdjAmpLowerBound = (float)es50.AbgleichMinTrennschicht;
                            fAdjAmpHigherBound = (float)es50.AbgleichMaxTrennschicht;
                        }
                    }

                    // Flags and positions are reset on every pass because the triangles at the end
                    // of the method are drawn only when the matching gray area was drawn in this
                    // same pass.
                    bPaintLeftArea = false;
                    bPaintRightArea = false;
                    iX = int.MinValue;
                    iX2 = int.MaxValue;
                    // This block runs only when at least one bound is positive. Each bound becomes
                    // a pixel by (value - fStartXShow) / (fEndXShow - fStartXShow) * width.
                    // Example: bounds 1 and 9, view 0..10 and width 400 give iX 40 and iX2 360.
                    if (fMinAdjustment > 0 || fMaxAdjustment > 0)
                    {
                        sL = "0 %";
                        sR = "100 %";
                        iX = (int)(((fMinAdjustment - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                        iX2 = (int)(((fMaxAdjustment - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                        // After this swap, iX2 is the smaller pixel and iX the larger, and each
                        // label follows its mark. In the example above, iX2 becomes 40 with sR "0
                        // %" and iX becomes 360 with sL "100 %". When the axis runs the other way,
                        // the max pixel is already the smaller one and nothing is swapped.
                        if (iX2 > iX)
                        {
                            pos = iX2;
                            iX2 = iX;
                            iX = pos;
                            s = sL;
                            sL = sR;
                            sR = s;
                        }

                        // imgMinMax is a strip 12 pixels high and as wide as panelX that carries
                        // the percentage labels; it is rebuilt here, and this method only writes
                        // the labels into it.
                        if (imgMinMax != null) imgMinMax.Dispose();
                        imgMinMax = new Bitmap(panelX.Width, 12);
                        graph = Graphics.FromImage(imgMinMax);
                        graph.TextRenderingHint = textRenderingHint;

                        graph.Clear(System.Drawing.Color.White);
                        // Left area: a mark inside the panel shades 0..iX2 light gray and gets a
                        // label; a mark at or beyond the right edge shades the whole panel; a mark
                        // left of 0 shades nothing. The triangle points here serve only to place
                        // the label, and the triangle itself is filled at the end.
                        if (iX2 >= 0)
                        {
                            if (iX2 < panelBitmap.Width - 1)
                            {
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, iX2, panelBitmap.Height);
                                bPaintLeftArea = true;
                                pointLRM = new Point[3];
                                pointLRM[0] = new Point(iX2, panelBitmap.Height);
                                pointLRM[1] = new Point(pointLRM[0].X, pointLRM[0].Y - 15);
                                pointLRM[2] = new Point(pointLRM[0].X + 7, pointLRM[0].Y);
                                sizeLRM = graph.MeasureString(sR, fnt);

                                // Centres the label on the mark and moves it by the width
                                // difference between the strip, which is panelX wide, and the
                                // plot.
                                graph.DrawString(sR, fnt, Brushes.Black, pointLRM[0].X - sizeLRM.Width / 2 + panelX.Width - panelBitmap.Width, 0);
                            }
                            else
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, panelBitmap.Width, panelBitmap.Height);
                        }

                        // Right area, the mirror of the left case: a mark inside the panel shades
                        // from iX to the right edge; a mark at or left of 0 shades the whole
                        // panel; a mark at or past the right edge shades nothing. Example: iX 360
                        // on a width of 400 shades a band 40 pixels wide.
                        if (iX < panelBitmap.Width - 1)
                        {
                            if (iX > 0)
                            {
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), iX, 0, panelBitmap.Width - iX, panelBitmap.Height);
                                bPaintRightArea = true;
                                pointRRM = new Point(iX, panelBitmap.Height);
                                pointRM = new Point[3];
                                pointRM[0] = new Point(pointRRM.X, pointRRM.Y);
                                pointRM[1] = new Point(pointRM[0].X, pointRM[0].Y - 15);
                                pointRM[2] = new Point(pointRM[0].X - 7, pointRM[0].Y);
                                sizeRRM = graph.MeasureString(sL, fnt);
                                graph.DrawString(sL, fnt, Brushes.Black, pointRM[0].X - sizeRRM.Width / 2 + panelX.Width - panelBitmap.Width, 0);
                            }
                            else
                                g.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), 0, 0, panelBitmap.Width, panelBitmap.Height);
                        }
                        graph.Flush();
                    }


                    // Focus bands are drawn only when bFocusAreaActive is set and es exists. Item
                    // 36 values replace those of item 27, and only item 36 supplies the second
                    // range held in fTIFocusRangeStart/End.
                    fFocusRangeStart = 0.0F;
                    fFocusRangeEnd = 0.0F;

                    if (bFocusAreaActive && es != null)
                    {
                        //Version 13+24 P3
                        if (es13_24 != null)
                        {
                            fFocusRangeStart = (float)es13_24.FocusRangeStart;
                            fFocusRangeEnd = (float)es13_24.FocusRangeEnd;
                        }

                        fTIFocusRangeStart = 0.0F;
                        fTIFocusRangeEnd = 0.0F;

                        //Version 50
                        if (es50 != null)
                        {
                            fFocusRangeStart = (float)es50.FokussierbereichAnfang;
                            fFocusRangeEnd = (float)es50.FokussierbereichEnde;
                            fTIFocusRangeStart = (float)es50.FokussierbereichTrennschichtAnfang;
                            fTIFocusRangeEnd = (float)es50.FokussierbereichTrennschichtEnde;
                        }

                        // The first band is mapped to pixels, capped at 32767, and ordered so that
                        // iPaintFType1 is the smaller value.
                        if (fFocusRangeStart > 0 || fFocusRangeEnd > 0)
                        {
                            fTemp1 = (fFocusRangeStart - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width;
                            fTemp2 = (fFocusRangeEnd - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width;
                            iPaintFType1 = (int)fTemp1;
                            iPaintFType2 = (int)fTemp2;
                            if (fTemp1 > 32767) iPaintFType1 = 32767;
                            if (fTemp2 > 32767) iPaintFType2 = 32767;
                            if (iPaintFType1 > iPaintFType2)
                            {
                                pos = iPaintFType2;
                                iPaintFType2 = iPaintFType1;
                                iPaintFType1 = pos;
                            }

                            // iPaintTarget2 becomes the left edge and iPaintTarget1 the right
                            // edge, both clipped to 0..width-1. Example on a width of 400: pixels
                            // -20 and 150 give left 0, right 150 and a fill 151 pixels wide. A
                            // band lying fully left of 0 or fully past the right edge leaves left
                            // >= right, so nothing is filled.
                            iPaintTarget1 = 0;
                            iPaintTarget2 = panelBitmap.Width - 1;
                            if (iPaintFType2 > 0)
                            {
                                if (iPaintFType2 < panelBitmap.Width - 1)
                                    iPaintTarget1 = iPaintFType2;
                                else
                                    iPaintTarget1 = panelBitmap.Width - 1;
                            }
                            if (iPaintFType1 < panelBitmap.Width - 1)
                            {
                                if (iPaintFType1 > 0)
                                    iPaintTarget2 = iPaintFType1;
                                else
                                    iPaintTarget2 = 0;
                            }
                            // The band is filled in green with alpha 75, so the gray shading
                            // beneath it stays visible.
                            if (iPaintTarget2 < iPaintTarget1)
                                g.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)), iPaintTarget2, 0, iPaintTarget1 - iPaintTarget2 + 1, panelBitmap.Height);
                        }
                        
                        // The second band uses the same ordering and clipping as the first, but
                        // without the 32767 cap.
                        if (fTIFocusRangeStart > 0 || fTIFocusRangeEnd > 0)
                        {
                            iPaintFType1 = (int)(((fTIFocusRangeStart - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                            iPaintFType2 = (int)(((fTIFocusRangeEnd - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                            if (iPaintFType1 > iPaintFType2)
                            {
                                pos = iPaintFType2;
                                iPaintFType2 = iPaintFType1;
                                iPaintFType1 = pos;
                            }

                            iPaintTarget1 = 0;
                            iPaintTarget2 = panelBitmap.Width - 1;
                            if (iPaintFType2 > 0)
                            {
                                if (iPaintFType2 < panelBitmap.Width - 1)
                                    iPaintTarget1 = iPaintFType2;
                                else
                                    iPaintTarget1 = panelBitmap.Width - 1;
                            }
                            if (iPaintFType1 < panelBitmap.Width - 1)
                            {
                                if (iPaintFType1 > 0)
                                    iPaintTarget2 = iPaintFType1;
                                else
                                    iPaintTarget2 = 0;
                            }
                            if (iPaintTarget2 < iPaintTarget1)
                                g.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)), iPaintTarget2, 0, iPaintTarget1 - iPaintTarget2 + 1, panelBitmap.Height);

                        }
                    }

                    if (es != null)
                    {

                        fStoerSignale = 0.0f;
                        curveData = (EchoKurveData)es.GetItemData(3);
                        if (curveData != null && curveData.EndStoerechospeicher > 0)
                            fStoerSignale = (float)curveData.EndStoerechospeicher / 100.0f;
                        else if (es.GetItemData(9) != null && DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString()) > 0)
                            fStoerSignale = (float)DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString());
                        
                        if (fStoerSignale > 0)
                        {
                            iPaint = (int)(((fStoerSignale - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                            pGr = new Pen(Color.Blue, 2.0F);
                            pGr.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                            pGr.DashPattern = new float[] { 5.0F, 5.0F };
                            g.DrawLine(pGr, iPaint, 0, iPaint, panelBitmap.Height);
                        }
                    }


                    //Gitterlinien
                    g.DrawImage(imgGrid, iMoveX, iMoveY);

                    // Values for the vertical height marker lines; they stay zero, and no line is
                    // drawn, unless item 27 or item 36 is present.
                    float fMinimumHeight = 0.0f;
                    float fMaximumHeight = 0.0f;
                    float fEndeWirksam = 0.0f;

                    // Version P3
                    if (es != null && (es13_24 != null || es50 != null))
                    {
                        s1 = "";
                        s2 = "";

                        // When both records exist, the item 36 values and texts overwrite those of
                        // item 27, yet the label for the maximum line is drawn only when item 27
                        // is present. The maximum is then capped at item 8, which is unboxed as a
                        // double; if item 8 holds anything else, the cast throws and the catch
                        // block ends the pass.
                        if (es13_24 != null)
                        {
                            fMinimumHeight = (float)es13_24.VesselHeight;
                            fMaximumHeight = (float)(es13_24.VesselHeight + es13_24.AddRange);
                            s1 = dictionary.Text("devA_sId_229");
                            s2 = dictionary.Text("devB_sId_379");
                        }

                        //Version 50, Minimale Höhe: Sondenlänge, Maximale Höhe: MinimaleHöhe + SicherheitAmSondenende
                        if (es50 != null)
                        {
                            fMinimumHeight = (float)es50.SondenLaenge;
                            fMaximumHeight = (float)(es50.SicherheitAmSondenende + es50.SondenLaenge);
                            s1 = dictionary.Text("4702");
                            s2 = dictionary.Text("devC_sId_120412_082139");
                            fEndeWirksam = (float)es50.EndeWirksameStoersignalausblendung;
                        }

                        //Maximum Höhe kann nicht größer als die Sonden Länge sein.
                        if (fMaximumHeight > (double)es.GetItemData(8))
                            fMaximumHeight = (float)((double)es.GetItemData(8));

                        // Shared vertical text format and dashed pens for the marker lines:
                        // CadetBlue for the minimum and maximum height, blue for the fEndeWirksam
                        // line.
                        sF = new StringFormat();
                        sF.FormatFlags = StringFormatFlags.DirectionVertical;
                        sF.Alignment = StringAlignment.Center;
                        p11 = new Pen(Color.CadetBlue);
                        p11.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        p22 = new Pen(Color.Blue);
                        p22.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                        // Labels are anchored at half the panel height when the y axis shows dB;
                        // otherwise they are anchored at the bottom row with Far alignment.
                        if (labelY.Text == "dB")
                        {
                            iJPos = panelBitmap.ClientSize.Height / 2;
                            sF.Alignment = StringAlignment.Center;
                        }
                        else
                        {
                            iJPos = panelBitmap.ClientSize.Height - 1;
                            sF.Alignment = StringAlignment.Far;
                        }
                        // The fEndeWirksam line is shown only for the listed user roles or a Flex
                        // P3 sensor, and only when its pixel lies strictly inside the panel. sF2
                        // is a copy, so changing its alignment leaves sF as it is for the height
                        // labels.
                        if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService || ecv.SensorInfo.IsFlexP3())
                        {
                            iJR = 0;
                            if (fEndeWirksam > 0)
                            {
                                iJR = (int)(((fEndeWirksam - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                                if (iJR > 0 && iJR < panelBitmap.ClientSize.Width - 1)
                                {
                                    sF2 = new StringFormat(sF);
                                    sF2.Alignment = StringAlignment.Far;
                                    sText = dictionary.Text("178");
                                    // The label is placed at x - 3 with Far line alignment when
                                    // the line's pixel exceeds the font height plus one; otherwise
                                    // it is placed at x with Near alignment. Example: with a
                                    // 13-pixel font, the switch is at 14, so a line at x 10 uses
                                    // Near and a line at x 50 uses Far.
                                    if (iJR > fnt.Height + 1)
                                    {
                                        sF2.LineAlignment = StringAlignment.Far;
                                        DrawVerticalText(g, sText, fnt, Brushes.Blue, iJR - 3, iJPos, sF2);
                                    }
                                    else
                                    {
                                        sF2.LineAlignment = StringAlignment.Near;
                                        DrawVerticalText(g, sText, fnt, Brushes.Blue, iJR, iJPos, sF2);
                                    }

                                    g.DrawLine(p22, iJR, 0, iJR, panelBitmap.ClientSize.Height);
                                }
                            }
                        }

                        //bei P3 wir die maximale Höhe um Vesselheight verschoben.
                        if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService || ecv.SensorInfo.IsFlexP3())
                        {
                            // After this block, iJR holds the minimum-height pixel, which the
                            // maximum label reads to keep clear of the minimum label. The maximum
                            // block also requires fMinimumHeight > 0, so iJR has always been
                            // computed when it is read there.
                            iJR = 0;
                            if (fMinimumHeight > 0)
                            {
                                iJR = (int)(((fMinimumHeight - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                                if (iJR > 0 && iJR < panelBitmap.ClientSize.Width - 1)
                                {
                                    if (iJR > fnt.Height + 1)
                                    {
                                        sF.LineAlignment = StringAlignment.Far;
                                        DrawVerticalText(g, s1, fnt, Brushes.CadetBlue, iJR - 3, iJPos, sF);
                                    }
                                    else
                                    {
                                        sF.LineAlignment = StringAlignment.Near;
                                        DrawVerticalText(g, s1, fnt, Brushes.CadetBlue, iJR, iJPos, sF);
                                    }

                                    g.DrawLine(p11, iJR, 0, iJR, panelBitmap.ClientSize.Height);
                                }

                            }
                            // The maximum line is drawn only when the sensor reports
                            // HasValidVesselHeightAddRange, and unlike the other markers it may
                            // sit on the last column, because the test is <= width.
                            if (ecv.SensorInfo.HasValidVesselHeightAddRange)
                            {
                                if (fMaximumHeight >= 0 && fMinimumHeight > 0)
                                {
                                    iJRMax = (int)(((fMaximumHeight - fStartXShow) / (fEndXShow - fStartXShow)) * panelBitmap.ClientSize.Width);
                                    if (iJRMax > 0 && iJRMax <= panelBitmap.ClientSize.Width)
                                    {
                                        if (es13_24 != null)
                                        {
                                            // The maximum label uses the Far placement only when
                                            // it also lies more than a font height plus three
                                            // pixels beyond the minimum line, which keeps the two
                                            // labels apart. Example: with a 13-pixel font and the
                                            // minimum at 100, a maximum at 110 uses Near and one
                                            // at 120 uses Far.
                                            if (iJRMax > fnt.Height + 1 && iJRMax > iJR + fnt.Height + 3)
                                            {
                                                sF.LineAlignment = StringAlignment.Far;
                                                DrawVerticalText(g, s2, fnt, Brushes.CadetBlue, iJRMax - 3, iJPos, sF);
                                            }
                                            else
                                            {
                                                sF.LineAlignment = StringAlignment.Near;
                                                DrawVerticalText(g, s2, fnt, Brushes.CadetBlue, iJRMax, iJPos, sF);
                                            }
                                        }

                                        g.DrawLine(p11, iJRMax, 0, iJRMax, panelBitmap.ClientSize.Height);
                                    }
                                }
                            }
                        }
                    }

                    // s1 collects one line per active curve only so the widest name can be
                    // measured; every legend entry then starts at the same x, fOffX pixels left of
                    // the right edge.
                    if (bOptionsLegendeActive)
                    {
                        s1 = "";

                        if (bEchoCurveActive)
                            s1 += "\n" + sEchoCurveName;
                        if (bDetectionCurveActive)
                            s1 += "\n" + sDetektionCurveName;
                        if (bErrorCurveActive)
                            s1 += "\n" + sFalseSignalCurveName;
                        if (bEchoCurveLogActive)
                            s1 += "\n" + sLogEchoCurveName;
                        if (bRawCurveActive)
                            s1 += "\n" + sRawCurveName;
                        if (bEchoCurveComparisonActive)
                            s1 += "\n" + sEchoCurveComparisonName;
                        if (bOverfillActive)
                            s1 += "\n" + sOverfillName;
                        if (bRawCurveVoltActive)
                            s1 += "\n" + sEchoCurveName;
                        if (bBaselineCurveActive)
                            s1 += "\n" + sBaselineCurve;
                        if (bDifferenceBaselineCurveActive)
                            s1 += "\n" + sDifferenceBaselineCurve;
                        if (bDetectionCurveVoltPosActive)
                            s1 += "\n" + sDetectionTresholdCurvePos;
                        if (bDetectionCurveVoltNegActive)
                            s1 += "\n" + sDetectionTresholdCurveNeg;

                        // Held curves add to the measured text only when cbHold is checked. Each
                        // set bit of iSavedCurvesShows adds one name, and two bits that share a
                        // name add it twice, which does not change the measured width.
                        if (cbHold.Checked)
                        {
                            if ((iSavedCurvesShows & 16384) != 0)
                                s1 += "\n" + sEchoCurveNameHold;
                            if ((iSavedCurvesShows & 8192) != 0)
                                s1 += "\n" + sDetektionCurveNameHold;
                            if ((iSavedCurvesShows & 32768) != 0)
                                s1 += "\n" + sFalseSignalCurveNameHold;
                            if ((iSavedCurvesShows & 4096) != 0)
                                s1 += "\n" + sRawCurveNameHold;
                            if ((iSavedCurvesShows & 1024) != 0)
                                s1 += "\n" + sEchoCurveNameHold;
                            if ((iSavedCurvesShows & 256) != 0)
                                s1 += "\n" + sDetektionCurveNameHold;
                            if ((iSavedCurvesShows & 512) != 0)
                                s1 += "\n" + sFalseSignalCurveNameHold;
                            if ((iSavedCurvesShows & 2048) != 0)
                                s1 += "\n" + sLogEchoCurveNameHold;
                            if ((iSavedCurvesShows & 131072) != 0)
                                s1 += "\n" + sOverfillNameHold;
                            if ((iSavedCurvesShows & 1048576) != 0)
                                s1 += "\n" + sEchoCurveNameHold;
                            if ((iSavedCurvesShows & 2097152) != 0)
                                s1 += "\n" + sBaselineCurveHold;
                            if ((iSavedCurvesShows & 4194304) != 0)
                                s1 += "\n" + sDifferenceBaselineCurveHold;
                            if ((iSavedCurvesShows & 8388608) != 0)
                                s1 += "\n" + sDetectionTresholdCurvePosHold;
                            if ((iSavedCurvesShows & 16777216) != 0)
                                s1 += "\n" + sDetectionTresholdCurveNegHold;
                        }

                        // Removes the leading newline added by the first entry; an empty s1 is
                        // left as it is.
                        if (s1.Length > 0)
                            s1 = s1.Remove(0, 1);
                        // fOffX is the width of the widest line, and fHeight is the height of one
                        // text line, used as the row step. Example: a widest name of 80 pixels on
                        // a 400-pixel panel puts the text at x 320 and its colour sample from x
                        // 300 to 315.
                        fOffX = g.MeasureString(s1, labelX.Font).Width;
                        float fHeight = g.MeasureString("X", labelX.Font).Height;


                        // Rows start 5 pixels from the top, and each drawn entry moves fOffY down
                        // one line; entries are drawn in the same order as they were added to the
                        // measured text.
                        float fOffY = 5;
                        if (bEchoCurveActive)
                        {
                            s2 = sEchoCurveName;
                            g.DrawString(s2, labelX.Font, Brushes.Red, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Red, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bDetectionCurveActive)
                        {
                            s2 = sDetektionCurveName;
                            // The detection curve sample is green for Flex sensors and black for
                            // all others; the held detection entry below follows the same split
                            // with DarkSeaGreen and Gray.
                            if (ecv.SensorInfo.IsFlex())
                            {
                                g.DrawString(s2, labelX.Font, Brushes.Green, panelBitmap.Width - fOffX, fOffY);
                                g.DrawLine(Pens.Green, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            }
                            else
                            {
                                g.DrawString(s2, labelX.Font, Brushes.Black, panelBitmap.Width - fOffX, fOffY);
                                g.DrawLine(Pens.Black, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            }
                            fOffY += fHeight;
                        }
                        if (bErrorCurveActive)
                        {
                            s2 = sFalseSignalCurveName;
                            g.DrawString(s2, labelX.Font, Brushes.Blue, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Blue, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bEchoCurveLogActive)
                        {
                            s2 = sLogEchoCurveName;
                            g.DrawString(s2, labelX.Font, Brushes.Black, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Black, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bRawCurveActive)
                        {
                            s2 = sRawCurveName;
                            g.DrawString(s2, labelX.Font, Brushes.Green, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Green, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if (bEchoCurveComparisonActive)
                        {
                            s2 = sEchoCurveComparisonName;
                            g.DrawString(s2, labelX.Font, Brushes.Coral, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Coral, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if (bOverfillActive)
                        {
                            s2 = sOverfillName;
                            g.DrawString(s2, labelX.Font, Brushes.DarkViolet, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.DarkViolet, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);

                            g.DrawLine(new Pen(Color.FromArgb(Color.Violet.ToArgb() + 2013265920), 5.0F), panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2 + 3, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2 + 3);
                            fOffY += fHeight;
                        }

                        // The raw volt entry reuses sEchoCurveName and red, the same text and
                        // colour as the echo curve entry.
                        if (bRawCurveVoltActive)
                        {
                            s2 = sEchoCurveName;
                            g.DrawString(s2, labelX.Font, Brushes.Red, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Red, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bBaselineCurveActive)
                        {
                            s2 = sBaselineCurve;
                            g.DrawString(s2, labelX.Font, Brushes.Blue, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Blue, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bDifferenceBaselineCurveActive)
                        {
                            s2 = sDifferenceBaselineCurve;
                            g.DrawString(s2, labelX.Font, Brushes.Black, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Black, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bDetectionCurveVoltPosActive)
                        {
                            s2 = sDetectionTresholdCurvePos;
                            g.DrawString(s2, labelX.Font, Brushes.Brown, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Brown, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if (bDetectionCurveVoltNegActive)
                        {
                            s2 = sDetectionTresholdCurveNeg;
                            g.DrawString(s2, labelX.Font, Brushes.Brown, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Brown, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }


                        // Held entries are drawn from the bits alone. Where two bits map to one
                        // entry, the name appears only once in the legend even when both bits are
                        // set.
                        if ((iSavedCurvesShows & 1024) != 0 || (iSavedCurvesShows & 16384) != 0)
                        {
                            s2 = sEchoCurveNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.Orange, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Orange, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if ((iSavedCurvesShows & 256) != 0 || (iSavedCurvesShows & 8192) != 0)
                        {
                            s2 = sDetektionCurveNameHold;
                            if (ecv.SensorInfo.IsFlex())
                            {
                                g.DrawString(s2, labelX.Font, Brushes.DarkSeaGreen, panelBitmap.Width - fOffX, fOffY);
                                g.DrawLine(Pens.DarkSeaGreen, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            }
                            else
                            {
                                g.DrawString(s2, labelX.Font, Brushes.Gray, panelBitmap.Width - fOffX, fOffY);
                                g.DrawLine(Pens.Gray, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            }
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 512) != 0 || (iSavedCurvesShows & 32768) != 0)
                        {
                            s2 = sFalseSignalCurveNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.DodgerBlue, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.DodgerBlue, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if ((iSavedCurvesShows & 2048) != 0)
                        {
                            s2 = sLogEchoCurveNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.Gray, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Gray, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 4096) != 0)
                        {
                            s2 = sRawCurveNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.DarkSeaGreen, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.DarkSeaGreen, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if ((iSavedCurvesShows & 131072) != 0)
                        {
                            s2 = sOverfillNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.Violet, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Violet, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                        if ((iSavedCurvesShows & 1048576) != 0)
                        {
                            s2 = sEchoCurveNameHold;
                            g.DrawString(s2, labelX.Font, Brushes.Orange, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Orange, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 2097152) != 0)
                        {
                            s2 = sBaselineCurveHold;
                            g.DrawString(s2, labelX.Font, Brushes.DodgerBlue, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.DodgerBlue, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 4194304) != 0)
                        {
                            s2 = sDifferenceBaselineCurveHold;
                            g.DrawString(s2, labelX.Font, Brushes.Gray, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.Gray, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 8388608) != 0)
                        {
                            s2 = sDetectionTresholdCurvePosHold;
                            g.DrawString(s2, labelX.Font, Brushes.RosyBrown, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.RosyBrown, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }
                        if ((iSavedCurvesShows & 16777216) != 0)
                        {
                            s2 = sDetectionTresholdCurveNegHold;
                            g.DrawString(s2, labelX.Font, Brushes.RosyBrown, panelBitmap.Width - fOffX, fOffY);
                            g.DrawLine(Pens.RosyBrown, panelBitmap.Width - fOffX - 20, fOffY + fHeight / 2, panelBitmap.Width - fOffX - 5, fOffY + fHeight / 2);
                            fOffY += fHeight;
                        }

                    }

                    // Saved curves are drawn before the current curve image so the current one
                    // lies on top, and the point-info overlay from DrawInfoOfPoint goes above both
                    // at the origin. No curve layer is drawn when es is null.
                    if (es != null)
                    {
                        if (esSaved != null && imgSaved != null)
                            g.DrawImage(imgSaved, iMoveX, iMoveY);

                        g.DrawImage(img, iMoveX, iMoveY);

                        g.Flush();
                        g.DrawImage(DrawInfoOfPoint(), 0, 0);
                    }


                    // The one-pixel frame uses width - 1 and height - 1 so that its right and
                    // bottom edges fall inside the bitmap.
                    g.DrawRectangle(new Pen(Color.Black), 0, 0, panelBitmap.Width - 1, panelBitmap.Height - 1);

                    // hasItems is true only when es.Items holds at least one non-null entry, so an
                    // echo shot whose list is empty or all null counts as having no data.
                    bool hasItems = false;
                    if (es != null)
                    {
                        foreach (EchoShotItem esi in es.Items)
                        {
                            if (esi != null)
                            {
                                hasItems = true;
                                break;
                            }
                        }
                    }

                    // When there is no echo shot, the error flag is set, or there are no items, a
                    // centred light-gray message is drawn over the plot; the text is empty when no
                    // dictionary is available.
                    if (es == null || es.Error || !hasItems)
                    {
                        sF = new StringFormat();
                        sF.Alignment = StringAlignment.Center;
                        sF.LineAlignment = StringAlignment.Center;
                        int rSize = 25;

                        if (es == null)
                        {
                            if (dictionary != null)
                                s2 = dictionary.Text("devB_sId_16"); // No Echo
                            else
                                s2 = "";
                        }
                        else
                        {
                            if (dictionary != null)
                                s2 = dictionary.Text("devB_sId_17"); // Keine Auswertung an dieser Stelle
                            else
                                s2 = "";
                        }
                        int pagesize, gap;
                        // The font starts at 25 points and shrinks in steps of 5 while the text
                        // reaches the bitmap width or height or does not fit completely, where
                        // pagesize counts the characters that fit; it stops at 5. Example: a text
                        // that first fits at 15 is measured at 25, 20 and 15.
                        sizeLRM = g.MeasureString(s2, new Font("Arial", rSize), new SizeF(imgBitmap.Width, imgBitmap.Height), sF, out pagesize, out gap);
                        while ((sizeLRM.Width >= imgBitmap.Width || sizeLRM.Height >= imgBitmap.Height) || pagesize < s2.Length)
                        {
                            if (rSize <= 5)
                                break;
                            rSize -= 5;

                            sizeLRM = g.MeasureString(s2, new Font("Arial", rSize), new SizeF(imgBitmap.Width, imgBitmap.Height), sF, out pagesize, out gap);
                        }

                        g.DrawString(s2,
                            new Font("Arial", rSize),
                            Brushes.LightGray,
                            new Rectangle(0, 0, imgBitmap.Width, imgBitmap.Height),
                            sF);
                    }

                    // The triangles are filled last so they lie above the curves, frame and
                    // message. Their points are recomputed from iX2 and iX, which have not changed
                    // since the shading. Each triangle sits on the bottom edge, is 15 pixels high
                    // and 7 wide, and points away from its gray area.
                    if (bPaintLeftArea)
                    {
                        pointLRM = new Point[3];
                        pointLRM[0] = new Point(iX2, panelBitmap.Height);
                        pointLRM[1] = new Point(pointLRM[0].X, pointLRM[0].Y - 15);
                        pointLRM[2] = new Point(pointLRM[0].X + 7, pointLRM[0].Y);

                        g.FillPolygon(Brushes.Black, pointLRM);
                    }
                    if (bPaintRightArea)
                    {
                        pointRM = new Point[3];
                        pointRM[0] = new Point(iX, panelBitmap.Height);
                        pointRM[1] = new Point(pointRM[0].X, pointRM[0].Y - 15);
                        pointRM[2] = new Point(pointRM[0].X - 7, pointRM[0].Y);

                        g.FillPolygon(Brushes.Black, pointRM);
                    }
                    g.Flush();

                    // Scrollbars konfigurieren
                    hScrollBar1.Minimum = 0;
                    // The horizontal bar works in panel pixels. Value is the offset of the shown
                    // start within the full picture range, and LargeChange is the shown width;
                    // both are scaled to the panel width and clamped to 0..width. Example: picture
                    // 0..100, shown 25..50 and width 400 give Value 100, LargeChange 100 and
                    // SmallChange 10.
                    hScrollBar1.Maximum = panelBitmap.Width;
                    pos = (int)(((fStartXShow - fStartXPic) / (fEndXPic - fStartXPic)) * panelBitmap.Width);
                    if (pos < hScrollBar1.Minimum)
                        pos = hScrollBar1.Minimum;
                    if (pos > hScrollBar1.Maximum)
                        pos = hScrollBar1.Maximum;
                    hScrollBar1.Value = pos;

                    iX = (int)(((fEndXShow - fStartXShow) / (fEndXPic - fStartXPic)) * panelBitmap.Width);
                    if (iX < hScrollBar1.Minimum)
                        iX = hScrollBar1.Minimum;
                    if (iX > hScrollBar1.Maximum)
                        iX = hScrollBar1.Maximum;
                    hScrollBar1.LargeChange = iX;
                    hScrollBar1.SmallChange = hScrollBar1.LargeChange / 10;

                    // The bar is shown when the visible part is smaller than the whole range and
                    // hidden otherwise. A change in visibility sets bNoPaintNow, so any re-entry
                    // into this method during the change returns at once, and it also sets
                    // bPosChanged.
                    if (hScrollBar1.LargeChange < hScrollBar1.Maximum - hScrollBar1.Minimum - 1)
                    {
                        if (!hScrollBar1.Visible && Visible)
                        {
                            hScrollBar1.Visible = true;
                            bNoPaintNow = true;
                            bPosChanged = true;
                        }
                    }
                    else
                    {
                        if (hScrollBar1.Visible && Visible)
                        {
                            hScrollBar1.Visible = false;
                            bNoPaintNow = true;
                            bPosChanged = true;
                        }
                    }



                    vScrollBar1.Minimum = 0;
                    // The vertical bar mirrors the horizontal one but is measured from the end
                    // values, so Value 0 means the top of the picture range is shown. Example:
                    // picture start 0 and end 100, shown 60..90 and height 300 give Value (90 -
                    // 100) / (0 - 100) * 300 = 30 and LargeChange (60 - 90) / (0 - 100) * 300 =
                    // 90.
                    vScrollBar1.Maximum = panelBitmap.Height;
                    pos = (int)(((fEndYShow - fEndYPic) / (fStartYPic - fEndYPic)) * panelBitmap.Height);
                    if (pos < vScrollBar1.Minimum)
                        pos = vScrollBar1.Minimum;
                    if (pos > vScrollBar1.Maximum)
                        pos = vScrollBar1.Maximum;
                    vScrollBar1.Value = pos;

                    iX = (int)(((fStartYShow - fEndYShow) / (fStartYPic - fEndYPic)) * panelBitmap.Height);
                    if (iX < vScrollBar1.Minimum)
                        iX = vScrollBar1.Minimum;
                    if (iX > vScrollBar1.Maximum)
                        iX = vScrollBar1.Maximum;
                    vScrollBar1.LargeChange = iX;
                    vScrollBar1.SmallChange = vScrollBar1.LargeChange / 10;

                    if (vScrollBar1.LargeChange < vScrollBar1.Maximum - vScrollBar1.Minimum - 1)
                    {
                        if (!vScrollBar1.Visible && Visible)
                        {
                            bNoPaintNow = true;
                            vScrollBar1.Visible = true;
                            bPosChanged = true;
                        }
                    }
                    else
                    {
                        if (vScrollBar1.Visible && Visible)
                        {
                            bNoPaintNow = true;
                            vScrollBar1.Visible = false;
                            bPosChanged = true;

                        }
                    }




                    // ecv receives the same view range before the axis bitmaps are built from it,
                    // so the scales in panelX, panelY and panelDist match the plot. Each old
                    // bitmap is disposed before it is replaced and its panel repainted, and the
                    // panelDist image is drawn shifted left by iOffPanelDistLeft.
                    ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);

                    if (imgX != null) imgX.Dispose();
                    imgX = ecv.GetBitmap(new Size(panelX.Width, panelX.Height),
                        new Rectangle(10, 6, panelBitmap.Width, panelX.Height - 6),
                        ref epi, 4, 1.0, 1.0);
                    panelX.Refresh();

                    if (imgY != null) imgY.Dispose();
                    imgY = ecv.GetBitmap(new Size(panelY.Width, panelY.Height),
                        new Rectangle(0, 5, panelY.Width, panelBitmap.Height),
                        ref epi, 8, 1.0, 1.0);
                    panelY.Refresh();

                    if (imgDist != null) imgDist.Dispose();
                    imgDist = ecv.GetBitmap(new Size(panelDist.Width, panelDist.Height + 30),
                        new Rectangle(-iOffPanelDistLeft, 0, panelBitmap.Width, panelDist.Height + 30),
                        ref epi, 16, 1.0, 1.0);
                    panelDist.Refresh();


                    // If a scroll bar changed visibility in this pass, the flag is cleared and the
                    // whole image is built once more with the current panel sizes; otherwise
                    // panelBitmap is simply repainted. The repeated pass sets the flag again only
                    // if visibility changes again.
                    if (bNoPaintNow)
                    {
                        bNoPaintNow = false;
                        panelBitmapPaint();
                    }
                    else
                    {
                        panelBitmap.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, never rethrown. The chain of inner exceptions is logged
                // with one more indent level per depth, and the original indent level is restored
                // afterwards.
                Trace.WriteLine("panelBitmapPaint Error: " + ex.Message, "CurveViewP3");
                if (ex.InnerException != null)
                {
                    int alte_Tiefe = Trace.IndentLevel;
                    while (ex.InnerException != null)
                    {
                        Trace.Indent();
                        ex = ex.InnerException;
                        Trace.WriteLine(ex.Message, "CurveViewP3");
                    }
                    Trace.IndentLevel = alte_Tiefe;
                }
            }
        }
    }
}
