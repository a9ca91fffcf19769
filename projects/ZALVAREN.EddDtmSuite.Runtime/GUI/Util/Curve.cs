/*
 * Resamples device curve data onto evenly spaced points and paints it into a chart area laid out
 * by an X and a Y Axis. Each Curve constructor samples its source at maxMp positions from the x
 * axis Min to Max, scaled by 1000. It fills aktkurvedB with values, aktkurvedBStatus with which
 * points have a sample, and aktkurveCol with marks for echo spans. DrawCurve then joins the points
 * that have a sample with lines in a colour chosen by curve type and HoldCurve.
 * OverfillingDetectionCurve instead keeps one sample per source value and draws a stepped outline
 * with an optional fill, using scale factors fixed when it is built.
 */
using System;
using System.Drawing;
using static ZALVAREN.EddDtmSuite.Runtime.EchoKurveData;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public partial class Curve
    {
        private EchoKurveData cdata;
        private EchodatenType edata;
        private CurveDataP3 cdataP3;
        private EchosDataP3 edataP3;
        private DetectionCurveDataFlexP3 detDataP3;
        private Axis xax;
        private Axis yax;
        private Rectangle graphArea;
        /// <summary>
        /// Number of resampled points across the x axis; the three arrays below all have this
        /// length.
        /// </summary>
        private int maxMp = 1000;
        /// <summary>
        /// Resampled Y value per point; it starts at 0, and in some paths only a larger value
        /// replaces what is there.
        /// </summary>
        private double[] aktkurvedB;
        /// <summary>
        /// Mark per point: 1 inside an echo span, 0 at its ends and elsewhere; DrawCurve draws 1
        /// with the thicker pen.
        /// </summary>
        private int[] aktkurveCol;
        /// <summary>
        /// True where a point has a sample; DrawCurve skips false points and runs a straight line
        /// from the last drawn point to the next one with a sample.
        /// </summary>
        private bool[] aktkurvedBStatus;
        /// <summary>
        /// Set at the end of a constructor; it stays false when a constructor returns early on zero
        /// sample spacing, and DrawCurve then draws nothing.
        /// </summary>
        private bool valid = false;
        private int endeStoerechospeicher;
        public bool HoldCurve = false;
        /// <summary>
        /// Ramp slopes for Stoerecho shapes, shared by every Curve; insertStEchos divides them by
        /// 1000, and a zero value removes that ramp.
        /// </summary>
        public static double StoerechoSteigungAnfang;
        public static double StoerechoSteigungEnde;
        /// <summary>
        /// Shift in the 1000-scaled X units, added to each position before the lookup.
        /// </summary>
        private double xOffset= 0;

        /// <summary>
        /// Makes DrawCurve use green instead of black for detektion and differenceBaseline curves.
        /// </summary>
        private bool bDrawVolt = false;
        

        public Curve(EchoKurveData cdata, EchodatenType edata, Axis xax, Axis yax, Rectangle graphArea, int endeStoerechospeicher)
        {
            this.cdataP3 = null;
            this.edataP3 = null;
            this.detDataP3 = null;
            this.cdata = cdata;
            this.edata = edata;
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            this.valid = false;

            this.aktkurvedB = new double[maxMp];
            this.aktkurveCol = new int[maxMp];
            this.aktkurvedBStatus = new bool[maxMp];

            // spanne is the distance between two source samples and step the distance between two
            // resampled points, both scaled by 1000 like XStart; e.g. an axis from 0 to 10 gives a
            // step of 10 for 1000 points.
            double spanne = cdata.AbtastrateGesamt * 1000.0;
            double step = ((xax.Max - xax.Min) * 1000.0) / maxMp;
            double XStart = xax.Min * 1000.0;


            // Returns before any resampling, leaving valid false.
            if (spanne == 0)
                return;

            short[] sdata = cdata.CurveData;

            // Echo marks and Stoerecho shapes are written before the resampling; for stoerecho,
            // the wide data replaces CurveData when it is present and not empty.
            switch (cdata.CurveType)
            {
                case CurveTypes.echokurve:
                    break;
                case CurveTypes.logechokurve:
                    break;
                case CurveTypes.rohwerte:
                    insertEchos();
                    break;
                case CurveTypes.stoerecho:
                    insertStEchos();
                    if (cdata.CurveDataWide != null)
                        if (cdata.CurveDataWide.Length > 0)
                            sdata = cdata.CurveDataWide;
                    break;
            }

            double ypos = 0.0;

            for (int i = 0; i < maxMp; i++)
            {
                if (cdata.CurveData != null)
                {
                    if (curveYval(i * step + XStart, sdata, spanne, ref ypos))
                    {
                        // Keeps the larger of the interpolated value and anything insertStEchos
                        // already wrote.
                        if (aktkurvedB[i] < ypos)
                            aktkurvedB[i] = ypos;

                        aktkurvedBStatus[i] = true;

                    }
                    else
                    {
                        // Points outside the data still count as present for stoerecho, so its
                        // Stoerecho shapes are drawn there too.
                        if (cdata.CurveType == CurveTypes.stoerecho)
                            aktkurvedBStatus[i] = true;
                        else
                            aktkurvedBStatus[i] = false;
                    }
                }
                else
                {
                    if (cdata.CurveType == CurveTypes.stoerecho)
                        aktkurvedBStatus[i] = true;
                }
            }

            valid = true;
        }

        public Curve(CurveDataP3 cdataP3, EchosDataP3 edataP3, Axis xax, Axis yax, Rectangle graphArea, int endeStoerechospeicher)
        {
            this.cdata = null;
            this.edata = null;
            this.detDataP3 = null;
            this.cdataP3 = cdataP3;
            this.edataP3 = edataP3;
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            this.endeStoerechospeicher = endeStoerechospeicher;
            this.valid = false;

            this.aktkurvedB = new double[maxMp];
            this.aktkurveCol = new int[maxMp];
            this.aktkurvedBStatus = new bool[maxMp];

            // XScale is the source sample spacing, scaled by 1000 like the axis positions.
            double spanne = cdataP3.XScale * 1000.0;
            double step = ((xax.Max - xax.Min) * 1000.0) / maxMp;
            double XStart = xax.Min * 1000.0;


            if (spanne == 0)
                return;

            // Only echo and differenceBaseline curves get echo span marks; the other types stay
            // plain lines.
            switch (cdataP3.CurveType)
            {
                case CurveDataP3.CurveTypesP3.rohwert:
                    break;
                case CurveDataP3.CurveTypesP3.detektion:
                    break;
                case CurveDataP3.CurveTypesP3.falseSignal:
                    break;
                case CurveDataP3.CurveTypesP3.echo:
                case CurveDataP3.CurveTypesP3.differenceBaseline:
                    insertEchos();
                    break;
                case CurveDataP3.CurveTypesP3.comparisonEcho:
                case CurveDataP3.CurveTypesP3.baseline:
                    break;

            }

            // XOffset, scaled like the axis, shifts every lookup into the source data.
            xOffset = cdataP3.XOffset * 1000.0;
            double ypos = 0.0;
            short[] sdata = cdataP3.CurveData ?? new short[0];
            // sdata is empty when CurveData is null, and the loop below then sets no points.
            double[] sdataDouble = new double[sdata.Length];

            for (int i = 0; i < sdata.Length; i++)
            {
                // Version "3" data maps raw values through YScale and YOffset, e.g. 100 * 0.5 - 10
                // = 40; any other version uses the shorts as they are.
                switch (cdataP3.Version)
                {
                    case "3":
                        sdataDouble[i] = sdata[i] * cdataP3.YScale + cdataP3.YOffset;
                        break;
                    default:
                        sdataDouble[i] = sdata[i];
                        break;
                }

            }

            for (int i = 0; i < maxMp; i++)
            {
                if (cdataP3.CurveData != null)
                {
                    if (curveYval(i * step + XStart + xOffset, sdataDouble, spanne, ref ypos))
                    {
                        // On a YVoltAxis the value is always written, so negative values replace
                        // the default 0; on other axes only a larger value overwrites it.
                        if (aktkurvedB[i] < ypos || yax is YVoltAxis)
                            aktkurvedB[i] = ypos;

                        aktkurvedBStatus[i] = true;

                    }
                   
                }
            }

            valid = true;
        }

        public Curve(DetectionCurveDataFlexP3 detDataP3, Axis xax, Axis yax, Rectangle graphArea, bool bNeg)
        {
            this.cdata = null;
            this.edata = null;
            this.cdataP3 = null;
            this.edataP3 = null;
            this.detDataP3 = detDataP3;
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            this.valid = false;

            this.aktkurvedB = new double[maxMp];
            this.aktkurveCol = new int[maxMp];
            this.aktkurvedBStatus = new bool[maxMp];

            xOffset = 0;


            double ypos = 0.0;

            double step = ((xax.Max - xax.Min) * 1000.0) / maxMp;
            double XStart = xax.Min * 1000.0;

            // bNeg picks the negative threshold breakpoints instead of the positive ones.
            float[] XSchwellwert = detDataP3.SchwellwertX_positiv;
            float[] YSchwellwert = detDataP3.SchwellwertY_positiv;

            if (bNeg)
            {
                XSchwellwert = detDataP3.SchwellwertX_negativ;
                YSchwellwert = detDataP3.SchwellwertY_negativ;
            }

            int pos = 0;
            // previous is the index of the first breakpoint whose X, times 1000, is not below
            // xpos; it only moves forward because xpos grows with i.
            int previous = 1;

            

            // With AnzahlWerte above zero the X array must be non-empty, because index 0 is read
            // on every pass.
            if (detDataP3.AnzahlWerte > 0)
            {
                for (int i = 0; i < maxMp; i++)
                {
                    double xpos = i * step + XStart + xOffset;
                    
                    // Skips the breakpoints that lie left of xpos, stopping at the end of the
                    // array.
                    if (previous < XSchwellwert.Length)
                        while (XSchwellwert[previous]  * 1000f < xpos)
                        {
                            previous++;
                            if (previous == XSchwellwert.Length)
                                break;
                        }

                    pos = previous - 1;
                   
                    // Points left of the first breakpoint, or past the last one once previous
                    // reaches Length, stay without a sample.
                    if (XSchwellwert[0] * 1000f <= xpos)
                    {
                        if (previous < XSchwellwert.Length)
                        {
                            // Linear interpolation between breakpoints pos and previous; e.g. (1,
                            // 10) and (2, 30) at xpos 1500 give 10 + 20 * 500 / 1000 = 20.
                            ypos = YSchwellwert[pos] + ((YSchwellwert[previous] - YSchwellwert[pos]) * (xpos - XSchwellwert[pos] * 1000.0) / (XSchwellwert[previous] * 1000.0 - XSchwellwert[pos] * 1000.0));

                            aktkurvedB[i] = ypos;
                            aktkurvedBStatus[i] = true;
                        }
                    }
                }
            }

            // Always valid here, even with no breakpoints.
            valid = true;
        }
        
        
        protected void DrawCurve(Graphics gr)
        {
            if (!valid)
                return;

            bool visible1 = true;
            bool visible2 = true;
            bool drawline = false;
            // Values map to pixel heights as (value - Min) * Height / drawrangeY, counted up from
            // the bottom; e.g. Min -80, Max 0 and Height 200 put -40 at 100.
            double drawrangeY = yax.Max - yax.Min;
            double drawrangeX = xax.Max - xax.Min;

            int X1 = 0;
            
            // Point 0 gives the starting position whether or not it has a sample, and the loop
            // begins at 1.
            int Y1 = (int)(((aktkurvedB[0] - yax.Min) * graphArea.Height) / drawrangeY);
            int X2, Y2, Y1ToDisplay, Y2ToDisplay;

            bool previousStatus = aktkurvedBStatus[0];

            Pen pn = new Pen(Color.Red);
            Pen pnDriftKomp = new Pen(Color.Green, 2);

            if (HoldCurve)
            {
                pn = new Pen(Color.Orange);
                pnDriftKomp = new Pen(Color.DarkSeaGreen, 2);
            }


            // The type comes from whichever source is set, or is threshold for the detection data;
            // it is cast to int so both enum families share one switch, and any unmatched type
            // keeps the red or orange default.
            int cType = 0;
            if (cdata != null)
                cType = (int)cdata.CurveType;

            if (cdataP3 != null)
                cType = (int)cdataP3.CurveType;

            if (detDataP3 != null)
                cType = (int)CurveDataP3.CurveTypesP3.threshold;
            

            switch (cType)
            {

                case (int)CurveDataP3.CurveTypesP3.detektion:
                case (int)CurveDataP3.CurveTypesP3.differenceBaseline:
                    if (bDrawVolt)
                    {
                        pn = new Pen(Color.Green);
                        if (HoldCurve)
                            pn = new Pen(Color.DarkSeaGreen);
                    }
                    else
                    {
                        pn = new Pen(Color.Black);
                        if (HoldCurve)
                            pn = new Pen(Color.Gray);
                    }
                    break;

                case (int)CurveDataP3.CurveTypesP3.echo:
                case (int)CurveDataP3.CurveTypesP3.comparisonEcho:
                    pn = new Pen(Color.Black);
                    if (HoldCurve)
                        pn = new Pen(Color.Gray);
                    break;

                case (int)CurveDataP3.CurveTypesP3.rohwert:
                case (int)CurveDataP3.CurveTypesP3.baseline:
                    pn = new Pen(Color.Red);
                    if (HoldCurve)
                        pn = new Pen(Color.Orange);
                    break;
                case (int)CurveDataP3.CurveTypesP3.falseSignal:
                case (int)CurveDataP3.CurveTypesP3.detFalseSignal:
                case (int)CurveTypes.detFalseSignal:
                    pn = new Pen(Color.Blue);
                    if (HoldCurve)
                        pn = new Pen(Color.DodgerBlue);
                    break;

                case (int)CurveDataP3.CurveTypesP3.echokompensation:
                    pn = new Pen(Color.Green);
                    if (HoldCurve)
                        pn = new Pen(Color.DarkSeaGreen);
                    break;
                case (int)CurveDataP3.CurveTypesP3.detFalseSignalConfirmation:
                    pn = new Pen(Color.Coral);
                    break;
                case (int)CurveDataP3.CurveTypesP3.threshold:
                    pn = new Pen(Color.Brown);
                    if (HoldCurve)
                        pn = new Pen(Color.RosyBrown);
                    break;

            }
            
            bool bFirstPoint = true;

            for (int i = 1; i < maxMp; i++)
            {

                bool originalPoint = false;

                if (aktkurvedBStatus[i])
                {
                    visible1 = true;
                    visible2 = true;

                    // X2 is the integer pixel column of point i; Y values outside 0 to Height are
                    // clamped for drawing and flagged as not visible.
                    X2 = (graphArea.Width * i) / maxMp;
                    Y2 = (int)(((aktkurvedB[i] - yax.Min) * graphArea.Height) / drawrangeY);
                    Y1ToDisplay = Y1;
                    Y2ToDisplay = Y2;

                    if (Y1 < 0)
                    {

                        Y1ToDisplay = 0;
                        visible1 = false;

                    }
                    if (Y1 > graphArea.Height)
                    {
                        Y1ToDisplay = graphArea.Height;
                        visible1 = false;

                    }
                    if (Y2 < 0)
                    {
                        Y2ToDisplay = 0;
                        visible2 = false;

                    }
                    if (Y2 > graphArea.Height)
                    {

                        Y2ToDisplay = graphArea.Height;
                        visible2 = false;
                    }

                    Pen pnToUse = pn;

                    if (visible1 || visible2)
                    {
                        // Entering a run of 1 switches to the thicker pen; a 0 or other mark ends
                        // the run, and 2 leaves the state as it is.
                        switch (aktkurveCol[i])
                        {
                            case 1:

                                if (!drawline)
                                {
                                    drawline = true;
                                    
                                    // The start of a run gets a red dot only when the previous
                                    // point was visible and this is not the first segment.
                                    if (!visible1 || i == 1)
                                        originalPoint = false;
                                    else
                                        originalPoint = true;
                                }


                                pnToUse = pnDriftKomp;
                                break;
                            case 2:
                                break;
                            default:
                                if (drawline)
                                {
                                    if (!visible1)
                                        originalPoint = false;
                                    else
                                        originalPoint = true;
                                    drawline = false;
                                }
                                break;
                        }
                    }

                    // previousStatus keeps point 0's status and never changes, so the first point
                    // with a sample connects to the left edge only if point 0 had a sample; after
                    // that each point with a sample joins the last one.
                    if ((previousStatus == true) || (bFirstPoint == false))
                    {
                        // Zero-length segments are skipped.
                        if (X1 != X2 || Y1 != Y2)
                        {
                            Point p1 = new Point(graphArea.Left, graphArea.Bottom);
                            p1.Offset(X1, -Y1ToDisplay);

                            Point p2 = new Point(graphArea.Left, graphArea.Bottom);
                            p2.Offset(X2, -Y2ToDisplay);

                            gr.DrawLine(pnToUse, p1, p2);
                        }

                        if (originalPoint)
                        {
                            // The 4 px red dot sits on the previous point, X1.
                            gr.DrawEllipse(new Pen(Color.Red), graphArea.Left + X1 - 2, graphArea.Bottom - Y1ToDisplay - 2, 4, 4);
                            gr.FillEllipse(new SolidBrush (Color.Red), graphArea.Left + X1 - 2, graphArea.Bottom - Y1ToDisplay - 2, 4, 4);
                            originalPoint = false;
                        }
                    }
                    // Only points with a sample become the next start, which is how gaps are
                    // bridged.
                    X1 = X2;
                    Y1 = Y2;
                    
                    bFirstPoint = false;
                }
            }

        }


        /// <summary>
        /// Interpolates linearly between the source samples at the truncated index and the one
        /// after it; e.g. spanne 10 and xVal 25 use indexes 2 and 3 with weight 0.5. It returns
        /// false with ypos 0 when the index is negative or is the last index or beyond.
        /// </summary>
        private bool curveYval(double xVal, short[] aktarrayInt, double spanne, ref double ypos)
        {
            int xarpos = 0;
            int xarposNext = 0;
            
            xarpos = (int)(xVal / spanne);
            if (xarpos < aktarrayInt.Length-1 && xarpos >= 0)
            {
                xarposNext = xarpos + 1;
                ypos = aktarrayInt[xarpos] + ((aktarrayInt[xarposNext] - aktarrayInt[xarpos]) * (xVal - (xarpos * spanne)) / ((xarposNext * spanne) - (xarpos * spanne)));
                return true;
            }
            else
            {
                ypos = 0.0;
                return false;
            }
        }

        /// <summary>
        /// Same interpolation over already scaled doubles.
        /// </summary>
        private bool curveYval(double xVal, double []aktarray, double spanne, ref double ypos)
        {
            int xarpos = 0;
            int xarposNext = 0;

            xarpos = (int)(xVal / spanne);
            if (xarpos < aktarray.Length - 1 && xarpos >= 0)
            {
                xarposNext = xarpos + 1;
                ypos = aktarray[xarpos] + ((aktarray[xarposNext] - aktarray[xarpos]) * (xVal - (xarpos * spanne)) / ((xarposNext * spanne) - (xarpos * spanne)));
                return true;
            }
            else
            {
                ypos = 0.0;
                return false;
            }
        }
        

        /// <summary>
        /// Marks the points under each echo's span, from Anfang to Anfang + Laenge, in aktkurveCol;
        /// EK positions are multiplied by 10 and P3 positions by 1000 to reach the axis scale.
        /// </summary>
        private void insertEchos()
        {
            if (edata == null && edataP3 == null)
                return;

            int echoCnt = 0;
            bool isEK = false;
            bool isP3 = false;

            if (edata != null)
            {
                if (edata.EchoDatenEK == null)
                    return;

                echoCnt = edata.EchoDatenEK.Length;
                isEK = true;
            }
            if (edataP3 != null) 
            {
                if (edataP3.EchoDatenP3 == null)
                    return;

                echoCnt = edataP3.EchoDatenP3.Length;
                isP3 = true;
            }

            double XStart = xax.Min * 1000.0;
            for (int i = 0; i < echoCnt; i++)
            {
                double echoStart = 0.0;
                double echoEnde = 0.0;

                double step = ((xax.Max - xax.Min) * 1000.0) / maxMp;
                if (isEK)
                {
                    if (edata.EchoDatenEK[i] == null)
                    {
                        continue;
                    }

                    echoStart = edata.EchoDatenEK[i].Anfang * 10.0;
                    echoEnde = (edata.EchoDatenEK[i].Anfang + edata.EchoDatenEK[i].Laenge) * 10.0;
                }
                else if (isP3)
                {
                    if (edataP3.EchoDatenP3[i] == null)
                    {
                        continue;
                    }
                    // On a volt axis, differenceBaseline echoes without a positive amplitude get
                    // no span.
                    if ((yax is YVoltAxis) && edataP3.EchoDatenP3[i].Amplitude <= 0 && cdataP3.CurveType == CurveDataP3.CurveTypesP3.differenceBaseline)
                    {
                        continue;
                    }
                    echoStart = edataP3.EchoDatenP3[i].Anfang * 1000.0;
                    echoEnde = (edataP3.EchoDatenP3[i].Anfang + edataP3.EchoDatenP3[i].Laenge) * 1000.0;
                }

                // e.g. XStart 0, step 10 and an echo from 1000 to 1500 cover points 100 to 150.
                int mpsStart = (int)((echoStart - XStart) / step);
                int mpsEnde = (int)((echoEnde - XStart) / step);
                if (mpsStart < 0)
                    mpsStart = 0;

                // A span ending left of the axis gets -1, so the marking loop runs zero times.
                if (mpsEnde < 0)
                    mpsEnde = -1;

                for (int j = mpsStart; j <= mpsEnde; j++)
                {
                    if (j >= maxMp)
                    {
                        break;
                    }

                    aktkurveCol[j] = 1;
                }

                // Both ends are set back to 0, so the run of 1 covers only the inner points and
                // DrawCurve sees a change at each boundary.
                if (mpsEnde < maxMp && mpsStart < maxMp)
                {
                    if (mpsStart < 1)
                        aktkurveCol[0] = 0;
                    else
                        aktkurveCol[mpsStart] = 0;

                    if (mpsEnde <= 0)
                        aktkurveCol[0] = 0;
                    else
                        aktkurveCol[mpsEnde] = 0;
                }

            }
        }


        /// <summary>
        /// Writes a trapezoid for each Stoerecho entry into aktkurvedB: a rising ramp before
        /// Anfang, a flat top at Amp up to Ende, then a falling ramp, keeping the larger value
        /// where shapes overlap.
        /// </summary>
        private void insertStEchos()
        {
            if (edata == null)
                return;

            double XStart = xax.Min * 1000.0;
            for (int i = 0; i < edata.EchoDatenSE.Length; i++)
            {
                double ypos = 0.0;
                double amp = edata.EchoDatenSE[i].Amp;

                double step = ((xax.Max - xax.Min) * 1000.0) / maxMp;
                double echoStart = edata.EchoDatenSE[i].Anfang * 10.0;
                double echoEnde = edata.EchoDatenSE[i].Ende * 10.0;

                int mpsStart = (int)((echoStart - XStart) / step);
                int mpsEnde = (int)((echoEnde - XStart) / step);

                double rampStart = StoerechoSteigungAnfang / 1000.0;
                double rampEnde = StoerechoSteigungEnde / 1000.0;


                //Anzahl der Schritte (Offset für den Start und das Ende)
                if (echoStart <= echoEnde)
                {
                    int offsetStart = 0;
                    int offsetEnde = 0;
                    if (rampStart != 0)
                        offsetStart = (int)((amp / rampStart) / step);
                    if (rampEnde != 0)
                        offsetEnde = (int)((amp / rampEnde) / step);

                    for (int j = mpsStart - offsetStart; j < mpsEnde + offsetEnde; j++)
                    {
                        if (j >= maxMp)
                        {
                            break;
                        }
                        if (j >= 0)
                        {
                            // Each point of the rising ramp climbs by rampStart * step from 0 at
                            // its first point, and the falling ramp does the reverse before the
                            // end of the loop.
                            if (j < mpsStart)
                                ypos = (j - (mpsStart - offsetStart)) * rampStart * step;
                            else if (j > mpsEnde)
                                ypos = (mpsEnde + offsetEnde - j) * rampEnde * step;
                            else
                                ypos = amp;


                            // Overlapping shapes keep the higher value.
                            if (ypos > aktkurvedB[j])
                                aktkurvedB[j] = ypos;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detection curve drawn as steps over the chart area, one band per source sample.
    /// </summary>
    public class OverfillingDetectionCurve
    {
        private OverfillingDetectionDataP3 detData;
        private Axis xax;
        private Axis yax;
        private Rectangle graphArea;
        private int maxMp = 0;
        private double[] aktkurvedB;
        private int[] aktkurveCol;
        private bool[] aktkurvedBStatus;
        private bool valid = false;
        public bool HoldCurve = false;
        private double xOffset = 0;
        private double spanne = 0;
        private float fXFactor = 0;
        private float fYFactor = 0;

        public OverfillingDetectionCurve(OverfillingDetectionDataP3 detData, Axis xax, Axis yax, Rectangle graphArea)
        {
            this.detData = detData;
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            // Pixels per axis unit, fixed here, so later changes to the axes are not seen.
            this.fXFactor = (float)(graphArea.Width / (xax.Max - xax.Min));
            this.fYFactor = (float)(graphArea.Height / (yax.Max - yax.Min));


            short[] sdata = detData.CurveData;
            // One point per source value rather than a fixed resampled count.
            maxMp = sdata.Length;
            this.valid = false;

            this.aktkurvedB = new double[maxMp];
            this.aktkurveCol = new int[maxMp];
            this.aktkurvedBStatus = new bool[maxMp];


            // Width of each sample's band in axis units, with no 1000 scaling.
            spanne = detData.XScale;

            if (spanne == 0)
                return;

            xOffset = detData.XOffset;
            double[] aktCurveDouble = new double[sdata.Length];
            for (int i = 0; i < sdata.Length; i++)
            {
                aktkurvedB[i] = sdata[i] * detData.YScale;
                // Only positive samples count as present.
                aktkurvedBStatus[i] = sdata[i] > 0;
            }
            valid = true;
        }

        public void Draw(Graphics gr, bool bFillBackground)
        {
            DrawCurve(gr, bFillBackground);
        }

        protected void DrawCurve(Graphics gr, bool bFillBackground)
        {
            if (!valid)
                return;

            double drawrangeY = yax.Max - yax.Min;
            double drawrangeX = xax.Max - xax.Min;

            double offsetOfMp = 0;
            double offset = 0;

            double xFrom = 0;
            double xTo = 0;

            // yGrenze is the height of the previous step, so each new step can draw a vertical
            // riser from it.
            double yGrenze = yax.Min;

            Pen pnSwx3 = new Pen(Color.DarkViolet);
            Color cl = Color.FromArgb(Color.Violet.ToArgb() + 2013265920);

            if (HoldCurve)
            {
                pnSwx3 = new Pen(Color.HotPink);
                cl = Color.Pink;
            }

            int detCurveType = 0;
            if (detData != null)
            {
                detCurveType = (int)detData.CurveType;
                // Each sample covers a band one spanne wide, centred on i * spanne - xOffset, with
                // xTo at its left edge and xFrom at its right; e.g. spanne 0.2 and i 5 give 0.9 to
                // 1.1.
                offsetOfMp = spanne;
                offset = offsetOfMp / 2;
            }

            

            for (int i = 0 ; i < maxMp ; i++)
            {
                xTo = (i * offsetOfMp) - offset - xOffset;
                xFrom = (i * offsetOfMp) + offset - xOffset;


                double dyShow = aktkurvedB[i];
                if (aktkurvedBStatus[i])
                {
                    // Bands are clipped to the axis, and a band wholly outside it ends with xFrom
                    // <= xTo and is skipped.
                    if (xFrom > xax.Max)
                        xFrom = xax.Max;
                    if (xTo < xax.Min)
                        xTo = xax.Min;

                    if (xFrom > xTo)
                    {
                        // In range: optional fill from the bottom up to the value, a riser from
                        // the previous height (except at the axis start), then the flat top.
                        if (dyShow >= yax.Min && dyShow <= yax.Max)
                        {
                            if (bFillBackground)
                                this.FillRectangle(gr, cl, (float)(xTo - xax.Min), (float)(yax.Min - yax.Min), (float)(xFrom - xTo), (float)(dyShow - yax.Min));
                            if (xTo > xax.Min)
                                this.DrawLine(gr, pnSwx3, (float)(xTo - xax.Min), (float)(yGrenze - yax.Min), (float)(xTo  - xax.Min), (float)(dyShow - yax.Min));
                            this.DrawLine(gr, pnSwx3, (float)(xTo - xax.Min), (float)(dyShow - yax.Min), (float)(xFrom - xax.Min), (float)(dyShow - yax.Min));
                            yGrenze = dyShow;
                        }
                        else if (dyShow > yax.Max)
                        {
                            // Above Max: fill the full height and rise to the top, with no top
                            // line.
                            if (bFillBackground)
                                this.FillRectangle(gr, cl, (float)(xTo - xax.Min), (float)(yax.Min - yax.Min), (float)(xFrom - xTo), (float)(yax.Max - yax.Min));
                            if ((xTo > xax.Min) && (yGrenze < yax.Max))
                                this.DrawLine(gr, pnSwx3, (float)(xTo - xax.Min), (float)(yGrenze - yax.Min), (float)(xTo - xax.Min), (float)(yax.Max - yax.Min));
                            yGrenze = yax.Max;
                        }
                        else
                        {
                            // Below Min: only drop back to the bottom.
                            if ((xTo > xax.Min) && (yGrenze > yax.Min))
                                this.DrawLine(gr, pnSwx3, (float)(xTo - xax.Min), (float)(yGrenze - yax.Min), (float)(xTo - xax.Min), (float)(yax.Min - yax.Min));
                            yGrenze = yax.Min;
                        }
                    }
                }
                else
                {
                    // A sample that is not present drops the outline to the bottom.
                    if ((xTo > xax.Min) && (yGrenze > yax.Min))
                         this.DrawLine(gr, pnSwx3, (float)(xTo - xax.Min), (float)(yGrenze - yax.Min), (float)(xTo - xax.Min), (float)(yax.Min - yax.Min));
                    yGrenze = yax.Min;
                }

            }
        }

        private void DrawLine(Graphics gr, Pen pn, double X1, double Y1, double X2, double Y2)
        {
            // Converts axis-relative values to pixels, with Y flipped so 0 is the bottom edge; no
            // graphArea.Left or Top offset is added.
            gr.DrawLine(pn, ((float)X1) * fXFactor, graphArea.Height - ((float)Y1) * fYFactor, ((float)X2) * fXFactor, graphArea.Height - ((float)Y2) * fYFactor);
        }

        private void FillRectangle(Graphics gr, Color col, double X, double Y, double width, double height)
        {
            Brush br = new SolidBrush(col);

            // The top of the rectangle is at Y + height after flipping, so the fill grows upward
            // from Y.
            gr.FillRectangle(br, ((float)X) * fXFactor, graphArea.Height - ((float)Y + (float)height) * fYFactor, ((float)width) * fXFactor, ((float)height) * fYFactor);
        }



    }
}
