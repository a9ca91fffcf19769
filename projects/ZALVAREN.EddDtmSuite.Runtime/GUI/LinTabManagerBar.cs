namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Linearisation table of a pressure (Bar) device. The sensor sits SocketH above the vessel
    /// bottom; the adjustment is given as the heights above the sensor at 0 % and 100 %.
    /// </summary>
    public class LinTabManagerBar : LinTabManagerBase
    {
        public float AdjHeight0;
        public float AdjHeight100 = 100f;

        public float Adj0FromVesselBottom
        {
            get { return AdjHeight0 + SocketH; }
        }

        public float Adj100FromVesselBottom
        {
            get { return AdjHeight100 + SocketH; }
        }

        protected override float Adj0AboveBottom
        {
            get { return Adj0FromVesselBottom; }
        }

        protected override float Adj100AboveBottom
        {
            get { return Adj100FromVesselBottom; }
        }

        protected override void SetAdjustment(float adj0, float adj100)
        {
            AdjHeight0 = adj0;
            AdjHeight100 = adj100;
        }

        /// <summary>
        /// Sets the adjustment to the given heights above the vessel bottom. False when they do
        /// not lie inside the vessel.
        /// </summary>
        public bool ChangeAdjHeight(float adj0FromBottom, float adj100FromBottom)
        {
            AdjHeight0 = adj0FromBottom - SocketH;
            AdjHeight100 = adj100FromBottom - SocketH;
            RecalcPercentTable();
            return adj0FromBottom >= 0f && adj0FromBottom < adj100FromBottom && adj100FromBottom <= VesselH;
        }

        /// <summary>Moves the sensor; the adjustment keeps its heights above the vessel bottom.</summary>
        public void ChangeSocketHeight(float h)
        {
            AdjHeight0 -= h - SocketH;
            AdjHeight100 -= h - SocketH;
            SocketH = h;
        }

        /// <summary>Level in percent of the adjusted range.</summary>
        public float GetDisplayedPercent(float percentX)
        {
            float span = AdjHeight100 - AdjHeight0;
            return span == 0f ? 0f : (GetDisplayedHeight(percentX) - Adj0FromVesselBottom) / span * 100f;
        }
    }
}
