using System.Collections.Generic;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Linearisation table of a pressure (Bar) device. Table X is the filling height in percent
    /// of the vessel height, Y the linearised (volume) percent. The sensor sits SocketH above the
    /// vessel bottom; the adjustment is given as the heights above the sensor at 0 % and 100 %.
    /// </summary>
    public class LinTabManagerBar
    {
        private readonly SortedList<float, float> percentPoints = new SortedList<float, float>();

        public float VesselH = 100f;
        public float SocketH;
        public float AdjHeight0;
        public float AdjHeight100 = 100f;
        public float Scale0;
        public float Scale100 = 100f;
        public int ScalingUnit;
        public int ScalingFormat;

        /// <summary>Height to scaled value, one point per table point (CalculateToScaledTank).</summary>
        public List<PointF> ScaledPoints = new List<PointF>();

        public float Adj0FromVesselBottom
        {
            get { return AdjHeight0 + SocketH; }
        }

        public float Adj100FromVesselBottom
        {
            get { return AdjHeight100 + SocketH; }
        }

        public void InitPercentTablePoint(float x, float y, int index)
        {
            percentPoints[x] = y;
        }

        /// <summary>
        /// Fills ScaledPoints with the filling height and the scaled value of every table point.
        /// </summary>
        public void CalculateToScaledTank()
        {
            ScaledPoints.Clear();
            foreach (float x in percentPoints.Keys)
                ScaledPoints.Add(new PointF(GetDisplayedHeight(x), GetDisplayedScaled(x)));
        }

        public float GetDisplayedHeight(float percentX)
        {
            return percentX / 100f * VesselH;
        }

        /// <summary>Level in percent of the adjusted range.</summary>
        public float GetDisplayedPercent(float percentX)
        {
            float span = AdjHeight100 - AdjHeight0;
            return span == 0f ? 0f : (GetDisplayedHeight(percentX) - Adj0FromVesselBottom) / span * 100f;
        }

        /// <summary>Volume in percent of the volume between the two adjustment heights.</summary>
        public float GetDisplayedLinPercent(float percentX)
        {
            float v0 = Volume(HeightPercent(Adj0FromVesselBottom));
            float v100 = Volume(HeightPercent(Adj100FromVesselBottom));
            return v100 == v0 ? 0f : (Volume(percentX) - v0) / (v100 - v0) * 100f;
        }

        public float GetDisplayedScaled(float percentX)
        {
            return Scale0 + GetDisplayedLinPercent(percentX) / 100f * (Scale100 - Scale0);
        }

        private float HeightPercent(float height)
        {
            return VesselH == 0f ? 0f : height / VesselH * 100f;
        }

        private float Volume(float percentX)
        {
            return LinTabManager.Interpolate(percentPoints, percentX);
        }
    }
}
