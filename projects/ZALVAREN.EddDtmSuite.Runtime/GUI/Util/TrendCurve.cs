namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Collections;
    using System.Drawing;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Text;

    /// <summary>
    /// Turns one curve of the trend data into pixel points and answers value, status and fault-text
    /// queries at a chosen time. The selected point index is static, so it is shared by every
    /// curve.
    /// </summary>
    public class TrendCurve
    {
        private static bool bChangeSteps = true;
        private Color curveColor;
        public static string sKommunikationsStoerung = "Kommunikationsstörung";
        public static string sOffText = "OFF";
        public static string sOnText = "ON";
        public static string sSimulation = "Simulation";
        public static string sStoerung = "Störung";
        private static int iSelectedPoint = 0;
        private ArrayList alCurveStatus;
        private ArrayList alCurveTime;
        private ArrayList alCurveValue;
        private bool bStepGreaterOne;
        private TextProvider dictionary;
        private Rectangle graphArea;
        private int iCurveNr;
        private bool valid;
        private TrendYAxis yax;
        private TrendXAxis xax;
        private TrendData trendData;

        public TrendCurve(TrendData trendData, TrendXAxis xax, TrendYAxis yax, Rectangle graphArea, int iCurveNr)
        {
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            this.trendData = trendData;
            this.iCurveNr = iCurveNr;
            this.dictionary = null;
            DateTime time = new DateTime();
            double num = 0.0;
            int num2 = 0;
            DateTime time2 = new DateTime();
            double num3 = 0.0;
            double num4 = 0.0;
            int num5 = 0;
            int num6 = 0;
            this.alCurveTime = new ArrayList();
            this.alCurveValue = new ArrayList();
            this.alCurveStatus = new ArrayList();
            this.bStepGreaterOne = false;
            // This device id is not used here; the query methods build their own.
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(trendData.trendSensorInfo.DeviceTypeNo);
            if ((iCurveNr < trendData.GetCurveCount()) && (iCurveNr >= 0))
            {
                // Thinning thresholds in days: the step doubles while samples are closer than a
                // fifteenth of a pixel and halves once they are further apart than a fifth of a
                // pixel.
                TimeSpan span = TimeSpan.FromDays((double)(xax.PixelStep / 5.0));
                TimeSpan span2 = TimeSpan.FromDays((double)(xax.PixelStep / 15.0));
                DateTime to;
                DateTime time5 = DateTime.FromOADate(xax.Min);
                DateTime time6 = DateTime.FromOADate(xax.Max);
                // num7 is the stride through the samples. It grows where points are dense and is
                // reset to 1 wherever the next sample lands more than a pixel on.
                int num7 = 1;
                this.valid = true;
                for (int i = 0; i < trendData.GetLength(); i += num7)
                {
                    to = time2;
                    time2 = trendData.GetXVal(i);
                    num3 = trendData.GetCurveVal(iCurveNr, i);
                    num5 = trendData.GetCurveStatus(iCurveNr, i);
                    num6 = num5;
                    num4 = num3;
                    int pos = xax.PixelPos(time2.ToOADate());
                    // Samples before the view are not drawn, but the last one is kept so the curve
                    // starts from the left edge.
                    if (time2 < time5)
                    {
                        for (int k = 0; k < num7; k++)
                        {
                            if ((i + k) >= trendData.GetLength())
                            {
                                break;
                            }
                            if (xax.PixelPos(trendData.GetXVal(i + k).ToOADate()) > (pos + 1))
                            {
                                i = (i + k) - 1;
                                num7 = 1;
                                to = new DateTime();
                                break;
                            }
                        }
                        time = time2;
                        num = num3;
                        num2 = num5;
                        this.bStepGreaterOne = false;
                    }
                    else
                    {
                        int[][] obj2;
                        int length;
                        bool flag2;
                        int num11;
                        double num12;
                        int num13;
                        double num14;
                        // When samples are skipped, the skipped block is scanned for flag 0x1000,
                        // flag 0x8000 and the first other non-zero status. A hit emits an extra
                        // pair of points at this time so the flag is not lost by thinning.
                        if (num7 > 1)
                        {
                            if ((i + num7) < trendData.GetLength())
                            {
                                obj2 = (int[][])trendData.alStatus.GetRange(i, num7).ToArray(typeof(int[]));
                                num6 = trendData.GetCurveStatus(iCurveNr, (i + num7) - 1);
                                num4 = trendData.GetCurveVal(iCurveNr, (i + num7) - 1);
                            }
                            else
                            {
                                int num8 = trendData.GetLength() - i;
                                obj2 = (int[][])trendData.alStatus.GetRange(i, num8).ToArray(typeof(int[]));
                                num6 = trendData.GetCurveStatus(iCurveNr, (i + num8) - 1);
                                num4 = trendData.GetCurveVal(iCurveNr, (i + num8) - 1);
                            }
                            length = obj2.GetLength(0);
                            bool flag4 = false;
                            flag2 = false;
                            num11 = 0;
                            num12 = 0.0;
                            for (int j = 0; j < length; j++)
                            {
                                // Stops the block at the first sample more than a pixel to the
                                // right and resumes there with stride 1.
                                if (xax.PixelPos(trendData.GetXVal(i + j).ToOADate()) > (pos + 1))
                                {
                                    i = (i + j) - 1;
                                    num7 = 1;
                                    to = new DateTime();
                                    num6 = trendData.GetCurveStatus(iCurveNr, i);
                                    num4 = trendData.GetCurveVal(iCurveNr, i);
                                    break;
                                }
                                if ((obj2[j][iCurveNr] & 0x1000) == 0x1000)
                                {
                                    flag2 = true;
                                }
                                if ((obj2[j][iCurveNr] & 0x8000) == 0x8000)
                                {
                                    flag4 = true;
                                }
                                else if (num11 == 0)
                                {
                                    // -4097 clears only bit 0x1000, so num11 catches the first
                                    // status other than that flag.
                                    if ((obj2[j][iCurveNr] & -4097) > 0)
                                    {
                                        num11 = obj2[j][iCurveNr];
                                        num12 = trendData.GetYVal(i + j)[iCurveNr];
                                    }
                                }
                                if (flag2 && (flag4 || (num11 != 0)))
                                {
                                    break;
                                }
                            }
                            if (flag2 || flag4 || (num11 != 0))
                            {
                                num13 = 0;
                                num14 = num3;
                                if (flag2)
                                {
                                    num13 |= 0x1000;
                                }
                                if (flag4)
                                {
                                    num13 |= 0x8000;
                                }
                                if (num11 != 0)
                                {
                                    num13 |= num11;
                                    num14 = num12;
                                }
                                this.alCurveTime.Add((int)xax.PixelPos(time2.ToOADate()));
                                this.alCurveValue.Add((int)yax.PixelPos(num3));
                                this.alCurveStatus.Add((int)num5);
                                this.alCurveTime.Add((int)xax.PixelPos(time2.ToOADate()));
                                this.alCurveValue.Add((int)yax.PixelPos(num14));
                                this.alCurveStatus.Add((int)num13);
                            }
                        }
                        // The held point before the view is emitted once, just ahead of the first
                        // visible point.
                        if (time != new DateTime())
                        {
                            this.alCurveTime.Add((int)xax.PixelPos(time.ToOADate()));
                            this.alCurveValue.Add((int)yax.PixelPos(num));
                            this.alCurveStatus.Add((int)num2);
                            time = new DateTime();
                        }
                        this.alCurveTime.Add((int)xax.PixelPos(time2.ToOADate()));
                        this.alCurveValue.Add((int)yax.PixelPos(num4));
                        this.alCurveStatus.Add((int)num6);
                        // The first point past the view ends the curve. If it is also the very
                        // first sample, everything is cleared, so the curve has no points.
                        if (time2 > time6)
                        {
                            if (i == 0)
                            {
                                this.alCurveTime.Clear();
                                this.alCurveValue.Clear();
                                this.alCurveStatus.Clear();
                            }
                            break;
                        }
                    }

                    if (bChangeSteps)
                    {
                        // to is the previous sample time, or the default DateTime after a reset,
                        // which makes the gap huge and stops the stride from growing.
                        if ((time2 - to) < span2)
                        {
                            num7 *= 2;
                            if (time2 >= time5)
                            {
                                this.bStepGreaterOne = true;
                            }
                        }
                        if (((time2 - to) > span) && (num7 > 1))
                        {
                            num7 /= 2;
                        }
                    }
                }
            }
            else
            {
                this.valid = false;
            }
        }

        public string GetValueOfDate(ref DateTime dtDateOfValue)
        {
            string str;
            return this.GetValueOfDate(ref dtDateOfValue, out str);
        }

        /// <summary>
        /// Returns the formatted value nearest at or after the given time and moves the time to
        /// that sample. A time before the first sample, or closer to the previous sample, is set to
        /// MinValue. Returns empty with no data and a fault text for a negative curve number.
        /// </summary>
        public string GetValueOfDate(ref DateTime dtDateOfValue, out string sValueError)
        {
            sValueError = "";
            int num = 0;
            DateTime minValue = DateTime.MinValue;
            string str = "";
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.trendData.trendSensorInfo.DeviceTypeNo);
            bool bStandardDevice = (id.Plattform != "P3") && (id.MeasType != ZalvarenSubDeviceId.MeasuringTypes.proTrac);
            if (trendData.GetLength() == 0)
            {
                dtDateOfValue = minValue;
                return str;
            }
            if (this.iCurveNr < 0)
            {
                sValueError = sStoerung;
                return str;
            }
            int num2 = 0;
            int length = this.trendData.GetLength();
            // Fast path: when the request matches the selected sample, only that sample is read.
            if (this.trendData.GetXVal(iSelectedPoint) == dtDateOfValue)
            {
                num2 = iSelectedPoint;
                length = iSelectedPoint + 1;
            }
            for (int i = num2; i < length; i++)
            {
                num = this.trendData.GetCurveStatus(this.iCurveNr, i);
                // Status 0x3e8 marks a sample to skip here and in the next and previous
                // navigation.
                if (num == 0x3e8)
                {
                    continue;
                }
                DateTime time2 = this.trendData.GetXVal(i);
                int num3;
                bool bShowValue;
                if ((time2 >= dtDateOfValue) || (i == (this.trendData.GetLength() - 1)))
                {
                    // Picks this sample only when it is nearer than the previous sample; otherwise
                    // the selection moves back one.
                    if ((time2 - dtDateOfValue) < (dtDateOfValue - minValue))
                    {
                        dtDateOfValue = time2;
                        num3 = num & -4097;
                        // Standard devices show values for status 0, 0x1d or bit 0x2000. Others
                        // show any status except 1 without bit 0x80000.
                        bShowValue = (bStandardDevice && ((num3 == 0x1d) || (num3 == 0) || ((num3 & 0x2000) == 0x2000)))
                            || (!bStandardDevice && (num3 != 1) && ((num3 & 0x80000) == 0));
                        if (bShowValue)
                        {
                            if (this.yax is TrendRelaisAxis)
                            {
                                str = (this.trendData.GetCurveVal(this.iCurveNr, i) > 0.001) ? sOnText : sOffText;
                            }
                            else
                            {
                                double num4 = this.trendData.GetCurveVal(this.iCurveNr, i);
                                int format = this.trendData.GetFormat(this.iCurveNr);
                                // Values of 100000 or more in magnitude switch to exponent format
                                // instead of fixed decimals.
                                if (Math.Abs(num4) < 100000.0)
                                {
                                    str = num4.ToString("0." + new string('0', format));
                                }
                                else
                                {
                                    str = num4.ToString("0.### e00");
                                }
                            }
                        }
                        else if (num3 == 0x4000)
                        {
                            str = "";
                        }
                        else
                        {
                            if (num3 == 0x3e8)
                            {
                                continue;
                            }
                            str = "";
                        }
                        sValueError = this.getErrorString(num);
                        iSelectedPoint = i;
                    }
                    else
                    {
                        dtDateOfValue = minValue;
                        iSelectedPoint = i - 1;
                    }
                    return str;
                }

                minValue = time2;
                num3 = num & -4097;
                // The first test uses the platform alone, not bStandardDevice as above, so these
                // two conditions can differ for ProTrac devices.
                bShowValue = ((id.Plattform != "P3") && ((num3 == 0x1d) || (num3 == 0) || ((num3 & 0x2000) == 0x2000)))
                    || (!bStandardDevice && (num3 != 1) && ((num3 & 0x80000) == 0));
                if (bShowValue)
                {
                    if (this.yax is TrendRelaisAxis)
                    {
                        str = (this.trendData.GetCurveVal(this.iCurveNr, i) > 0.001) ? sOnText : sOffText;
                    }
                    else
                    {
                        double num5 = this.trendData.GetCurveVal(this.iCurveNr, i);
                        int rank = this.trendData.GetFormat(this.iCurveNr);
                        if (Math.Abs(num5) < 100000.0)
                        {
                            str = num5.ToString("0." + new string('0', rank));
                        }
                        else
                        {
                            str = num5.ToString("0.### e00");
                        }
                    }
                }
                else
                {
                    str = "";
                }
                sValueError = this.getErrorString(num);
            }
            if (num == 0x3e8)
            {
                str = "";
                sValueError = "";
            }
            return str;
        }

        /// <summary>
        /// Maps a status to display text after clearing bit 0x1000. The P3 platform and ProTrac
        /// devices use library status texts, with bit 0x80000 meaning communication fault. Others
        /// map fixed codes, and codes under 0x3e8 become a numbered fault.
        /// </summary>
        private string getErrorString(int iStatus)
        {
            string str = "";
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.trendData.trendSensorInfo.DeviceTypeNo);
            if ((id.Plattform == "P3") || (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac))
            {
                iStatus &= -4097;
                if (iStatus == 0)
                {
                    return "";
                }
                if ((iStatus & 0x80000) == 0x80000)
                {
                    return sKommunikationsStoerung;
                }
                DtmMethodsBase base2 = new DtmMethodsBase();
                return base2.GetMvalStatusText(new DtmMethodArgument(null, null, this.dictionary), iStatus.ToString());
            }
            iStatus &= -4097;
            if (iStatus == 0)
            {
                return "";
            }
            if (iStatus == 0x1d)
            {
                return sSimulation;
            }
            if (iStatus == 0x4000)
            {
                return "---";
            }
            if (iStatus == 0x80)
            {
                return sKommunikationsStoerung;
            }

            if (iStatus < 0x3e8)
            {
                if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                {
                    ProTracFunctions functions = new ProTracFunctions();
                    return (sStoerung + " (X " + iStatus.ToString("000") + ")");
                }
                return (sStoerung + " (E " + iStatus.ToString("000") + ")");
            }
            if (((iStatus & 0x2000) == 0x2000) || (iStatus == 0x8000))
            {
                return sStoerung;
            }
            return str;
        }

        /// <summary>
        /// Moves the shared selection one sample forward, skipping a single 0x3e8 sample, and
        /// clamps to the end. It reads index 0 before moving, so the data must not be empty.
        /// </summary>
        public DateTime GetTimeOfNextValue()
        {
            DateTime time = this.trendData.GetXVal(iSelectedPoint);
            iSelectedPoint++;
            if (iSelectedPoint >= this.trendData.GetLength())
            {
                iSelectedPoint = this.trendData.GetLength() - 1;
            }
            // Only the first curve's status is checked for the skip marker.
            if (this.trendData.GetStatus(iSelectedPoint)[0] == 0x3e8)
            {
                iSelectedPoint++;
                if (iSelectedPoint >= this.trendData.GetLength())
                {
                    iSelectedPoint = this.trendData.GetLength() - 2;
                }
            }
            DateTime time2 = this.trendData.GetXVal(iSelectedPoint);
            return time2;
        }

        /// <summary>
        /// Moves the shared selection one sample back, skipping one 0x3e8 sample, and clamps to
        /// zero.
        /// </summary>
        public DateTime GetTimeOfPrevValue()
        {
            iSelectedPoint--;
            if (iSelectedPoint < 0)
            {
                iSelectedPoint = 0;
            }
            if (this.trendData.GetStatus(iSelectedPoint)[0] == 0x3e8)
            {
                iSelectedPoint--;
                if (iSelectedPoint < 0)
                {
                    iSelectedPoint = 0;
                }
            }
            return this.trendData.GetXVal(iSelectedPoint);
        }

        public string GetNamurStatus()
        {
            return this.trendData.GetNamurStatus(iSelectedPoint);
        }

        public string GetDeviceStatus()
        {
            return this.trendData.GetDeviceStatus(iSelectedPoint);
        }

        public TextProvider Dictionary
        {
            set
            {
                this.dictionary = value;
            }
        }

        public Color CurveColor
        {
            get
            {
                return this.curveColor;
            }
            set
            {
                this.curveColor = value;
            }
        }
    }
}
