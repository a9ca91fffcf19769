using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Linearisation table of a pressure (Bar) device. PercentTable: X is the filling height in
    /// percent of the vessel height, Y the volume in percent of the full volume; ScaledTable holds
    /// the same points as filling height and volume. The sensor sits SocketH above the vessel
    /// bottom; the adjustment is given as the heights above the sensor at 0 % and 100 %.
    /// </summary>
    public class LinTabManagerBar
    {
        public LinTable PercentTable = new LinTable();
        public LinTable ScaledTable = new LinTable();

        public float VesselH = 100f;
        public float SocketH;
        public float AdjHeight0;
        public float AdjHeight100 = 100f;
        public float Scale0;
        public float Scale100 = 100f;
        public int ScalingUnit;
        public int ScalingFormat;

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
            PercentTable.Set(x, y);
        }

        /// <summary>
        /// Takes the device's linearisation: adjustment heights (normalised to 0 % and 100 %),
        /// scaling, vessel and the table points up to the first X of 100 (unused slots hold 100).
        /// </summary>
        public void LoadFromDevice(DtmMethodArgument arg)
        {
            P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            InstanceVariables v = arg.Variables;
            double adj0 = 0, adj100 = 100;
            new MetScanPrMethods().NormalizePhysAdjTo100Percent(v.GetVariable(f.GetParNameMinPhysicalValue()).ValueDbl,
                v.GetVariable(f.GetParNameMaxPhysicalValue()).ValueDbl, v.GetVariable(f.GetParNameMinPercentValue()).ValueDbl,
                v.GetVariable(f.GetParNameMaxPercentValue()).ValueDbl, ref adj0, ref adj100);
            AdjHeight0 = (float)adj0;
            AdjHeight100 = (float)adj100;
            Scale0 = (float)v.GetVariable(f.GetParNameMinScale(arg)).ValueDbl;
            Scale100 = (float)v.GetVariable(f.GetParNameMaxScale(arg)).ValueDbl;
            ScalingUnit = v.GetVariable(f.GetParNameScalingUnit(arg)).ValueInt;
            ScalingFormat = v.GetVariable(f.GetParNameScalingFormat(arg)).ValueInt;
            SocketH = (float)v.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
            VesselH = (float)v.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;
            InstanceVariableArray x = (InstanceVariableArray)v.GetVariable("LinTabX"), y = (InstanceVariableArray)v.GetVariable("LinTabY");
            PercentTable.Pts.Clear();
            for (int i = 0; i < x.Variables.Count; i++)
            {
                InitPercentTablePoint((float)x.Variables[i].ValueDbl, (float)y.Variables[i].ValueDbl, i);
                if (x.Variables[i].ValueDbl >= 100)
                    break;
            }
            CalculateToScaledTank();
        }

        /// <summary>New table from the bottom (0, 0) to the height h, with no volume (and scale) yet.</summary>
        public void CreateNewTable(float h)
        {
            Scale0 = Scale100 = 0f;
            ScaledTable.Pts.Clear();
            ScaledTable.Set(0f, 0f);
            ScaledTable.Set(h, 0f);
            RecalcPercentTable();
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

        public bool AddScaledTablePoint(float x, float y)
        {
            int index;
            if (ScaledTable.FindXPt(x, out index) == LinTable.Matching.AtXPt && ScaledTable.Pts[index].Y == y)
                return false;
            ScaledTable.Set(x, y);
            RecalcPercentTable();
            return true;
        }

        public void ChangeScaledTablePointVolume(float y, int index)
        {
            ScaledTable.Pts[index].Y = y;
            RecalcPercentTable();
        }

        public void ChangeScaledTablePointHeight(float x, int index)
        {
            float y = ScaledTable.Pts[index].Y;
            ScaledTable.Pts.RemoveAt(index);
            ScaledTable.Set(x, y);
            RecalcPercentTable();
        }

        public void DeleteTablePoint(int index)
        {
            ScaledTable.Pts.RemoveAt(index);
            RecalcPercentTable();
        }

        /// <summary>
        /// ScaledTable from PercentTable: heights from the vessel height, volumes from the scale,
        /// which spans the volume between the two adjustment heights.
        /// </summary>
        public void CalculateToScaledTank()
        {
            float used = GetUsedVolumePercent();
            float full = used == 0f ? Scale100 : (Scale100 - Scale0) * 100f / used;
            ScaledTable.Pts.Clear();
            foreach (LinTable.LinPoint p in PercentTable.Pts)
                ScaledTable.Pts.Add(new LinTable.LinPoint(GetDisplayedHeight(p.X), p.Y / 100f * full));
        }

        /// <summary>Volume percent between the 0 % and the 100 % adjustment.</summary>
        public float GetUsedVolumePercent()
        {
            return Volume(HeightPercent(Adj100FromVesselBottom)) - Volume(HeightPercent(Adj0FromVesselBottom));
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
            return PercentTable.GetY(percentX);
        }

        private void RecalcPercentTable()
        {
            LinTabMath.ToPercent(ScaledTable, PercentTable, VesselH);
            if (LinTabMath.MaxVolume(ScaledTable) > 0f)
            {
                Scale0 = ScaledTable.GetY(Adj0FromVesselBottom);
                Scale100 = ScaledTable.GetY(Adj100FromVesselBottom);
            }
        }
    }
}
