/*
 * Renders a line chart of paired percent values into a new Bitmap, with both axes fixed to 0–100
 * and optional grey bands that shade the X ranges below abgl0 and above abgl100. The three shorter
 * GetBitmap overloads fill in scale 1 and/or no selected point and forward to the full overload,
 * which does all the drawing. That overload sizes the plot rectangle from fixed margins and scales
 * every pixel measure by resolutionMultipicator. It paints the background and bands, grid and
 * labels, arrowed axes, the polyline and an optional dotted cursor, then raises the DPI by the
 * same factor. Unlike LintabGraph, the whole bitmap takes backCol and the axis names have no
 * defaults.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class LintabGraphFlex80
    {

        /// <summary>
        /// Uses scale 1 and no selected point; when showAbgl is true, abgl0 and abgl100 are X
        /// positions in percent that bound the unshaded middle.
        /// </summary>
        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, Color backCol, bool showAbgl, double abgl0, double abgl100, string nameX, string nameY)
        {
            return LintabGraphFlex80.GetBitmap(Xp, Yp, width, height, -1, backCol, showAbgl, abgl0, abgl100, nameX, nameY);
        }

        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, int iSelectedIndex, Color backCol, bool showAbgl, double abgl0, double abgl100, string nameX, string nameY)
        {
            return LintabGraphFlex80.GetBitmap(Xp, Yp, width, height, 1, iSelectedIndex, backCol, showAbgl, abgl0, abgl100, nameX, nameY);
        }

        /// <summary>
        /// Any multiplier scales pixels, margins, pens and font alike, and the DPI is scaled with
        /// it.
        /// </summary>
        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, Color backCol, bool showAbgl, double abgl0, double abgl100, string nameX, string nameY)
        {
            return LintabGraphFlex80.GetBitmap(Xp, Yp, width, height, resolutionMultipicator, -1, backCol, showAbgl, abgl0, abgl100, nameX, nameY);
        }

        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, int iSelectedIndex, Color backCol, bool showAbgl, double abgl0, double abgl100, string nameX, string nameY)
        {
            // Margins in unscaled pixels between the bitmap edge and the plot rectangle: top,
            // left, right, bottom.
            int iLineOut = 30;
            int iLineOutLeft = 50;
            int iLineOutRight = 50;
            int iLineOutBottom = 25;

            // Wide images at normal scale give a third of the unscaled width to the left margin;
            // width 900 at scale 1 gives 300 px, leaving a plot 900-300-50 = 550 px wide.
            if ((width >= 500) && (resolutionMultipicator < 1.5))
                iLineOutLeft = width / 3;    // else take the default value

            // From here on all sizes are output pixels, each truncated to int on its own.
            width = (int)((float)width * resolutionMultipicator);
            height = (int)((float)height * resolutionMultipicator);
            iLineOut = (int)((float)iLineOut * resolutionMultipicator);
            iLineOutLeft = (int)((float)iLineOutLeft * resolutionMultipicator);
            iLineOutRight = (int)((float)iLineOutRight * resolutionMultipicator);
            iLineOutBottom = (int)((float)iLineOutBottom * resolutionMultipicator);

            Size gfxBounds = new Size(width, height);
            Rectangle graphRect = new Rectangle(iLineOutLeft, iLineOut, gfxBounds.Width - iLineOutRight - iLineOutLeft, gfxBounds.Height - iLineOutBottom - iLineOut);
            Bitmap gfxBitmap = new Bitmap(gfxBounds.Width, gfxBounds.Height);
            Graphics formGraphics = Graphics.FromImage(gfxBitmap);

            // clear form
            formGraphics.Clear(backCol);

            //  Now create a new pen 
            Pen blackPen = new Pen(Color.Black, 1f * resolutionMultipicator);
            Pen graypen = new Pen(Color.FromArgb(0xaa, 0xaa, 0xaa), 1f * resolutionMultipicator);
            Pen graphpen = new Pen(Color.FromArgb(0xE4, 0x21, 0x21), 2f * resolutionMultipicator);
            Font oFont = new Font("Arial", 8f * resolutionMultipicator);
            Brush myBrush = new SolidBrush(Color.Black);
            Brush myBrushRed = new SolidBrush(Color.Red);
            Brush myBrushBlue = new SolidBrush(Color.Blue);

            string sText = "X";
            SizeF oSizeF = formGraphics.MeasureString(sText, oFont);
            // Half a text line height, used to center each Y tick label on its grid line.
            int piXHalfInt = (int)(oSizeF.Height / 2);

            // background
            Brush backBrush = new SolidBrush(backCol);
            Rectangle oSize = new Rectangle(graphRect.Left, graphRect.Top, graphRect.Width, graphRect.Height);
            formGraphics.FillRectangle(backBrush, oSize);

            #region Begin for y Y-Axis
            int iMeasureScaleMax = 100;
            int iVerticalMeasureScaleStep = 10;
            // Despite its name, this first value is pixels per X percent, taken from the plot
            // width, and it is only used to place the shaded bands.
            double dScaleY = (double)graphRect.Width / (double)iMeasureScaleMax;

            Brush abglBrush;

            if (showAbgl)
            {
                abglBrush = new SolidBrush(Color.FromArgb(0xE6, 0xE6, 0xE6));

                // The left band spans X 0 to abgl0 and the right band abgl100 to 100; with a 550
                // px plot (5.5 px per %) and abgl100 = 90, the right band starts 495 px in and is
                // 55 px wide. Any exception while filling is swallowed, so the rest of the chart
                // is still drawn.
                try
                {
                    formGraphics.FillRectangle(abglBrush, new Rectangle(graphRect.Left, graphRect.Top, (int)(abgl0 * dScaleY), graphRect.Height));
                    formGraphics.FillRectangle(abglBrush, new Rectangle(graphRect.Left + (int)(abgl100 * dScaleY), graphRect.Top, graphRect.Width - (int)(abgl100 * dScaleY), graphRect.Height));
                }
                catch
                {
                }
            }


            iMeasureScaleMax = 100;
            iVerticalMeasureScaleStep = 10;
            // dScaleY is recomputed from the plot height here; the grid and the curve below rely
            // on this vertical value, not on the width-based one used for the bands.
            dScaleY = (double)graphRect.Height / (double)iMeasureScaleMax;

            int iCount = 0;
            Point p1, p2;
            // Draws 11 horizontal grid lines at 0, 10, …, 100 % and labels the multiples of 20,
            // right-aligned 3 px (scaled) left of the plot; offsets are negative because screen Y
            // grows downward.
            while (iCount <= iMeasureScaleMax)
            {
                p1 = new Point(graphRect.Left, graphRect.Bottom);
                p2 = new Point(graphRect.Right, graphRect.Bottom);
                p1.Offset(0, -(int)((float)iCount * dScaleY));
                p2.Offset(0, -(int)((float)iCount * dScaleY));

                formGraphics.DrawLine(graypen, p1, p2);

                sText = iCount.ToString();
                oSizeF = formGraphics.MeasureString(sText, oFont);

                if (iCount % 20 == 0)
                    formGraphics.DrawString(sText, oFont, myBrush, p1.X - oSizeF.Width - 3f * resolutionMultipicator, p1.Y - piXHalfInt);

                iCount += iVerticalMeasureScaleStep;
            }
            #endregion End for y Y-Axis

            #region  X-Axis Begin

            int iHorizontalMeasureScaleMax = 100;
            int iHorizontalMeasureScaleStep = 10;
            double dScaleX = (double)graphRect.Width / (double)iHorizontalMeasureScaleMax;

            iCount = 0;
            while (iCount <= iHorizontalMeasureScaleMax)
            {
                p1 = new Point(graphRect.Left, graphRect.Bottom);
                p2 = new Point(graphRect.Left, graphRect.Top);
                p1.Offset((int)((float)iCount * dScaleX), 0);
                p2.Offset((int)((float)iCount * dScaleX), 0);

                formGraphics.DrawLine(graypen, p1, p2);

                sText = iCount.ToString();
                oSizeF = formGraphics.MeasureString(sText, oFont);

                if (iCount % 20 == 0)
                    formGraphics.DrawString(sText, oFont, myBrush, p1.X - (oSizeF.Width / 2f), p1.Y + 10);

                iCount += iHorizontalMeasureScaleStep;
            }

            #endregion X-Axis End



            //PaintAxis:
            Pen axisPen = new Pen(Color.FromArgb(0, 0, 0), 2f * resolutionMultipicator);
            // Both axes end in an arrow head and overshoot the plot rectangle by 25 px (scaled),
            // so the heads sit outside the grid.
            axisPen.EndCap = LineCap.Custom;
            AdjustableArrowCap lineCap = new AdjustableArrowCap(5f, 10f);
            axisPen.CustomEndCap = lineCap;

            p1 = new Point(graphRect.Left, graphRect.Bottom);
            p2 = new Point(graphRect.Right + (int)(25f * resolutionMultipicator), graphRect.Bottom);
            formGraphics.DrawLine(axisPen, p1, p2);

            p1 = new Point(graphRect.Left, graphRect.Bottom);
            p2 = new Point(graphRect.Left, graphRect.Top - (int)(25f * resolutionMultipicator));
            formGraphics.DrawLine(axisPen, p1, p2);

            // Y-Axis
            sText = nameY;
            oSizeF = formGraphics.MeasureString(sText, oFont);

            // The Y name stays on one line when it fits left of the plot. Only if it would start
            // left of the bitmap edge are its spaces turned into line breaks and the text measured
            // again; the 5 px gap is not scaled.
            if ((graphRect.Left - oSizeF.Width - 5f) < 0)
            {
                sText = nameY.Replace(" ", "\r\n");
                oSizeF = formGraphics.MeasureString(sText, oFont);
            }

            formGraphics.DrawString(sText, oFont, myBrush, graphRect.Left - oSizeF.Width - 5f, graphRect.Top - 20f * resolutionMultipicator);

            // x-Axis
            sText = nameX;
            oSizeF = formGraphics.MeasureString(sText, oFont);
            // A narrow X name starts 10 px (scaled) right of the plot edge. A name wider than 35
            // px (scaled) is pulled left by its excess, so its right end stays 40 px (scaled) past
            // the edge; a 50 px name at scale 1 starts 10 px left of the right edge.
            float fAdaptL = 5f * resolutionMultipicator;
            if (oSizeF.Width > 35f * resolutionMultipicator)
                fAdaptL = 35f * resolutionMultipicator - oSizeF.Width;
            formGraphics.DrawString(sText, oFont, myBrush, graphRect.Left + graphRect.Width + fAdaptL + 5f * resolutionMultipicator, graphRect.Bottom + 10f * resolutionMultipicator);

            //GraphPen:
            double yValue = Yp[0];
            Point p0, p;
            p1 = new Point(graphRect.Left, graphRect.Bottom);
            p1.Offset(0, -(int)(yValue * dScaleY));

            // The line starts at X = 0 at the first Y value, so the first segment runs from the
            // left edge to the first point; Yp[0] is read even when Xp is empty, so Yp must not be
            // empty.
            yValue = Yp[0];
            p0 = new Point(graphRect.Left, graphRect.Bottom);
            p0.Offset(0, -(int)(yValue * dScaleY));

            // Each point joins the previous one, so Yp must be at least as long as Xp. A Y value
            // above 100 is only traced and is still drawn, above the top of the plot.
            for (int i = 0; i < Xp.Length; i++)
            {
                yValue = Yp[i];
                if (yValue > 100)
                    System.Diagnostics.Trace.WriteLine("Y is out of range");

                p = new Point(graphRect.Left, graphRect.Bottom);
                p.Offset((int)(Xp[i] * dScaleX), -(int)(yValue * dScaleY));

                formGraphics.DrawLine(graphpen, p0, p);
                p0 = p;

                // Drawing stops after the first point whose X, rounded to four decimals, reaches
                // 100; any later points are ignored.
                if (Math.Round(Xp[i], 4) >= 100.0f)
                {
                    break;
                }
            }

            // A non-negative index must be valid in both arrays. Dotted lines then run from each
            // axis to the selected point, 1 px wide regardless of scale.
            if (iSelectedIndex >= 0)
            {
                Pen dotPen = new Pen(Color.Black);
                dotPen.DashStyle = DashStyle.Dot;

                // Point of the selected cursor
                Point[] startCurserPoint = new Point[1];
                startCurserPoint[0] = new Point(graphRect.Left, graphRect.Bottom);
                startCurserPoint[0].Offset((int)(Xp[iSelectedIndex] * dScaleX), -(int)(Yp[iSelectedIndex] * dScaleY));

                // Left and Bottom Points for the vertical and horizontal lines that run throught the editable point
                Point vertical = new Point(graphRect.Left, graphRect.Bottom);
                vertical.Offset(0, -(int)(Yp[iSelectedIndex] * dScaleY));

                Point horizontal = new Point(graphRect.Left, graphRect.Bottom);
                horizontal.Offset((int)(Xp[iSelectedIndex] * dScaleX), 0);

                formGraphics.DrawLine(dotPen, vertical, startCurserPoint[0]);
                formGraphics.DrawLine(dotPen, horizontal, startCurserPoint[0]);

            }

            // The DPI is raised with the pixel size so the physical size stays the same.
            // A new bitmap reports 0 dpi under Mono; 96 is the Windows default.
            float newDPIX = (gfxBitmap.HorizontalResolution > 0 ? gfxBitmap.HorizontalResolution : 96f) * resolutionMultipicator;
            float newDPIY = (gfxBitmap.VerticalResolution > 0 ? gfxBitmap.VerticalResolution : 96f) * resolutionMultipicator;
            gfxBitmap.SetResolution(newDPIX, newDPIY);

            return gfxBitmap;

        }


    }
}
