using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Points of a linearisation table, kept in ascending order of X.
    /// </summary>
    public class LinTable
    {
        /// <summary>Result of FindXPt: whether X lies exactly at a table point.</summary>
        public enum Matching
        {
            NoXPt,
            AtXPt
        }

        public class LinPoint
        {
            public float X;
            public float Y;

            public LinPoint(float x, float y)
            {
                X = x;
                Y = y;
            }
        }

        public List<LinPoint> Pts = new List<LinPoint>();

        /// <summary>
        /// Looks for a point at x. index is the point's index, or where a point at x would be
        /// inserted.
        /// </summary>
        public Matching FindXPt(float x, out int index)
        {
            for (index = 0; index < Pts.Count; index++)
            {
                if (Pts[index].X == x)
                    return Matching.AtXPt;
                if (Pts[index].X > x)
                    break;
            }
            return Matching.NoXPt;
        }

        /// <summary>Sets the point at x, or inserts it in order; returns its index.</summary>
        internal int Set(float x, float y)
        {
            int index;
            if (FindXPt(x, out index) == Matching.AtXPt)
                Pts[index].Y = y;
            else
                Pts.Insert(index, new LinPoint(x, y));
            return index;
        }

        /// <summary>Y at x, linear between the points and the end segments extended.</summary>
        public float GetY(float x)
        {
            if (Pts.Count == 0)
                return x;
            if (Pts.Count == 1)
                return Pts[0].Y;
            int i = 1;
            while (i < Pts.Count - 1 && Pts[i].X < x)
                i++;
            LinPoint p0 = Pts[i - 1], p1 = Pts[i];
            return p1.X == p0.X ? p0.Y : p0.Y + (p1.Y - p0.Y) * (x - p0.X) / (p1.X - p0.X);
        }
    }
}
