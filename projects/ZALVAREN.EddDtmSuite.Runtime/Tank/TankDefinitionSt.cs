using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// This is a standing cylinder with a bottom end, a central part of CentralHeight and a top
	/// end. Levels are measured from the lowest point of the bottom end.
	/// </summary>
	[Serializable()]
	[XmlInclude(typeof(TankEndKloepper))]
	[XmlInclude(typeof(TankEndFlat))]
	[XmlInclude(typeof(TankEndSlope))]
	[XmlInclude(typeof(TankEndSpheric))]
	[XmlInclude(typeof(TankEndRounded))]
	[XmlInclude(typeof(TankEndDin6608))]
	[XmlInclude(typeof(TankEndKorbbogen))]
	[XmlInclude(typeof(TankEndCone))]
	public class TankDefinitionSt : TankDefinitionBase
	{
		double innerDia;
		double wallThk;
		double centralHeight;

		public TankEnd bottom;
		public TankEnd top;

		public			TankDefinitionSt()
		{
			innerDia = 1000;
			centralHeight	= 1000;
			tankType = TankTypes.TankCylSt;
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

		/// <summary>
		/// As for the lying tank, derived sizes are set only when the geometry validates.
		/// </summary>
		override public void Initialize()
		{
			this.Validate();
			if( valid )
			{
				hTotal = bottom.Height + centralHeight + top.Height;
				wTotal = innerDia;
			}
		}

		public override bool Calculate()
		{
			Initialize();
			if( !valid )
				return false;
			double hInk = hTotal - AbglHe_100 - AbglHe_0;
			yp[0] = 0;
			xp[0] = 0;
			double OldVol = get_st_vol(abglHe_0);
			double dv = get_st_vol(abglHe_0 + hInk) - OldVol;
			// 32 equal level steps between the two adjustment heights, scaled to percent.
			for( int i=1; i<=32; i++ )
			{
				double He = abglHe_0 + (hInk * i / 32);
				xp[i] = (double)i / 32 * 100;
				yp[i] = (get_st_vol(He) - OldVol) / dv * 100;
			}
			xp[32] = 100;
			yp[32] = 100;
			this.vol_0 = 0;
			this.vol_100 = dv;
			np = 33;
			return true;
		}

		/// <summary>
		/// Integrates the horizontal sections from the lowest point up to He in 5000 bands,
		/// taking each band's area at its middle.
		/// </summary>
		private double get_st_vol (double He)
		{
			int NumBaender = 5000;
			double hb = bottom.Height;
			double dh = hTotal / NumBaender;
			double vol = 0;
			for( int i=0; i<NumBaender; i++ )
			{
				// The band holding the level counts only up to the level.
				double w = Math.Min(dh, He - dh * i);
				if (w <= 0)
					break;
				double y = dh * i + w / 2;
				double area;
				if (y < hb)
					area = bottom.GetSectionArea(hb - y);
				else if (y > hb + centralHeight)
					area = top.GetSectionArea(y - hb - centralHeight);
				else
					area = Math.PI * innerDia * innerDia / 4;
				vol += area * w;
			}
			return vol;
		}

		override public bool Validate()
		{
			bool isOk = true;
			validationResult.Clear();
			if( innerDia <= 0 )
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("InnerDia","Ungültiger Durchmesser"));
			}
			if( centralHeight < 0 )
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("CentralHeight","Ungültige Höhe"));
			}
			isOk &= this.top.Validate(validationResult);
			isOk &= this.bottom.Validate(validationResult);
			if( isOk )
			{
				// The end heights follow from the diameter, so they are derived before the
				// adjustment heights are checked against the total height.
				this.bottom.InnerDia = innerDia;
				this.bottom.Initialize();
				this.top.InnerDia = innerDia;
				this.top.Initialize();
				double h = bottom.Height + centralHeight + top.Height;
				if( AbglHe_100 < 0 || h - AbglHe_100 - AbglHe_0 <= 0)
				{
					isOk = false;
					validationResult.Add(new ErrorMessage("AbglHe_100","Ungültiger Max Abgleich"));
				}
				if( AbglHe_0 < 0 || h - AbglHe_100 - AbglHe_0 <= 0)
				{
					isOk = false;
					validationResult.Add(new ErrorMessage("AbglHe_0","Ungültiger Min Abgleich"));
				}
			}
			valid=isOk;
			return isOk;
		}

		override public void ChangeValues(double dFactor)
		{
			this.innerDia		*= dFactor;
			this.wallThk		*= dFactor;
			this.centralHeight	*= dFactor;
		}
	}
}
