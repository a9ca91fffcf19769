using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Linearisation table of a distance measuring device. Table X is the filling height in
    /// percent of the vessel height, Y the linearised (volume) percent. The adjustment is given
    /// as the distances from the sensor at 0 % and 100 %; the sensor sits SocketH above the
    /// vessel top.
    /// </summary>
    public class LinTabManager
    {
        private readonly SortedList<float, float> percentPoints = new SortedList<float, float>();

        public float VesselH = 100f;
        public float SocketH;
        public float AdjDist0 = 100f;
        public float AdjDist100;
        public float Scale0;
        public float Scale100 = 100f;

        /// <summary>Distance from the sensor to the vessel bottom.</summary>
        public float MaxDistance
        {
            get { return SocketH + VesselH; }
        }

        /// <summary>
        /// Sets point index of the table; points are kept ordered by height, so the index only
        /// names the caller's row.
        /// </summary>
        public void InitPercentTablePoint(float x, float y, int index)
        {
            percentPoints[x] = y;
        }

        public float GetDisplayedHeight(float percentX)
        {
            return percentX / 100f * VesselH;
        }

        public float GetDisplayedDistance(float percentX)
        {
            return MaxDistance - GetDisplayedHeight(percentX);
        }

        /// <summary>Level in percent of the adjusted range.</summary>
        public float GetDisplayedPercent(float percentX)
        {
            float span = AdjDist0 - AdjDist100;
            return span == 0f ? 0f : (AdjDist0 - GetDisplayedDistance(percentX)) / span * 100f;
        }

        /// <summary>Volume in percent of the volume between the two adjustment heights.</summary>
        public float GetDisplayedLinPercent(float percentX)
        {
            float v0 = Volume(HeightPercentAtDistance(AdjDist0));
            float v100 = Volume(HeightPercentAtDistance(AdjDist100));
            return v100 == v0 ? 0f : (Volume(percentX) - v0) / (v100 - v0) * 100f;
        }

        /// <summary>Linearised percent mapped onto Scale0..Scale100.</summary>
        public float GetDisplayedScaled(float percentX)
        {
            return Scale0 + GetDisplayedLinPercent(percentX) / 100f * (Scale100 - Scale0);
        }

        private float HeightPercentAtDistance(float distance)
        {
            return VesselH == 0f ? 0f : (MaxDistance - distance) / VesselH * 100f;
        }

        /// <summary>
        /// Volume percent at a height percent, linear between the table points and linear
        /// (x = y) without points; outside the table the end segments are extended.
        /// </summary>
        internal float Volume(float percentX)
        {
            return Interpolate(percentPoints, percentX);
        }

        internal static float Interpolate(SortedList<float, float> points, float x)
        {
            if (points.Count == 0)
                return x;
            if (points.Count == 1)
                return points.Values[0];
            int i = 1;
            while (i < points.Count - 1 && points.Keys[i] < x)
                i++;
            float x0 = points.Keys[i - 1], x1 = points.Keys[i];
            float y0 = points.Values[i - 1], y1 = points.Values[i];
            return x1 == x0 ? y0 : y0 + (y1 - y0) * (x - x0) / (x1 - x0);
        }
    }
}
