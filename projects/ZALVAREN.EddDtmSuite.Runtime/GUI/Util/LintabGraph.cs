/*
 * Renders a line chart of paired percent values into a new Bitmap, with both axes fixed to 0–100.
 * The shorter GetBitmap overloads fill in defaults (scale 1, no selected point, empty axis names)
 * and forward to the full overload, which does all the drawing. That overload sizes the plot
 * rectangle from fixed margins and scales every pixel measure by resolutionMultipicator. It then
 * paints the background, grid, labels, arrowed axes, the polyline and an optional dotted cursor,
 * and finally raises the DPI by the same factor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class LintabGraph
    {
        /// <summary>
        /// Uses scale 1 and no selected point; Xp and Yp hold X and Y in percent, paired by index.
        /// </summary>
        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, Color backCol)
        {
            return LintabGraph.GetBitmap(Xp, Yp, width, height, -1, backCol);
        }

        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, int iSelectedIndex, Color backCol)
        {
            return LintabGraph.GetBitmap(Xp, Yp, width, height, 1, iSelectedIndex, backCol);
        }

        /// <summary>
        /// A multiplier of 2 doubles the pixel size, margins, pen widths and font while keeping the
        /// layout, and the DPI is doubled to match.
        /// </summary>
        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, Color backCol)
        {
            return LintabGraph.GetBitmap(Xp, Yp, width, height, resolutionMultipicator, -1, backCol);
        }
        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator,  Color backCol, string sNameX, string sNameY)
        {
            return LintabGraph.GetBitmap(Xp, Yp, width, height, resolutionMultipicator, -1, backCol, sNameX, sNameY);
        }

        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, int iSelectedIndex, Color backCol)
        {
            // Empty names make the full overload fall back to the "Lin %" and "%" labels.
            return LintabGraph.GetBitmap(Xp, Yp, width, height, resolutionMultipicator, iSelectedIndex, backCol, "", "");
        }

        public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, int iSelectedIndex, Color backCol, string sNameX, string sNameY)
        {
            // Margins in unscaled pixels between the bitmap edge and the plot rectangle: top,
            // left, right, bottom.
            int iLineOut = 30;
            int iLineOutLeft = 50;
            int iLineOutRight = 50;
            int iLineOutBottom = 25;

            // Wide images at normal scale give a third of the width, measured before scaling, to
            // the left margin; width 600 at scale 1 gives 200 px, leaving a plot 600-200-50 = 350
            // px wide.
            if ((width >= 500) && (resolutionMultipicator < 1.5))
                iLineOutLeft = width / 3;    // else take the default value

            // From here on every size is in output pixels, and each is truncated to int on its
            // own.
            width = (int)((float)width * resolutionMultipicator);
            height = (int)((float)height * resolutionMultipicator);
            iLineOut = (int)((float)iLineOut * resolutionMultipicator);
            iLineOutLeft = (int)((float)iLineOutLeft * resolutionMultipicator);
            iLineOutRight = (int)((float)iLineOutRight * resolutionMultipicator);
            iLineOutBottom = (int)((float)iLineOutBottom * resolutionMultipicator);

            Size gfxBounds = new Size(width, height);
            // The area onto which 0–100 on both axes is mapped; with height 300 at scale 1 it is
            // 300-25-30 = 245 px tall.
            Rectangle graphRect = new Rectangle(iLineOutLeft, iLineOut, gfxBounds.Width - iLineOutRight - iLineOutLeft, gfxBounds.Height - iLineOutBottom - iLineOut);
            Bitmap gfxBitmap = new Bitmap(gfxBounds.Width, gfxBounds.Height);
            Graphics formGraphics = Graphics.FromImage(gfxBitmap);

            // clear form
            formGraphics.Clear(Color.White);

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
            // Only the plot rectangle gets backCol; the margins keep the white from the clear
            // above.
            Rectangle oSize = new Rectangle(graphRect.Left, graphRect.Top, graphRect.Width, graphRect.Height);
            formGraphics.FillRectangle(backBrush, oSize);

            int iMeasureScaleMax = 100;
            int iVerticalMeasureScaleStep = 10;
            // Pixels per percent vertically; 245 px / 100 = 2.45, so 50 % lies 122 px above the
            // bottom edge after truncation.
            double dScaleY = (double)graphRect.Height / (double)iMeasureScaleMax;

            int iCount = 0;
            Point p1, p2;
            // Draws 11 horizontal grid lines at 0, 10, …, 100 % and labels only the multiples of
            // 20; Y offsets are negative because screen Y grows downward.
            while (iCount <= iMeasureScaleMax)
            {
                p1 = new Point(graphRect.Left, graphRect.Bottom);
                p2 = new Point(graphRect.Right, graphRect.Bottom);
                p1.Offset(0, -(int)((float)iCount * dScaleY));
                p2.Offset(0, -(int)((float)iCount * dScaleY));



                formGraphics.DrawLine(graypen, p1, p2);


                sText = iCount.ToString();
                oSizeF = formGraphics.MeasureString(sText, oFont);

                // Labels are right-aligned 3 px (scaled) left of the plot edge.
                if (iCount % 20 == 0)
                    formGraphics.DrawString(sText, oFont, myBrush, p1.X - oSizeF.Width - 3f * resolutionMultipicator, p1.Y - piXHalfInt);

                iCount += iVerticalMeasureScaleStep;
            }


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


            sText = "Lin %";
            // A given Y name replaces the default label, with each space turned into a line break,
            // so multi-word names stack vertically in the left margin.
            if (sNameY != "")
                sText = sNameY.Replace(" ", "\r\n");
            oSizeF = formGraphics.MeasureString(sText, oFont); ;
            formGraphics.DrawString(sText, oFont, myBrush, graphRect.Left - oSizeF.Width - 5f * resolutionMultipicator, graphRect.Top - 20f * resolutionMultipicator);

            sText = "%";
            if (sNameX != "")
                sText = sNameX;

            oSizeF = formGraphics.MeasureString(sText, oFont);
            float fAdaptL = 0f;
            // An X name wider than 35 px (scaled) is pulled left by its excess, so its right end
            // stays 40 px (scaled) past the plot edge; a 50 px name at scale 1 starts 10 px left
            // of the plot's right edge.
            if (oSizeF.Width > 35f * resolutionMultipicator)
                fAdaptL = 35f * resolutionMultipicator - oSizeF.Width;
            formGraphics.DrawString(sText, oFont, myBrush, graphRect.Left + graphRect.Width + fAdaptL + 5f * resolutionMultipicator, graphRect.Bottom + 10f * resolutionMultipicator);

            //GraphPen:
            double yValue = Yp[0];
            Point p0, p;
            p1 = new Point(graphRect.Left, graphRect.Bottom);
            p1.Offset(0, -(int)(yValue * dScaleY));

            // The line starts at X = 0 at the height of the first Y value, so the first segment
            // runs from the left edge to the first point; Yp[0] is read even when Xp is empty, so
            // Yp must not be empty.
            yValue = Yp[0];
            p0 = new Point(graphRect.Left, graphRect.Bottom);
            p0.Offset(0, -(int)(yValue * dScaleY));

            // Each point is joined to the previous one, so Yp must be at least as long as Xp. A Y
            // value above 100 is only traced and is still drawn, above the top of the plot.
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
                // 100, so any later points are ignored.
                if (Math.Round(Xp[i], 4) >= 100.0f)
                {
                    break;
                }
            }

            // A non-negative index must be valid in both arrays. Dotted lines then run from the Y
            // axis and from the X axis to that point, marking its coordinates, and the dotted pen
            // stays 1 px at any scale.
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

            // The DPI is raised by the same factor as the pixel size so the image keeps its
            // physical size when shown or printed.
            // A new bitmap reports 0 dpi under Mono; 96 is the Windows default.
            float newDPIX = (gfxBitmap.HorizontalResolution > 0 ? gfxBitmap.HorizontalResolution : 96f) * resolutionMultipicator;
            float newDPIY = (gfxBitmap.VerticalResolution > 0 ? gfxBitmap.VerticalResolution : 96f) * resolutionMultipicator;
            gfxBitmap.SetResolution(newDPIX, newDPIY);

            return gfxBitmap;



        }

    }
}
