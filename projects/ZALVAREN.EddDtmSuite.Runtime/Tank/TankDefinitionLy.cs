/*
 * Models a cylindrical tank lying on its side, tilted along its axis by 0 to 20 degrees, with a
 * TankEnd at each end. Initialize validates, then passes the inner diameter to both ends and
 * derives the total height and the total length along the axis. Calculate calls Initialize, then
 * integrates volume numerically at 32 levels above AbglHe_0 to build a curve in percent of height
 * and volume.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	[Serializable()]
	[XmlInclude(typeof(TankEndKloepper))]
	[XmlInclude(typeof(TankEndFlat))]
	[XmlInclude(typeof(TankEndSlope))]
	[XmlInclude(typeof(TankEndSpheric))]
	[XmlInclude(typeof(TankEndRounded))]
	[XmlInclude(typeof(TankEndDin6608))]
	[XmlInclude(typeof(TankEndKorbbogen))]
	[XmlInclude(typeof(TankEndCone))]
	public class TankDefinitionLy : TankDefinitionBase
	{
		double innerDia;
		double wallThk;
		double angle;
		double centralHeight;

		/// <summary>
		/// Both ends default to TankEndKloepper; the XmlInclude list names the other end types that
		/// XML may put here.
		/// </summary>
		public TankEnd bottom;
		public TankEnd top;

		public			TankDefinitionLy()
		{
			innerDia = 1000;
			centralHeight	= 1000;
			tankType = TankTypes.TankCylLy;
			bottom = new TankEndKloepper();
			top = new TankEndKloepper();
		}

		[XmlAttribute]
		public double InnerDia
		{
			get
			{
				return innerDia;
			}
			set
			{
				innerDia = value;
			}
		}

		[XmlAttribute]
		public double WallThk
		{
			get
			{
				return wallThk;
			}
			set
			{
				wallThk = value;
			}
		}

		[XmlAttribute]
		public double CentralHeight
		{
			get
			{
				return centralHeight;
			}
			set
			{
				centralHeight = value;
			}
		}

		[XmlAttribute]
		public double Angle
		{
			get
			{
				return angle;
			}
			set
			{
				angle = value;
			}
		}


		override public void Initialize()
		{
			this.Validate();
			if( valid ) 
			{
				this.bottom.InnerDia = innerDia;
				this.bottom.Initialize();
				this.top.InnerDia = innerDia;
				this.top.Initialize();
				// Tilt adds the central part's rise to the height: a diameter of 1000, a central
				// length of 1000 and 10° give 1000 + 173.6.
				hTotal = innerDia + centralHeight * Math.Sin (angle*Math.PI/180);
				wTotal =   top.Height + centralHeight + bottom.Height;
			}
		}

		public override bool Calculate()
		{
			Initialize();
			if( !valid )
				return false;
			double hh = angle*Math.PI/180;
			// Height span between the AbglHe_0 and AbglHe_100 margins on the tilted shape, which
			// the 32 steps divide.
			double hInk = innerDia * Math.Cos(hh) + centralHeight * Math.Sin(hh) - AbglHe_100 - AbglHe_0;
			yp[0] = 0;
			xp[0] = 0;
			double NeuVol = 0;
			// Volumes count from the AbglHe_0 level, so point 0 is (0, 0).
			double OldVol = get_lt_vol(abglHe_0);
			for( int i=1; i<=32; i++ )
			{
				double He = abglHe_0 + (hInk * i / 32);
				NeuVol = get_lt_vol(He);
				yp[i] = NeuVol - OldVol;
				xp[i] = He - abglHe_0;
			}
			double dv = NeuVol - OldVol;
			this.vol_0 = 0;
			this.vol_100 = dv;
			// If no volume lies between the levels, the points stay unscaled and vol_100 is not
			// positive.
			if (dv > 0)
			{
				for (int j=1; j<=32; j++)
				{
					yp[j] = yp[j] / dv * 100;
					xp[j] = xp[j] / hInk * 100;
				}
				// The endpoint is set exactly so rounding cannot leave it short of 100.
				xp[32] = 100;
				yp[32] = 100;
			}
			np = 33;
			return true;
		}

		/// <summary>
		/// Integrates the liquid volume below level He by cutting the axis into 5000 slices of
		/// width yh and adding each slice's wetted cross-section times yh.
		/// </summary>
		private double get_lt_vol (double He)
		{
			double func = angle * Math.PI / 180;
			double dVolt = 0;
			int NumBaender = 5000;
			double xh = this.top.Height + centralHeight + this.bottom.Height;
			double yh = xh / NumBaender;
			for( int i=1; i<=NumBaender; i++ )
			{
				double dy = xh * i / NumBaender;
				// Liquid depth at this slice, shifted by the tilt relative to where the
				// cylindrical part starts; slices where it is zero or below add nothing.
				double hBand = (He - (dy - this.bottom.Height) * Math.Sin(func)) / Math.Cos(func);
				if (hBand > 0)
				{
					double hCurve;
					double dBandVol;
					if (dy < this.bottom.Height)
					{
						hCurve = this.bottom.GetRadius(this.bottom.Height - dy);
						// End slices have a smaller radius on the same axis, so depth is measured
						// from that circle's bottom: diameter 1000, depth 300 and end radius 400
						// give 400 − (500 − 300) = 200.
						dBandVol = this.bottom.GetArea(hCurve, hCurve-(innerDia/2-hBand));
					}
                    else if (dy > this.bottom.Height + centralHeight && this.top.Height > 0)
					{
						hCurve = this.top.GetRadius(dy - (this.bottom.Height + centralHeight));
						dBandVol = this.top.GetArea(hCurve, hCurve-(innerDia/2-hBand));
					}
					else
					{
						hCurve = innerDia/2;
						dBandVol = GetCircleArea(hCurve, hCurve-(innerDia/2-hBand));
					}
					dVolt += dBandVol * yh;
				}
			}
			return dVolt;
		}

		override public bool Validate()
		{
			// Checks do not stop early, so every problem is reported; &= does not short-circuit,
			// so both ends always run Validate and add their own messages.
			bool isOk = true;
			validationResult.Clear();
			if( InnerDia <= 0 )
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("InnerDia","Ungültiger Durchmesser"));
			}
			if( AbglHe_100 < 0 || innerDia - AbglHe_100 - AbglHe_0 <= 0)
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("AbglHe_100","Ungültiger Max Abgleich"));
			}
			if( AbglHe_0 < 0 || innerDia - AbglHe_100 - AbglHe_0 <= 0)
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("AbglHe_0","Ungültiger Max Abgleich"));
			}
			if (this.angle < 0 || this.angle > 20)
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("Angle","Ungültiger Winkel"));
			}
			isOk &= this.top.Validate(validationResult);
			isOk &= this.bottom.Validate(validationResult);
			valid=isOk;
			return isOk;
		}

		override public void ChangeValues(double dFactor)
		{
			// The ends take the scaled diameter on the next Initialize.
			this.innerDia		*= dFactor;
			this.wallThk		*= dFactor;
			this.centralHeight	*= dFactor;
		}
	}
}
