/*
 * Renders the curve control's current view into a 600 by 470 bitmap for printing: a white
 * background, a 520 by 380 chart area at (40,30), axis strips, a title and a colour-coded legend
 * underneath. The method drives the shared ecv renderer. It sets ecv's zoom from the fStart/fEnd
 * show fields and builds a filter mask from the control's curve flags. It then asks ecv.GetBitmap
 * for separate layer bitmaps, briefly switching ecv's data to esSaved and its Y range to 0..MaxDb
 * and restoring both each time. Calibration zones, focus ranges and distance markers read from es
 * item data are painted first, and the curve layers are composited over them. The legend is
 * written last and can grow the bitmap one row at a time through ResizePicture, after which the
 * layers and the Graphics are disposed and the bitmap is handed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveView
    {
        /// <summary>
        /// Erstellt eine Bitmap von der Curve
        /// </summary>
        private Bitmap BuildCurvesForPrinting()
        {
            // The layout is fixed in pixels. The chart is 520 wide and 380 high, which leaves 40
            // pixels on the left for the Y axis, 40 on the right for a second Y axis, 30 above it
            // and 60 below it for the title, the X axis and the first legend row.
            int bmpWidth = 600;
            int bmpHeight = 470;
            int chartWidth = bmpWidth - 80;
            int chartHeight = bmpHeight - 90;
            int chartLeft = 40;
            int chartTop = 30;
            Rectangle yAxisRect = new Rectangle(0, 5, 30, chartHeight);
            Rectangle titleRect = new Rectangle(10, 0, chartWidth, 20);
            Rectangle xAxisRect = new Rectangle(5, 0, chartWidth, 60);

            // rc is the result and everything is drawn into it through gr. Both are passed by
            // reference to ResizePicture when the legend needs more rows, so after that either
            // local may refer to a different object.
            Bitmap rc = new Bitmap(bmpWidth, bmpHeight);

            Graphics gr = Graphics.FromImage(rc);
            gr.TextRenderingHint = textRenderingHint;
            gr.Clear(Color.White);

            int anzfilter = 0;

            // Without a renderer the caller still gets a blank white bitmap of the base size.
            if (ecv == null)
                return rc;

            
            Bitmap echo_pic = null, abbruch_pic = null, grafic_pic = null, ovfgrafic_pic = null, savedloggrafic_pic = null, loggrafic_pic = null, ygrafic_pic = null, y2grafic_pic = null, titel_pic = null;

            // ecv keeps its zoom between calls, so the visible window is set before any layer is
            // rendered. Every later block that widens the Y range restores exactly this window
            // afterwards, because the layers rendered after it depend on it.
            ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);

           


            /* Filterung der anzuzeigenden Daten                   */
            /* ********************************************** */

            anzfilter = 0;
            // anzfilter is a bit mask: each active curve flag adds its own value. The values
            // differ per platform, so the P3 branch and the other branch map the same flags to
            // different bits. The mask reaches ecv only in the echo_pic request, where 2 is added
            // to it.
            if (context.Plattform == "P3")
            {
                if (bEchoCurveActive)
                    anzfilter += 16384;

                if (bDetectionCurveActive)
                    anzfilter += 8192;

                if (bErrorCurveActive)
                    anzfilter += 32768;

                if (bRawCurveActive)
                    anzfilter += 4096;

                if (bEchoCurveComparisonActive)
                    anzfilter += 65536;

                if (bOverfillActive)
                    anzfilter += 131072;

                if (bRawCurveVoltActive)
                    anzfilter += 1048576;

                if (bBaselineCurveActive)
                    anzfilter += 2097152;

                if (bDifferenceBaselineCurveActive)
                    anzfilter += 4194304;

                // The volt detection flag adds two values at once.
                if (bDetectionCurveVoltActive)
                {
                    anzfilter += 8388608;
                    anzfilter += 16777216;
                }
            }
            else
            {
                if (bEchoCurveActive)
                    anzfilter += 1024;

                if (bDetectionCurveActive)
                    anzfilter += WM_KEYDOWN;

                if (bErrorCurveActive)
                    anzfilter += 512;

                if (bEchoCurveLogActive)
                    anzfilter += 2048;
            }

            // This value is added on both platforms, after whichever branch ran.
            if (bEchoDataActive)
                anzfilter += 33554432; // -> zeigt zusätzlich Stützstellen an wenn aktiviert



            // grafic_pic is rendered before any data switch, with whatever data ecv currently
            // holds. Its mask depends only on bOverfillActive, not on anzfilter.
            if (bOverfillActive)            
                grafic_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 393250, 1d, 1d);               
            else
                grafic_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 34, 1d, 1d);
           
            // For held curves, ecv is pointed at the saved data set and rendered with
            // iSavedCurvesShows as the mask. It is pointed back at es at the end of the block, and
            // echo_pic and every later layer depend on that restore.
            if (esSaved != null && esSaved != null)
            {
                ecv.SetData(esSaved);
                ovfgrafic_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 2 + iSavedCurvesShows, 1d, 1d);

                // 2048 is the value the non-P3 branch adds for bEchoCurveLogActive. When that bit
                // is set, the saved log layer is rendered with the Y range widened to 0..MaxDb,
                // and the zoom is restored right after.
                if ((iSavedCurvesShows & 2048) != 0)
                {
                    ecv.Zoom(fStartXShow, fEndXShow, 0, ecv.SensorInfo.MaxDb);
                    savedloggrafic_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 1073743874, 1d, 1d);
                    ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);
                }
                
                ecv.SetData(es);
            }


            // echo_pic holds the live curves selected by anzfilter and is later drawn on top of
            // every other curve layer.
            echo_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 2 + anzfilter, 1d, 1d);
            loggrafic_pic = null;
            // The live log layer also needs the 0..MaxDb Y range, so it gets the same
            // widen-and-restore sequence as the saved log layer.
            if (bEchoCurveLogActive)
            {
                ecv.Zoom(fStartXShow, fEndXShow, 0, ecv.SensorInfo.MaxDb);
                loggrafic_pic = ecv.GetBitmap(new Size(chartWidth, chartHeight), ref epi, 2050, 1d, 1d);
                ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);
            }
            // The title and axis layers are rendered at their own sizes: the title strip is 540 by
            // 20, each Y axis strip 30 by 390, and the X axis strip 530 by 60.
            titel_pic = ecv.GetBitmap(new Size(chartWidth + 20, 20), titleRect, ref epi, 4, 1d, 1d);
            ygrafic_pic = ecv.GetBitmap(new Size(30, chartHeight + 10), yAxisRect, ref epi, 8, 1d, 1d);

            y2grafic_pic = null;
            // A second Y axis is rendered only while panelY2 is visible on screen. It uses the
            // 0..MaxDb range, and the zoom is restored afterwards.
            if (panelY2.Visible)
            {
                ecv.Zoom(fStartXShow, fEndXShow, 0, ecv.SensorInfo.MaxDb);
                y2grafic_pic = ecv.GetBitmap(new Size(30, chartHeight + 10), yAxisRect, ref epi, 64, 1d, 1d);
                ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);

            }

            abbruch_pic = ecv.GetBitmap(new Size(chartWidth + 10, 60), xAxisRect, ref epi, 16, 1d, 1d);

            // skalenstart and skalenende are calibration positions in X units. They stay 0 unless
            // a source below sets them, and when both are 0 the calibration shading is skipped.
            float skalenstart=0f;

            float skalenende = 0f;
            
            // Abgleich/calibration
            if ( eCurveViewMode == CurveViewEvents.CurveViewMode.DTM  || eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer)
            {
                // Precedence: the SensorInfo strings count only in DTM and MultiViewer modes and
                // only when both are non-empty. Item 27 of es then overrides them, and item 36
                // overrides item 27, because each later assignment replaces the earlier one.
                if (ecv.SensorInfo.Min_abgleich != "" && ecv.SensorInfo.Max_abgleich != "")
                {
                    skalenstart = (System.Single)Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(ecv.SensorInfo.Min_abgleich);
                    skalenende = (System.Single)Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(ecv.SensorInfo.Max_abgleich);
                }
            }

            if (es != null)
            {
                AdditionalInformationEchoCurveP3 xai = (AdditionalInformationEchoCurveP3)es.GetItemData(27);
                if (xai != null)
                {
                    skalenstart = (float)xai.MinAdjustment;
                    skalenende = (float)xai.MaxAdjustment;
                }
                AdditionalInformationEchoCurveP3Flex xaif = (AdditionalInformationEchoCurveP3Flex)es.GetItemData(36);
                if (xaif != null)
                {
                    skalenstart = (float)xaif.AbgleichMinGesamtfuellstand;
                    skalenende = (float)xaif.AbgleichMaxGesamtfuellstand;
                }
            }

            // Calibration zones: the areas outside the calibrated span are shaded light gray, and
            // each end of the span inside the chart gets a black triangle with a percent label.
            if (skalenstart > 0 || skalenende > 0)
            {
                string anfang_txt = "0 %";
                string ende_txt = "100 %";

          
                // X values map linearly onto the chart width: pixel = (value - fStartXShow) /
                // (fEndXShow - fStartXShow) * chartWidth, truncated toward zero. With a view of
                // 0..10 and chartWidth 520, a value of 2 gives 104 and 8 gives 416.
                int m_tmp1 = (int)((skalenstart - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);
                int m_tmp2 = (int)((skalenende - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);

                int hi=0;

                // After this block m_tmp2 holds the left pixel and m_tmp1 the right one, and the
                // labels travel with their values. In the example the swap happens, so the left
                // mark at 104 reads "0 %" and the right mark at 416 reads "100 %". If the start
                // maps to the right of the end, no swap is needed and the left mark reads "100 %".
                if (m_tmp2 > m_tmp1)
                {
                    hi = m_tmp2;
                    m_tmp2 = m_tmp1;
                    m_tmp1 = hi;
                    string txttmp = anfang_txt;
                    anfang_txt = ende_txt;
                    ende_txt = txttmp;
                }

                // The left zone is shaded from the chart's left edge to m_tmp2. If m_tmp2 reaches
                // chartWidth-1 or beyond, the whole chart is shaded and no marker is drawn. A
                // negative m_tmp2 shades nothing on this side.
                if (m_tmp2 >= 0 )
                {
                    if (m_tmp2 < chartWidth - 1)
                    {
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), chartLeft, chartTop, m_tmp2, chartHeight);
                        Point x = new Point(chartLeft + m_tmp2, chartTop + chartHeight);
                        // The triangle stands on the chart's bottom edge, 15 pixels high and 7
                        // wide, pointing right into the calibrated span. Its label is centred
                        // horizontally below it.
                        Point[] v = { x, new Point(x.X, x.Y - 15), new Point(x.X + 7, x.Y) };
                        gr.FillPolygon(Brushes.Black, v);

                        SizeF os = gr.MeasureString(ende_txt, fnt);
                        gr.DrawString(ende_txt, fnt, Brushes.Black, x.X - (os.Width / 2), x.Y + 2);


                    }
                    else
                    {
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), chartLeft, chartTop, chartWidth, chartHeight);

                    }
                }
                // The right zone mirrors the left one, running from m_tmp1 to the right edge. If
                // m_tmp1 is at or left of 0, the whole chart is shaded. If m_tmp1 is at
                // chartWidth-1 or beyond, nothing is drawn on this side.
                if (m_tmp1 < chartWidth - 1)
                {
                    if (m_tmp1 > 0)
                    {
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), chartLeft + m_tmp1, chartTop, chartWidth - m_tmp1, chartHeight);

                        Point x = new Point(chartLeft + m_tmp1, chartTop + chartHeight);
                        Point[] v = { x, new Point(x.X, x.Y - 15), new Point(x.X - 7, x.Y) };
                        gr.FillPolygon(Brushes.Black, v);

                        SizeF os = gr.MeasureString(anfang_txt, fnt);
                        gr.DrawString(anfang_txt, fnt, Brushes.Black, x.X - (os.Width / 2), x.Y + 2);

                    }
                    else
                    {
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(235, 235, 235)), chartLeft, chartTop, chartWidth, chartHeight);
                    }
                }
            }

            float start_distance=0;
            float end_distance=0;
            // Focus ranges are shown only when the flag is on and live data exists. Item 36 values
            // override those of item 27, and item 36 also supplies a second range for the
            // interface.
            if (bFocusAreaActive && es != null)
            {
                AdditionalInformationEchoCurveP3 ai = (AdditionalInformationEchoCurveP3)es.GetItemData(27);

                if (ai != null)
                {
                    start_distance = (float)ai.FocusRangeStart;
                    end_distance = (float)ai.FocusRangeEnd;
                }

                AdditionalInformationEchoCurveP3Flex aif = (AdditionalInformationEchoCurveP3Flex)es.GetItemData(36);

                float fokusanfang=0;
                float fokusende=0;
                if (aif != null)
                {
                    start_distance = (float)aif.FokussierbereichAnfang;
                    end_distance = (float)aif.FokussierbereichEnde;

                    fokusanfang = (float)aif.FokussierbereichTrennschichtAnfang;
                    fokusende = (float)aif.FokussierbereichTrennschichtEnde;

                }

                if (start_distance > 0 || end_distance > 0)
                {
                    int m_tmp1 = (int)((start_distance - fStartXShow) / (fEndXShow-fStartXShow) * chartWidth);
                    int m_tmp2 = (int)((end_distance - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);

                    int hi = 0;
                    // Here the swap ensures m_tmp1 <= m_tmp2. draw_start ends up as the clamped
                    // right pixel and draw_end as the clamped left pixel, both within
                    // 0..chartWidth-1.
                    if (m_tmp1 > m_tmp2)
                    {
                        hi = m_tmp2;
                        m_tmp2 = m_tmp1;
                        m_tmp1 = hi;
                    }

                    int draw_start = 0;
                    int draw_end = chartWidth - 1;

                    // A range lying wholly left of the view keeps draw_start at 0, and one lying
                    // wholly right keeps draw_end at chartWidth-1; in both cases the draw_end <
                    // draw_start test fails and nothing is filled. Over 0..10 with 520 pixels, a
                    // range of 3..6 gives 156 and 312, which fills from x = 196 with width 157.
                    if (m_tmp2 > 0)
                    {
                        if (m_tmp2 < chartWidth - 1)
                            draw_start = m_tmp2;
                        else
                            draw_start = chartWidth - 1;
                    }
                    if (m_tmp1 < chartWidth - 1)
                    {
                        if (m_tmp1 > 0)
                            draw_end = m_tmp1;
                        else
                            draw_end = 0;
                    }
                    // The fill is translucent green (alpha 75) so the curves drawn later stay
                    // readable. The +1 in the width covers both edge pixels.
                    if (draw_end < draw_start)
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)), chartLeft + draw_end, chartTop, draw_start - draw_end + 1, chartHeight);

                }

                // The interface range goes through the same clamping. Both of its values come only
                // from item 36, so without item 36 it stays 0 and is skipped.
                if (fokusanfang > 0 || fokusende > 0)
                {
                    int m_tmp1 = (int)((fokusanfang - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);
                    int m_tmp2 = (int)((fokusende - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);

                    int hi = 0;
                    if (m_tmp1 > m_tmp2)
                    {
                        hi = m_tmp2;
                        m_tmp2 = m_tmp1;
                        m_tmp1 = hi;
                    }

                    int draw_start = 0;
                    int draw_end = chartWidth - 1;

                    if (m_tmp2 > 0)
                    {
                        if (m_tmp2 < chartWidth - 1)
                            draw_start = m_tmp2;
                        else
                            draw_start = chartWidth - 1;
                    }
                    if (m_tmp1 < chartWidth - 1)
                    {
                        if (m_tmp1 > 0)
                            draw_end = m_tmp1;
                        else
                            draw_end = 0;
                    }
                    if (draw_end < draw_start)
                        gr.FillRectangle(new SolidBrush(Color.FromArgb(75, 0, 255, 0)), chartLeft + draw_end, chartTop, draw_start - draw_end + 1, chartHeight);

                }
            }

            // grafic_pic goes above the shading but below the markers and the other curve layers.
            if (grafic_pic != null) gr.DrawImage(grafic_pic, chartLeft, chartTop);

            // Markers need live data. ai and aif are read again here because the earlier variables
            // belong to the focus block.
            if (es != null)
            {

      
                float vesselheight = 0;
                float rangestart = 0;
                float f_tanksepmindist = 0;

                // Schaltspunkt bzw Detektion
                AdditionalInformationEchoCurveP3 ai = (AdditionalInformationEchoCurveP3)es.GetItemData(27);
                AdditionalInformationEchoCurveP3Flex aif = (AdditionalInformationEchoCurveP3Flex)es.GetItemData(36);

                // When both items are present, the item 36 values and label texts replace those
                // taken from item 27.
                if (ai != null || aif != null)
                {
                    string txt1 = "";
                    string txt2 = "";
                    if (ai != null)
                    {
                        vesselheight = (float)ai.VesselHeight;
                        // rangestart is the vessel height (or probe length) plus an extra range,
                        // capped at the value in item 8. The (double) cast at the cap requires
                        // item 8 to hold a boxed double.
                        rangestart = (float)(ai.VesselHeight + ai.AddRange);
                        txt1 = dictionary.Text("torberio_sId_229");
                        txt2 = dictionary.Text("taltavio_sId_379");
                    }
                    if (aif != null)
                    {
                        vesselheight = (float)aif.SondenLaenge;
                        rangestart = (float)(aif.SicherheitAmSondenende + aif.SondenLaenge);
                        txt1 = dictionary.Text("4702");
                        txt2 = dictionary.Text("welsalio_sId_120412_082139");
                        f_tanksepmindist = (float)aif.EndeWirksameStoersignalausblendung;
                    }
                    if (rangestart > (double)es.GetItemData(8))
                        rangestart = (float)(double)es.GetItemData(8);

                  
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                    stringFormat.Alignment = StringAlignment.Center;
                    Pen dottedgray_pen = new Pen(Color.CadetBlue);
                    dottedgray_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    Pen dottedblue_pen = new Pen(Color.Blue);
                    dottedblue_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

                    // Vertical labels are anchored halfway up the chart and centred when the Y
                    // axis label reads "dB"; otherwise they are anchored at the bottom edge with
                    // far alignment.
                    int pos = chartHeight;
                    if (labelY.Text == "dB")
                    {
                        pos = chartHeight / 2;
                        stringFormat.Alignment = StringAlignment.Center;

                    }
                    else
                    {
                        pos = chartHeight;
                        stringFormat.Alignment = StringAlignment.Far;
                    }



                    // The tank-separation line is shown to the two service user types or for Flex
                    // P3 sensors. Its distance is set only from item 36, so without item 36
                    // nothing is drawn.
                    if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService || ecv.SensorInfo.IsFlexP3())
                    {
                        int iTankSepNull = 0;
                        if (f_tanksepmindist > 0)
                        {
                            // This position is scaled to chartWidth, as the other markers are.
                            iTankSepNull = (int)(((f_tanksepmindist - fStartXShow) / (fEndXShow - fStartXShow) * (float)chartWidth)) ;

                            // The line is drawn only strictly inside the chart, at pixels 1
                            // through chartWidth-2.
                            if (iTankSepNull > 0)
                            {
                                if (iTankSepNull < chartWidth-1)
                                {
                                    // A copy is taken so that changing its alignment does not
                                    // alter stringFormat, which the detection markers use
                                    // afterwards.
                                    StringFormat TankSepTextFormat = new StringFormat(stringFormat);
                                    TankSepTextFormat.Alignment = StringAlignment.Far;
                                    string txt = dictionary.Text("178");

                                    // When the line is more than a font height plus one pixel from
                                    // the left edge, the label ends just left of it with a 3-pixel
                                    // gap. Nearer the edge it starts at the line and runs to the
                                    // right, which keeps it inside the chart.
                                    if ((iTankSepNull) > fnt.Height + 1)
                                    {
                                        TankSepTextFormat.LineAlignment = StringAlignment.Far;
                                        DrawVerticalText(gr, txt, fnt, Brushes.Blue, chartLeft + (iTankSepNull) - 3, chartTop + pos, TankSepTextFormat);
                                    }
                                    else
                                    {
                                        TankSepTextFormat.LineAlignment = StringAlignment.Near;
                                        DrawVerticalText(gr, txt, fnt, Brushes.Blue, chartLeft + (iTankSepNull), chartTop + pos, TankSepTextFormat);
                                    }

                                    gr.DrawLine(dottedblue_pen, chartLeft + iTankSepNull, chartTop, chartLeft + iTankSepNull, chartTop + chartHeight);
                                }
                            }
                        }
                    }

                    // The detection and switch-on markers are shown only to the two service user
                    // types.
                    if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
                    {
                        // m_detektion stays 0 when there is no vessel height, and the switch-on
                        // label test below relies on that value.
                        int m_detektion = 0;
                        
                        if (vesselheight > 0 )
                        {
                            m_detektion = (int)((vesselheight - fStartXShow) / (fEndXShow - fStartXShow) * chartWidth);
                            if (m_detektion > 0 && m_detektion < chartWidth - 1)
                            {
                                if (m_detektion > fnt.Height+1){
                                    stringFormat.LineAlignment = StringAlignment.Far;
                                    DrawVerticalText(gr, txt1, fnt, Brushes.CadetBlue, chartLeft + m_detektion - 3, chartTop + pos, stringFormat);
                                }
                                else
                                {
                                    stringFormat.LineAlignment = StringAlignment.Near;
                                    DrawVerticalText(gr, txt1, fnt, Brushes.CadetBlue, chartLeft + m_detektion, chartTop + pos, stringFormat);
                                }
                                gr.DrawLine(dottedgray_pen, chartLeft + m_detektion, chartTop, chartLeft + m_detektion, chartTop + chartHeight);
                                
                            }
                        }

                        // The switch-on marker also requires
                        // SensorInfo.HasValidVesselHeightAddRange. It is accepted up to and
                        // including chartWidth, one pixel further than the detection marker.
                        if (ecv.SensorInfo.HasValidVesselHeightAddRange && rangestart >= 0 && vesselheight > 0)
                        {
                            // Einschaltpunkt
                            int m_einschalt = 0;
                            m_einschalt = (int)(((rangestart - fStartXShow) / (fEndXShow -fStartXShow) * chartWidth));
                            if (m_einschalt > 0 && m_einschalt <= chartWidth)
                            {
                                // The label goes to the left only if there is room and it cannot
                                // collide with the detection label, meaning the marker lies more
                                // than a font height plus 3 pixels right of m_detektion.
                                if (m_einschalt > fnt.Height+1 && m_einschalt > m_detektion+fnt.Height+3){
                                    stringFormat.LineAlignment = StringAlignment.Far;
                                    DrawVerticalText(gr, txt2, fnt, Brushes.CadetBlue, chartLeft + m_einschalt - 3, chartTop + pos, stringFormat);
                                }
                                else
                                {
                                    stringFormat.LineAlignment = StringAlignment.Near;
                                    DrawVerticalText(gr, txt2, fnt, Brushes.CadetBlue, chartLeft + m_einschalt, chartTop + pos, stringFormat);
                                }
                                gr.DrawLine(dottedgray_pen, chartLeft + m_einschalt, chartTop, chartLeft + m_einschalt, chartTop + chartHeight);
                            }
                        }
                    }
                }

                // Abschaltpunkt
                float stoerechospeicher=0;
                // The end of the false-signal store comes from item 3 divided by 100 when that is
                // positive. Otherwise it comes from item 9's string form parsed as a number, used
                // only when it is greater than 0.
                EchoKurveData kurve_ai = (EchoKurveData)es.GetItemData(3);
                if (kurve_ai != null && kurve_ai.EndStoerechospeicher > 0)                
                    stoerechospeicher = (float)kurve_ai.EndStoerechospeicher / 100;
                else if (es.GetItemData(9) != null && Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString()) > 0)
                    stoerechospeicher = (float)Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(es.GetItemData(9).ToString());

                // Unlike the other markers, this line has no user check, no range check and no
                // label. It is 2 pixels wide with a 5-on, 5-off dash pattern.
                if (stoerechospeicher > 0)
                {
                    int m_enddetektion = 0;
                    m_enddetektion = (int)(((stoerechospeicher - fStartXShow) / (fEndXShow -fStartXShow) * chartWidth));

                    Pen dashedblue_pen = new Pen(Color.Blue, 2);
                    dashedblue_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    dashedblue_pen.DashPattern = new float[] { 5.0F, 5.0F };

                    gr.DrawLine(dashedblue_pen, chartLeft + m_enddetektion, chartTop, chartLeft + m_enddetektion, chartTop + chartHeight);
                }
            }

            // Drawing order sets the overlap: saved log, saved curves, live log, then the live
            // curves on top, all placed at the chart origin.
            if (savedloggrafic_pic != null) gr.DrawImage(savedloggrafic_pic, chartLeft, chartTop);
            if (ovfgrafic_pic != null) gr.DrawImage(ovfgrafic_pic, chartLeft, chartTop);
            if (loggrafic_pic != null) gr.DrawImage(loggrafic_pic, chartLeft, chartTop);
            if (echo_pic != null) gr.DrawImage(echo_pic, chartLeft, chartTop);

            // The frame is drawn after the curve layers so that no curve covers it.
            gr.DrawRectangle(new Pen(Color.Black), chartLeft, chartTop, chartWidth, chartHeight);
            if (titel_pic != null)
            {
                // These positions use the base height. That holds because only the legend below
                // can enlarge the bitmap, and it runs afterwards. labelX is drawn at the right,
                // vertically centred on bmpHeight - 40.
                gr.DrawImage(titel_pic, new Point(30, bmpHeight - 50));
                SizeF s = gr.MeasureString(labelX.Text, labelX.Font);

                gr.DrawString(labelX.Text, labelX.Font, Brushes.Black, bmpWidth - 25, bmpHeight - 40 - (float)(s.Height / 2));
            }
            if (ygrafic_pic != null)
            {
                // The Y axis strip is placed at (0,25) and labelY is centred on (15,15) above it.
                // The second axis mirrors this at the right edge.
                gr.DrawImage(ygrafic_pic, new Point(0, 25));
                SizeF s = gr.MeasureString(labelY.Text, labelY.Font);

                gr.DrawString(labelY.Text, labelY.Font, Brushes.Black, (float)15 - (float)(s.Width / 2), (float)15 - (float)(s.Height / 2));
            }
            if (y2grafic_pic != null)
            {
                gr.DrawImage(y2grafic_pic, new Point(bmpWidth - 30, 25));

                SizeF s = gr.MeasureString(labelY2.Text, labelY2.Font);

                gr.DrawString(labelY2.Text, labelY2.Font, Brushes.Black, (float)(bmpWidth - 15) - (float)(s.Width / 2), (float)15 - (float)(s.Height / 2));
            }
            // Drawn at (35, -20), so the strip's top 20 pixels fall outside the bitmap.
            if (abbruch_pic != null)
                gr.DrawImage(abbruch_pic, new Point(35, -20));


            // Legend layout: xpos is the next entry's left edge and dist is the width of the last
            // entry drawn. A dist of -5 means nothing was drawn, so xpos += dist + 5 leaves xpos
            // unchanged. zeile is the row offset from bmpHeight, and the first row at -15 fits
            // inside the base bitmap. For example, a 120-pixel entry drawn at xpos 0 moves xpos to
            // 125.
            float xpos= 0;
            float dist = -5;
            int zeile = -15;

            if (bEchoCurveActive)
            {
                string txt = "-- " + sEchoCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                // An entry that would cross the right edge wraps to a new row 15 pixels lower. Any
                // row with zeile > 0 first adds 15 pixels through ResizePicture. Each entry's
                // bottom sits at bmpHeight + zeile.
                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr,0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Red, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if (bDetectionCurveActive)
            {
                string txt = "-- " + sDetektionCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }

                // The detection entry's colour depends on the sensor type: green for Flex sensors,
                // black otherwise.
                if(ecv.SensorInfo.IsFlex())
                    gr.DrawString(txt, labelX.Font, Brushes.Green, xpos, bmpHeight + zeile - s.Height);
                else
                    gr.DrawString(txt, labelX.Font, Brushes.Black, xpos, bmpHeight + zeile - s.Height);

                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if (bErrorCurveActive)
            {
                string txt = "-- " + sFalseSignalCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Blue, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if (bEchoCurveLogActive)
            {
                string txt = "-- " + sLogEchoCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Black, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if (bRawCurveActive)
            {
                string txt = "-- " + sRawCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Green, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if (bEchoCurveComparisonActive)
            {
                string txt = "-- " + sEchoCurveComparisonName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Coral, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;



            if (bOverfillActive)
            {
                string txt = "-- " + sOverfillName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.DarkViolet, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;


            if (bRawCurveVoltActive)
            {
                string txt = "-- " + sEchoCurveName;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Red, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if (bBaselineCurveActive)
            {
                string txt = "-- " + sBaselineCurve;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Blue, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if (bDifferenceBaselineCurveActive)
            {
                string txt = "-- " + sDifferenceBaselineCurve;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Black, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if (bDetectionCurveVoltActive)
            {
                string txt = "-- " + sDetectionTresholdCurve;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Brown, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

             
            // Held curves always start on a new row. Without an earlier wrap zeile becomes 0,
            // which does not yet enlarge the bitmap; after one or more wraps it becomes positive
            // and 15 more pixels are added.
            zeile += 15;
            xpos=0;
            if (zeile>0)
                ResizePicture(ref rc, ref gr, 0, 15);

            // Each held entry tests the bits that anzfilter uses for the same curve on either
            // platform, here 1024 (other platforms) or 16384 (P3) for the echo curve.
            if (((iSavedCurvesShows & 1024)!=0) || ((iSavedCurvesShows & 16384) != 0))
            {
                string txt = "-- " + sEchoCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos=0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Orange, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            // WM_KEYDOWN and 8192 are the two values anzfilter adds for the detection flag on the
            // two platforms.
            if (((iSavedCurvesShows & WM_KEYDOWN) != 0) || ((iSavedCurvesShows & 8192) != 0))
            {
                string txt = "-- " + sDetektionCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }

                if (ecv.SensorInfo.IsFlex())
                    gr.DrawString(txt, labelX.Font, Brushes.DarkSeaGreen, xpos, bmpHeight + zeile - s.Height);
                else
                    gr.DrawString(txt, labelX.Font, Brushes.Gray, xpos, bmpHeight + zeile - s.Height);

                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if (((iSavedCurvesShows & 512) != 0) || ((iSavedCurvesShows & 32768) != 0))
            {
                string txt = "-- " + sFalseSignalCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.DodgerBlue, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            // From here on, each held entry tests a single bit that only one platform branch uses
            // for the matching live curve.
            if ((iSavedCurvesShows & 2048) != 0)
            {
                string txt = "-- " + sLogEchoCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Gray, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;
            if ((iSavedCurvesShows & 4096) != 0)
            {
                string txt = "-- " + sRawCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Gray, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if ((iSavedCurvesShows & 131072) != 0)
            {
                string txt = "-- " + sOverfillNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile>0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Violet, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist+5;
            dist = -5;

            if ((iSavedCurvesShows & 1048576) != 0)
            {
                string txt = "-- " + sEchoCurveNameHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Orange, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if ((iSavedCurvesShows & 2097152) != 0)
            {
                string txt = "-- " + sBaselineCurveHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.DodgerBlue, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if ((iSavedCurvesShows & 4194304) != 0)
            {
                string txt = "-- " + sDifferenceBaselineCurveHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.Gray, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            if ((iSavedCurvesShows & 8388608) != 0)
            {
                string txt = "-- " + sDetectionTresholdCurveHold;
                SizeF s = gr.MeasureString(txt, labelX.Font);

                if (xpos + s.Width > bmpWidth)
                {
                    zeile += 15;
                    xpos = 0;
                    if (zeile > 0)
                        ResizePicture(ref rc, ref gr, 0, 15);
                }
                gr.DrawString(txt, labelX.Font, Brushes.RosyBrown, xpos, bmpHeight + zeile - s.Height);
                dist = s.Width;
            }
            xpos = xpos + dist + 5;
            dist = -5;

            // Pending drawing is flushed before the layer bitmaps and the Graphics are released.
            gr.Flush();

            // Only the intermediate layers and gr are disposed, and rc is returned for the caller
            // to own. gr is whatever object it refers to by now, which may be one assigned by
            // ResizePicture.
            if (echo_pic != null) echo_pic.Dispose();
            if (loggrafic_pic != null) loggrafic_pic.Dispose();
            if (grafic_pic != null) grafic_pic.Dispose();
            if (ovfgrafic_pic != null) ovfgrafic_pic.Dispose();
            if (savedloggrafic_pic != null) savedloggrafic_pic.Dispose();
            if (titel_pic != null) titel_pic.Dispose();
            if (abbruch_pic != null) abbruch_pic.Dispose();
            if (ygrafic_pic != null) ygrafic_pic.Dispose();
            if (y2grafic_pic != null) y2grafic_pic.Dispose();
            if (gr != null) gr.Dispose();
            return rc;

        }
    }
}
