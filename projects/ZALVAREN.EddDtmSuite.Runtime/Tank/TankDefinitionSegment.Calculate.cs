using System;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public partial class TankDefinitionSegment
	{
		/// <summary>
		/// Fills the 33 points between the adjustment heights. Each segment inside the range gets
		/// at least one step and otherwise steps in proportion to its share of the range, so every
		/// segment joint inside the range is a point of the curve.
		/// </summary>
		public override bool Calculate()
		{
			Initialize();
			np = 0;
			double hLow = abglHe_0;
			double hHigh = hTotal - abglHe_100;
			double hInk = hHigh - hLow;
			if (!valid || Items.Count == 0 || abglHe_0 < 0 || abglHe_100 < 0 || hInk <= 0)
				return false;

			int nInRange = 0;
			for (int i = 0; i < Items.Count; i++)
			{
				TankSegment s = Items[i];
				s.H0 = Math.Max(hLow - s.Habs, 0);
				s.H100 = Math.Min(hHigh - s.Habs, s.Height);
				s.InRange = s.H100 > s.H0;
				s.Npts = 0;
				if (s.InRange)
					nInRange++;
			}

			if (nInRange > 32)
				return false;

			// One step each, the rest by share of the range; the steps left over by rounding
			// down go to the largest segment.
			int steps = 32;
			int given = 0;
			TankSegment largest = null;
			for (int i = 0; i < Items.Count; i++)
			{
				TankSegment s = Items[i];
				if (!s.InRange)
					continue;
				s.Npts = 1 + (int)Math.Floor((steps - nInRange) * (s.H100 - s.H0) / hInk);
				given += s.Npts;
				if (largest == null || s.H100 - s.H0 > largest.H100 - largest.H0)
					largest = s;
			}
			largest.Npts += steps - given;

			double OldVol = getVolume(hLow);
			double dv = getVolume(hHigh) - OldVol;
			xp[0] = 0;
			yp[0] = 0;
			int k = 0;
			for (int i = Items.Count - 1; i >= 0; i--)
			{
				TankSegment s = Items[i];
				if (!s.InRange)
					continue;
				for (int j = 1; j <= s.Npts; j++)
				{
					double He = s.Habs + s.H0 + (s.H100 - s.H0) * j / s.Npts;
					k++;
					xp[k] = (He - hLow) / hInk * 100;
					yp[k] = (getVolume(He) - OldVol) / dv * 100;
				}
			}
			xp[32] = 100;
			yp[32] = 100;
			this.vol_0 = 0;
			this.vol_100 = dv;
			np = 33;
			return true;
		}

		/// <summary>
		/// Volume from the tank floor up to He. Sizes change linearly over a segment's height, so
		/// the section area is quadratic in the height and integrates exactly.
		/// </summary>
		private double getVolume(double He)
		{
			double vol = 0;
			foreach (TankSegment s in Items)
			{
				double z = Math.Min(He - s.Habs, s.Height);
				if (z <= 0)
					continue;
				double xb = 0, yb = 0, xt = 0, yt = 0;
				s.GetBottomDimensions(ref xb, ref yb);
				s.GetTopDimensions(ref xt, ref yt);
				double a = (xt - xb) / s.Height;
				double b = (yt - yb) / s.Height;
				double v = xb * yb * z + (xb * b + yb * a) * z * z / 2 + a * b * z * z * z / 3;
				// Round segments give the diameter as x and y: area = π/4 d².
				if (s.Shape == TankSegment.TankSegmentType.cylinder || s.Shape == TankSegment.TankSegmentType.cone)
					v *= Math.PI / 4;
				vol += v;
			}
			return vol;
		}
	}
}
