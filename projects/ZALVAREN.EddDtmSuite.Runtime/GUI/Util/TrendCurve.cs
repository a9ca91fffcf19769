/*
 * Turns one curve of a TrendData series into pixel points and answers queries about a selected
 * sample. The constructor walks the samples and maps each one through the x and y axes into three
 * parallel lists: x pixel, y pixel and status. In dense stretches it skips ahead with a growing
 * stride, but still records the status flags found inside the skipped blocks. GetValueOfDate and
 * the next and previous navigation methods move a static selected index that every instance
 * shares, and the two status getters read from that index. The status texts depend on the device
 * type parsed from the trend's sensor info.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Collections;
    using System.Drawing;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Text;

    public class TrendCurve
    {
        /// <summary>
        /// Static switch for the adaptive stride; when false, the constructor visits every sample.
        /// </summary>
        private static bool bChangeSteps = true;
        private Color curveColor;
        public static string sKommunikationsStoerung = "Kommunikationsstörung";
        public static string sOffText = "OFF";
        public static string sOnText = "ON";
        public static string sSimulation = "Simulation";
        public static string sStoerung = "Störung";
        /// <summary>
        /// Index of the selected sample. It is static, so all TrendCurve instances share it. The
        /// navigation methods clamp it to the sample range. GetValueOfDate examines only that
        /// sample when the requested time equals that sample's time.
        /// </summary>
        private static int iSelectedPoint = 0;
        /// <summary>
        /// The constructor fills these three lists together: the x pixel offset, the y pixel offset
        /// and the raw status of each plotted point. Every add and clear touches all three, so they
        /// stay the same length.
        /// </summary>
        private ArrayList alCurveStatus;
        private ArrayList alCurveTime;
        private ArrayList alCurveValue;
        /// <summary>
        /// Set when the stride grows past 1 inside the visible range; cleared while samples still
        /// lie before the view start.
        /// </summary>
        private bool bStepGreaterOne;
        private TextProvider dictionary;
        private Rectangle graphArea;
        private int iCurveNr;
        /// <summary>
        /// False when iCurveNr is outside the curve count; the point lists then stay empty.
        /// </summary>
        private bool valid;
        private TrendYAxis yax;
        private TrendXAxis xax;
        private TrendData trendData;

        /// <summary>
        /// Builds the point lists in a single pass. Samples before the view start are not plotted,
        /// but the last of them is held and emitted once, together with the first visible sample,
        /// so the line can reach the left edge from outside it. Each visible sample adds a point at
        /// its own time, using the value and status of the last sample in its stride block. The
        /// pass stops after the first sample beyond the view end, so one point past the right edge
        /// is kept.
        /// </summary>
        public TrendCurve(TrendData trendData, TrendXAxis xax, TrendYAxis yax, Rectangle graphArea, int iCurveNr)
        {
            this.xax = xax;
            this.yax = yax;
            this.graphArea = graphArea;
            this.trendData = trendData;
            this.iCurveNr = iCurveNr;
            this.dictionary = null;
            DateTime heldTime = new DateTime();
            double heldValue = 0.0;
            int heldStatus = 0;
            DateTime sampleTime = new DateTime();
            double sampleValue = 0.0;
            double lastValue = 0.0;
            int sampleStatus = 0;
            int lastStatus = 0;
            this.alCurveTime = new ArrayList();
            this.alCurveValue = new ArrayList();
            this.alCurveStatus = new ArrayList();
            this.bStepGreaterOne = false;
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(trendData.trendSensorInfo.DeviceTypeNo);
            if ((iCurveNr < trendData.GetCurveCount()) && (iCurveNr >= 0))
            {
                // Thresholds for the stride. xax.PixelStep is the axis range in days divided by
                // the graph height, and these gaps are a fifth and a fifteenth of it. For example,
                // at 0.01 days the sparse gap is 172.8 seconds and the dense gap 57.6 seconds.
                TimeSpan sparseGap = TimeSpan.FromDays(xax.PixelStep / 5.0);
                TimeSpan denseGap = TimeSpan.FromDays(xax.PixelStep / 15.0);
                DateTime previousTime;
                // The x axis stores its range as OLE Automation dates, so the range is converted
                // back to DateTime for comparing sample times.
                DateTime viewStart = DateTime.FromOADate(xax.Min);
                DateTime viewEnd = DateTime.FromOADate(xax.Max);
                // step is the stride through the samples. It grows where points are dense and is
                // reset to 1 wherever the next sample lands more than a pixel on.
                int step = 1;
                this.valid = true;
                // The loop increment adds the current stride. The inner scans may rewind i to one
                // before the first sample that moves more than a pixel to the right and set step
                // to 1, so the increment then lands exactly on that sample.
                for (int i = 0; i < trendData.GetLength(); i += step)
                {
                    previousTime = sampleTime;
                    sampleTime = trendData.GetXVal(i);
                    sampleValue = trendData.GetCurveVal(iCurveNr, i);
                    sampleStatus = trendData.GetCurveStatus(iCurveNr, i);
                    lastStatus = sampleStatus;
                    lastValue = sampleValue;
                    int pos = xax.PixelPos(sampleTime.ToOADate());
                    // The sample lies before the visible range. Nothing is plotted, but the scan
                    // cuts the stride short at the first sample that would move more than one
                    // pixel to the right, and the current sample becomes the held point.
                    if (sampleTime < viewStart)
                    {
                        for (int k = 0; k < step; k++)
                        {
                            if ((i + k) >= trendData.GetLength())
                            {
                                break;
                            }
                            if (xax.PixelPos(trendData.GetXVal(i + k).ToOADate()) > (pos + 1))
                            {
                                i = (i + k) - 1;
                                step = 1;
                                previousTime = new DateTime();
                                break;
                            }
                        }
                        heldTime = sampleTime;
                        heldValue = sampleValue;
                        heldStatus = sampleStatus;
                        this.bStepGreaterOne = false;
                    }
                    else
                    {
                        int[][] blockStatus;
                        int length;
                        bool hasFlag1000;
                        int otherStatus;
                        double otherValue;
                        int extraStatus;
                        double extraValue;
                        // With a stride above 1, samples i to i+step-1 collapse into one point.
                        // This block therefore looks inside them for status flags that would
                        // otherwise be lost: bit 0x1000, bit 0x8000, and the first status without
                        // bit 0x8000 that has any bit other than 0x1000 set.
                        if (step > 1)
                        {
                            if ((i + step) < trendData.GetLength())
                            {
                                // The cast shows that each alStatus element is an int[] indexed by
                                // curve, so each block row holds the statuses of all curves, and
                                // iCurveNr picks this curve below.
                                blockStatus = (int[][])trendData.alStatus.GetRange(i, step).ToArray(typeof(int[]));
                                lastStatus = trendData.GetCurveStatus(iCurveNr, (i + step) - 1);
                                lastValue = trendData.GetCurveVal(iCurveNr, (i + step) - 1);
                            }
                            else
                            {
                                // Near the end of the data the block shrinks to the samples left.
                                // For example, with 5 samples left and a step of 8, the block has
                                // 5 samples and the last value comes from sample i + 4.
                                int blockLength = trendData.GetLength() - i;
                                blockStatus = (int[][])trendData.alStatus.GetRange(i, blockLength).ToArray(typeof(int[]));
                                lastStatus = trendData.GetCurveStatus(iCurveNr, (i + blockLength) - 1);
                                lastValue = trendData.GetCurveVal(iCurveNr, (i + blockLength) - 1);
                            }
                            length = blockStatus.GetLength(0);
                            bool hasFlag8000 = false;
                            hasFlag1000 = false;
                            otherStatus = 0;
                            otherValue = 0.0;
                            for (int j = 0; j < length; j++)
                            {
                                // A sample that lands more than one pixel to the right of the
                                // block's first sample ends the stride. i rewinds so the loop
                                // resumes at that sample with step 1, and the point takes the
                                // value and status of the sample just before it.
                                if (xax.PixelPos(trendData.GetXVal(i + j).ToOADate()) > (pos + 1))
                                {
                                    i = (i + j) - 1;
                                    step = 1;
                                    previousTime = new DateTime();
                                    lastStatus = trendData.GetCurveStatus(iCurveNr, i);
                                    lastValue = trendData.GetCurveVal(iCurveNr, i);
                                    break;
                                }
                                if ((blockStatus[j][iCurveNr] & 0x1000) == 0x1000)
                                {
                                    hasFlag1000 = true;
                                }
                                if ((blockStatus[j][iCurveNr] & 0x8000) == 0x8000)
                                {
                                    hasFlag8000 = true;
                                }
                                else if (otherStatus == 0)
                                {
                                    // -4097 clears only bit 0x1000, so otherStatus catches the first
                                    // status other than that flag.
                                    if ((blockStatus[j][iCurveNr] & -4097) > 0)
                                    {
                                        otherStatus = blockStatus[j][iCurveNr];
                                        otherValue = trendData.GetYVal(i + j)[iCurveNr];
                                    }
                                }
                                // Scanning stops early once bit 0x1000 has been seen together with
                                // bit 0x8000 or another status; the remaining samples in the block
                                // are then not examined.
                                if (hasFlag1000 && (hasFlag8000 || (otherStatus != 0)))
                                {
                                    break;
                                }
                            }
                            // When any flag was found, two points are added at the sample's x
                            // position. The first carries the sample's own value and status. The
                            // second carries the combined flags, and the other status's value if
                            // there was one. For example, a block holding statuses 0x1000 and 5
                            // gives extraStatus 0x1005 and the value of the sample with status 5.
                            if (hasFlag1000 || hasFlag8000 || (otherStatus != 0))
                            {
                                extraStatus = 0;
                                extraValue = sampleValue;
                                if (hasFlag1000)
                                {
                                    extraStatus |= 0x1000;
                                }
                                if (hasFlag8000)
                                {
                                    extraStatus |= 0x8000;
                                }
                                if (otherStatus != 0)
                                {
                                    extraStatus |= otherStatus;
                                    extraValue = otherValue;
                                }
                                this.alCurveTime.Add(xax.PixelPos(sampleTime.ToOADate()));
                                this.alCurveValue.Add(yax.PixelPos(sampleValue));
                                this.alCurveStatus.Add(sampleStatus);
                                this.alCurveTime.Add(xax.PixelPos(sampleTime.ToOADate()));
                                this.alCurveValue.Add(yax.PixelPos(extraValue));
                                this.alCurveStatus.Add(extraStatus);
                            }
                        }
                        // The held pre-view sample is emitted once. The default DateTime marks
                        // that no sample is held, so resetting heldTime to it prevents a second
                        // emission.
                        if (heldTime != new DateTime())
                        {
                            this.alCurveTime.Add(xax.PixelPos(heldTime.ToOADate()));
                            this.alCurveValue.Add(yax.PixelPos(heldValue));
                            this.alCurveStatus.Add(heldStatus);
                            heldTime = new DateTime();
                        }
                        this.alCurveTime.Add(xax.PixelPos(sampleTime.ToOADate()));
                        this.alCurveValue.Add(yax.PixelPos(lastValue));
                        this.alCurveStatus.Add(lastStatus);
                        // The first sample past the view end is still plotted, which lets the line
                        // reach the right edge, and then the loop ends. If that sample is the very
                        // first one, all the data lies to the right and the lists are emptied.
                        if (sampleTime > viewEnd)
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

                    // When samples are closer together than denseGap the stride doubles, and when
                    // they are farther apart than sparseGap it halves; a gap between the two
                    // leaves it unchanged. For example, a run of dense samples takes strides of 1,
                    // 2, 4 and 8.
                    if (bChangeSteps)
                    {
                        // previousTime is the previous sample time, or the default DateTime after a reset,
                        // which makes the gap huge and stops the stride from growing.
                        if ((sampleTime - previousTime) < denseGap)
                        {
                            step *= 2;
                            if (sampleTime >= viewStart)
                            {
                                this.bStepGreaterOne = true;
                            }
                        }
                        if (((sampleTime - previousTime) > sparseGap) && (step > 1))
                        {
                            step /= 2;
                        }
                    }
                }
            }
            else
            {
                this.valid = false;
            }
        }

        /// <summary>
        /// Overload that discards the error text.
        /// </summary>
        public string GetValueOfDate(ref DateTime dtDateOfValue)
        {
            string str;
            return this.GetValueOfDate(ref dtDateOfValue, out str);
        }

        /// <summary>
        /// Finds the sample nearest to dtDateOfValue, moves dtDateOfValue to that sample's time,
        /// stores its index as the selected point, and returns its value as text, with any status
        /// text in sValueError. It scans forward to the first sample at or after the date, or to
        /// the last sample, and compares it with the previous scanned sample; the closer of the two
        /// wins, and a tie goes to the earlier one. With no samples it sets the date to
        /// DateTime.MinValue and returns an empty string.
        /// </summary>
        public string GetValueOfDate(ref DateTime dtDateOfValue, out string sValueError)
        {
            sValueError = "";
            int status = 0;
            DateTime previousTime = DateTime.MinValue;
            string str = "";
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.trendData.trendSensorInfo.DeviceTypeNo);
            // Standard devices are those neither on the P3 platform nor of the proTrac measuring
            // type. The two kinds decide differently whether a status allows the value to be
            // shown.
            bool bStandardDevice = (id.Plattform != "P3") && (id.MeasType != ZalvarenSubDeviceId.MeasuringTypes.proTrac);
            if (trendData.GetLength() == 0)
            {
                dtDateOfValue = previousTime;
                return str;
            }
            // A negative curve number returns an empty value with sStoerung as the error text.
            if (this.iCurveNr < 0)
            {
                sValueError = sStoerung;
                return str;
            }
            int first = 0;
            int end = this.trendData.GetLength();
            // If the shared selected index already sits exactly at the requested time, only that
            // sample is examined. Because the index is static, another curve may have set it.
            if (this.trendData.GetXVal(iSelectedPoint) == dtDateOfValue)
            {
                first = iSelectedPoint;
                end = iSelectedPoint + 1;
            }
            for (int i = first; i < end; i++)
            {
                status = this.trendData.GetCurveStatus(this.iCurveNr, i);
                // Samples whose status is exactly 0x3e8 are skipped entirely and never become the
                // previous sample.
                if (status == 0x3e8)
                {
                    continue;
                }
                DateTime sampleTime = this.trendData.GetXVal(i);
                int maskedStatus;
                bool bShowValue;
                // The scan ends at the first sample at or after the requested time, or at the last
                // sample even if it lies earlier. In that second case the difference is negative,
                // so with samples in time order the last sample wins the comparison.
                if ((sampleTime >= dtDateOfValue) || (i == (this.trendData.GetLength() - 1)))
                {
                    if ((sampleTime - dtDateOfValue) < (dtDateOfValue - previousTime))
                    {
                        dtDateOfValue = sampleTime;
                        // A standard device shows the value when the masked status is 0 or 0x1d,
                        // or has bit 0x2000. Other devices show it unless the masked status is 1
                        // or has bit 0x80000.
                        maskedStatus = status & -4097;
                        bShowValue = (bStandardDevice && ((maskedStatus == 0x1d) || (maskedStatus == 0) || ((maskedStatus & 0x2000) == 0x2000)))
                            || (!bStandardDevice && (maskedStatus != 1) && ((maskedStatus & 0x80000) == 0));
                        if (bShowValue)
                        {
                            // A relay axis shows sOnText or sOffText, with 0.001 as the threshold,
                            // instead of a number. Other values below 100000 in magnitude use the
                            // curve's format as the number of decimals, and larger ones use
                            // scientific notation. For example, 12.3456 with format 2 gives
                            // "12.35", and 123456 gives "1.235 e05".
                            if (this.yax is TrendRelaisAxis)
                            {
                                str = (this.trendData.GetCurveVal(this.iCurveNr, i) > 0.001) ? sOnText : sOffText;
                            }
                            else
                            {
                                double value = this.trendData.GetCurveVal(this.iCurveNr, i);
                                int format = this.trendData.GetFormat(this.iCurveNr);
                                if (Math.Abs(value) < 100000.0)
                                {
                                    str = value.ToString("0." + new string('0', format));
                                }
                                else
                                {
                                    str = value.ToString("0.### e00");
                                }
                            }
                        }
                        else if (maskedStatus == 0x4000)
                        {
                            str = "";
                        }
                        else
                        {
                            // A status that equals 0x3e8 after masking skips this sample as well,
                            // and the scan continues with the next sample.
                            if (maskedStatus == 0x3e8)
                            {
                                continue;
                            }
                            str = "";
                        }
                        // The error text comes from the raw status, and this index becomes the
                        // selected point for the navigation methods and status getters.
                        sValueError = this.getErrorString(status);
                        iSelectedPoint = i;
                    }
                    else
                    {
                        // The previous sample is closer, so the date moves back to it, and the
                        // text returned is the one already built for that sample in the previous
                        // iteration.
                        dtDateOfValue = previousTime;
                        iSelectedPoint = i - 1;
                    }
                    return str;
                }

                // A sample before the requested time records its time and prepares its value and
                // error text, so the branch above can return them if the next sample turns out to
                // be farther away.
                previousTime = sampleTime;
                maskedStatus = status & -4097;
                bShowValue = ((id.Plattform != "P3") && ((maskedStatus == 0x1d) || (maskedStatus == 0) || ((maskedStatus & 0x2000) == 0x2000)))
                    || (!bStandardDevice && (maskedStatus != 1) && ((maskedStatus & 0x80000) == 0));
                if (bShowValue)
                {
                    if (this.yax is TrendRelaisAxis)
                    {
                        str = (this.trendData.GetCurveVal(this.iCurveNr, i) > 0.001) ? sOnText : sOffText;
                    }
                    else
                    {
                        double value = this.trendData.GetCurveVal(this.iCurveNr, i);
                        int rank = this.trendData.GetFormat(this.iCurveNr);
                        if (Math.Abs(value) < 100000.0)
                        {
                            str = value.ToString("0." + new string('0', rank));
                        }
                        else
                        {
                            str = value.ToString("0.### e00");
                        }
                    }
                }
                else
                {
                    str = "";
                }
                sValueError = this.getErrorString(status);
            }
            // Reached when the loop ends without returning, for example when the last sample
            // examined has status 0x3e8; both texts are then cleared.
            if (status == 0x3e8)
            {
                str = "";
                sValueError = "";
            }
            return str;
        }

        /// <summary>
        /// Maps a raw status to display text, clearing bit 0x1000 first in both branches. For P3 or
        /// proTrac devices, 0 gives no text, bit 0x80000 gives sKommunikationsStoerung, and any
        /// other status is looked up through DtmMethodsBase.GetMvalStatusText with the dictionary
        /// set through the Dictionary property. For other devices, a few fixed values give fixed
        /// texts, statuses below 0x3e8 give a coded sStoerung text, bit 0x2000 or exactly 0x8000
        /// give plain sStoerung, and anything else gives an empty string.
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
                DtmMethodsBase methods = new DtmMethodsBase();
                return methods.GetMvalStatusText(new DtmMethodArgument(null, null, this.dictionary), iStatus.ToString());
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

            // For example, status 42 gives sStoerung followed by " (E 042)".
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
        /// Moves the shared selected index forward by one, clamped to the last sample, and returns
        /// the time at the new index. If element 0 of that sample's status array is 0x3e8, it steps
        /// once more; at the end of the data that clamps to the second-to-last sample. At most one
        /// such sample is skipped.
        /// </summary>
        public DateTime GetTimeOfNextValue()
        {
            DateTime time = this.trendData.GetXVal(iSelectedPoint);
            iSelectedPoint++;
            if (iSelectedPoint >= this.trendData.GetLength())
            {
                iSelectedPoint = this.trendData.GetLength() - 1;
            }
            if (this.trendData.GetStatus(iSelectedPoint)[0] == 0x3e8)
            {
                iSelectedPoint++;
                if (iSelectedPoint >= this.trendData.GetLength())
                {
                    iSelectedPoint = this.trendData.GetLength() - 2;
                }
            }
            return this.trendData.GetXVal(iSelectedPoint);
        }

        /// <summary>
        /// Moves the shared selected index back by one, not below 0. If element 0 of that sample's
        /// status array is 0x3e8, it steps back once more. It returns the time at the new index.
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

        /// <summary>
        /// Both status getters read the sample at the shared selected index, so they reflect the
        /// last navigation or GetValueOfDate call on any curve.
        /// </summary>
        public string GetNamurStatus()
        {
            return this.trendData.GetNamurStatus(iSelectedPoint);
        }

        public string GetDeviceStatus()
        {
            return this.trendData.GetDeviceStatus(iSelectedPoint);
        }

        /// <summary>
        /// Read only by getErrorString when it asks DtmMethodsBase for a status text; it starts as
        /// null.
        /// </summary>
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
