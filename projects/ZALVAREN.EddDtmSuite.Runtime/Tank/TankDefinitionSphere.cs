/*
 * Builds a 33-point table mapping level to volume for a spherical tank, from its inner diameter.
 * Calculate first runs Initialize, which validates and sets the overall height and width. It then
 * samples the cap volume at 32 equal steps between the two adjustment points and scales both axes
 * to percent. It writes xp, yp, np, vol_0 and vol_100.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// This is a spherical tank. Levels are measured from its lowest point.
	/// </summary>
	[Serializable()]
	public class TankDefinitionSphere : TankDefinitionBase
	{
		double innerDia;

		public			TankDefinitionSphere()
		{
			innerDia = 1000;
			tankType = TankTypes.TankSphere;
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

		override public void Initialize()
		{
			this.Validate();
			if( valid )
			{
				hTotal = innerDia;
				wTotal = innerDia;
			}
		}

		public override bool Calculate()
		{
			Initialize();
			if( !valid )
				return false;
			// Measurable span between the 0 % point (AbglHe_0 above the bottom) and the 100 %
			// point (AbglHe_100 below the top); diameter 1000 with adjustments 50 and 100 gives
			// 850.
			double hInk = innerDia - AbglHe_100 - AbglHe_0;
			yp[0] = 0;
			xp[0] = 0;
			double OldVol = get_sp_vol(abglHe_0);
			double dv = get_sp_vol(abglHe_0 + hInk) - OldVol;
			for( int i=1; i<=32; i++ )
			{
				double He = abglHe_0 + (hInk * i / 32);
				xp[i] = (double)i / 32 * 100;
				// Volume above the 0 % point, as a percent of the span volume dv.
				yp[i] = (get_sp_vol(He) - OldVol) / dv * 100;
			}
			// Sets the end points to exactly 100 so rounding cannot leave them short.
			xp[32] = 100;
			yp[32] = 100;
			this.vol_0 = 0;
			// Span volume, in the cube of the diameter's unit.
			this.vol_100 = dv;
			np = 33;
			return true;
		}

		/// <summary>
		/// Volume of the spherical cap filled to He: π He² (3r - He) / 3.
		/// </summary>
		private double get_sp_vol (double He)
		{
			double r = innerDia / 2;
			// Clamping gives 0 below the bottom and the full sphere above the top; at He =
			// innerDia the formula yields 4/3 π r³.
			He = Math.Max(0, Math.Min(He, innerDia));
			return Math.PI * He * He * (3 * r - He) / 3;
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
			// Both adjustment checks also fail when the span is not positive, so a span that is
			// too small marks both values.
			if( AbglHe_100 < 0 || innerDia - AbglHe_100 - AbglHe_0 <= 0)
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("AbglHe_100","Ungültiger Max Abgleich"));
			}
			if( AbglHe_0 < 0 || innerDia - AbglHe_100 - AbglHe_0 <= 0)
			{
				isOk = false;
				validationResult.Add(new ErrorMessage("AbglHe_0","Ungültiger Min Abgleich"));
			}
			valid=isOk;
			return isOk;
		}

		override public void ChangeValues(double dFactor)
		{
			// Only the diameter is scaled; the adjustment heights stay as they are.
			this.innerDia		*= dFactor;
		}
	}
}
