using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Linearisation table of a distance measuring device. The adjustment is given as the
    /// distances from the sensor at 0 % and 100 %; the sensor sits SocketH above the vessel top.
    /// </summary>
    public class LinTabManager : LinTabManagerBase
    {
        public float AdjDist0 = 100f;
        public float AdjDist100;

        /// <summary>Distance from the sensor to the vessel bottom.</summary>
        public float MaxDistance
        {
            get { return SocketH + VesselH; }
        }

        /// <summary>Filling heights of the 0 % and 100 % adjustment.</summary>
        public float Adj0Height
        {
            get { return MaxDistance - AdjDist0; }
        }

        public float Adj100Height
        {
            get { return MaxDistance - AdjDist100; }
        }

        protected override float Adj0AboveBottom
        {
            get { return Adj0Height; }
        }

        protected override float Adj100AboveBottom
        {
            get { return Adj100Height; }
        }

        protected override void SetAdjustment(float adj0, float adj100)
        {
            AdjDist0 = adj0;
            AdjDist100 = adj100;
        }

        /// <summary>
        /// New table for a vessel whose bottom lies maxDistance from the sensor: from the bottom
        /// (0, 0) to the vessel top, with no volume (and scale) yet.
        /// </summary>
        public override void CreateNewTable(float maxDistance)
        {
            VesselH = maxDistance - SocketH;
            base.CreateNewTable(VesselH);
        }

        /// <summary>
        /// Moves the vessel bottom to maxDistance from the sensor and the adjustment to the
        /// given filling heights. False when the adjustment does not lie inside the vessel.
        /// </summary>
        public bool ChangeHeight(float maxDistance, float adj0Height, float adj100Height)
        {
            VesselH = maxDistance - SocketH;
            AdjDist0 = maxDistance - adj0Height;
            AdjDist100 = maxDistance - adj100Height;
            RecalcPercentTable();
            return adj0Height >= 0f && adj0Height < adj100Height && adj100Height <= VesselH;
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
    }

    /// <summary>
    /// What LinTabManager and LinTabManagerBar share. PercentTable: X is the filling height in
    /// percent of the vessel height, Y the volume in percent of the full volume; ScaledTable holds
    /// the same points as filling height and volume.
    /// </summary>
    public abstract class LinTabManagerBase
    {
        public LinTable PercentTable = new LinTable();
        public LinTable ScaledTable = new LinTable();

        public float VesselH = 100f;
        public float SocketH;
        public float Scale0;
        public float Scale100 = 100f;
        public int ScalingUnit;
        public int ScalingFormat;

        /// <summary>Filling heights (above the vessel bottom) of the 0 % and 100 % adjustment.</summary>
        protected abstract float Adj0AboveBottom { get; }
        protected abstract float Adj100AboveBottom { get; }

        /// <summary>Takes the device's adjustment, normalised to 0 % and 100 %.</summary>
        protected abstract void SetAdjustment(float adj0, float adj100);

        public void InitPercentTablePoint(float x, float y, int index)
        {
            PercentTable.Set(x, y);
        }

        /// <summary>Units of a table: the device's length unit and format, and the unit of scalingUnit.</summary>
        public static void GetUnits(DtmMethodArgument arg, int scalingUnit, out string lengthUnit, out string volumeUnit, out string lengthFmt)
        {
            P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
            lengthUnit = ul.Unit(arg.Variables.GetVariable(f.GetParNameDeviceUnit()).ValueInt);
            volumeUnit = ul.Unit(scalingUnit);
            lengthFmt = "0." + "".PadRight(f.FormatInfoDeviceUnit(arg), '0');
        }

        /// <summary>
        /// Takes the device's linearisation: adjustment (normalised to 0 % and 100 %), scaling,
        /// vessel and the table points up to the first X of 100 (unused slots hold 100).
        /// </summary>
        public void LoadFromDevice(DtmMethodArgument arg)
        {
            P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            InstanceVariables v = arg.Variables;
            double adj0 = 0, adj100 = 0;
            new MetScanPrMethods().NormalizePhysAdjTo100Percent(v.GetVariable(f.GetParNameMinPhysicalValue()).ValueDbl,
                v.GetVariable(f.GetParNameMaxPhysicalValue()).ValueDbl, v.GetVariable(f.GetParNameMinPercentValue()).ValueDbl,
                v.GetVariable(f.GetParNameMaxPercentValue()).ValueDbl, ref adj0, ref adj100);
            SetAdjustment((float)adj0, (float)adj100);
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
        public virtual void CreateNewTable(float h)
        {
            Scale0 = Scale100 = 0f;
            ScaledTable.Pts.Clear();
            ScaledTable.Set(0f, 0f);
            ScaledTable.Set(h, 0f);
            RecalcPercentTable();
        }

        /// <summary>Adds the point (height, volume), or sets the volume at that height.</summary>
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
            return Volume(HeightPercent(Adj100AboveBottom)) - Volume(HeightPercent(Adj0AboveBottom));
        }

        public float GetDisplayedHeight(float percentX)
        {
            return percentX / 100f * VesselH;
        }

        /// <summary>Volume in percent of the volume between the two adjustment heights.</summary>
        public float GetDisplayedLinPercent(float percentX)
        {
            float v0 = Volume(HeightPercent(Adj0AboveBottom));
            float v100 = Volume(HeightPercent(Adj100AboveBottom));
            return v100 == v0 ? 0f : (Volume(percentX) - v0) / (v100 - v0) * 100f;
        }

        /// <summary>Linearised percent mapped onto Scale0..Scale100.</summary>
        public float GetDisplayedScaled(float percentX)
        {
            return Scale0 + GetDisplayedLinPercent(percentX) / 100f * (Scale100 - Scale0);
        }

        private float HeightPercent(float height)
        {
            return VesselH == 0f ? 0f : height / VesselH * 100f;
        }

        /// <summary>Volume percent at a height percent; linear (x = y) without points.</summary>
        internal float Volume(float percentX)
        {
            return PercentTable.GetY(percentX);
        }

        /// <summary>
        /// PercentTable from ScaledTable (heights over the vessel height, volumes over the largest
        /// volume; linear while there is no volume); the scale follows the volumes at the
        /// adjustment heights.
        /// </summary>
        protected void RecalcPercentTable()
        {
            float vMax = 0f;
            foreach (LinTable.LinPoint p in ScaledTable.Pts)
                vMax = System.Math.Max(vMax, p.Y);
            PercentTable.Pts.Clear();
            foreach (LinTable.LinPoint p in ScaledTable.Pts)
            {
                float x = HeightPercent(p.X);
                PercentTable.Pts.Add(new LinTable.LinPoint(x, vMax > 0f ? p.Y / vMax * 100f : x));
            }
            if (vMax > 0f)
            {
                Scale0 = ScaledTable.GetY(Adj0AboveBottom);
                Scale100 = ScaledTable.GetY(Adj100AboveBottom);
            }
        }
    }
}
