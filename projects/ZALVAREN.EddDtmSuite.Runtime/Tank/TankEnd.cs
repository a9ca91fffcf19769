using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// End cap of a cylindrical tank. Distances x are measured from the joint with the cylinder
	/// (x = 0, radius InnerDia/2) outward to the tip of the cap (x = Height).
	/// </summary>
	[Serializable()]
	public abstract class TankEnd
	{
		protected double			height;
		protected double			innerDia;
		protected TankEnd.CapType	bodentyp;

		/// <summary>
		/// The values are the ids of the cap list in the editor (TankEditCap).
		/// </summary>
		public enum CapType
		{
			kloepper,
			korbbogen,
			flat,
			dish,
			spherical,
			conical,
			slope,
			DIN6608
		};

		[XmlAttribute]
		public double Height
		{
			get { return height; }
			set { height = value; }
		}

		[XmlAttribute]
		public double InnerDia
		{
			get { return innerDia; }
			set { innerDia = value; }
		}

		public TankEnd.CapType Bodentyp
		{
			get { return bodentyp; }
		}

		/// <summary>
		/// Derives the sizes that follow from the inner diameter.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Radius of the cross-section at distance x from the joint.
		/// </summary>
		public virtual double GetRadius(double x)
		{
			return innerDia / 2;
		}

		/// <summary>
		/// Filled area of a cross-section of radius r, perpendicular to the tank axis, filled to h
		/// (lying tank).
		/// </summary>
		public virtual double GetArea(double r, double h)
		{
			return TankDefinitionBase.GetCircleArea(r, h);
		}

		/// <summary>
		/// Horizontal area inside the cap at distance x from the joint (standing tank).
		/// </summary>
		public virtual double GetSectionArea(double x)
		{
			double r = GetRadius(x);
			return Math.PI * r * r;
		}

		/// <summary>
		/// Checks the cap's own sizes only; the inner diameter belongs to the tank, which hands it
		/// on in Initialize after validating.
		/// </summary>
		public virtual bool Validate(ArrayList result)
		{
			return true;
		}
	}

	/// <summary>
	/// Flat end: a plain cylinder piece of length Height (normally 0).
	/// </summary>
	[Serializable()]
	public class TankEndFlat : TankEnd
	{
		public TankEndFlat()
		{
			bodentyp = CapType.flat;
		}

		public override bool Validate(ArrayList result)
		{
			if (height < 0)
			{
				result.Add(new ErrorMessage("Height", "Ungültige Höhe"));
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Spherical segment of height Height over the inner diameter; Height = InnerDia/2 is a
	/// hemisphere.
	/// </summary>
	[Serializable()]
	public class TankEndSpheric : TankEnd
	{
		public TankEndSpheric()
		{
			bodentyp = CapType.spherical;
		}

		/// <summary>
		/// Radius of the sphere: R = (a² + h²) / 2h with a = InnerDia/2.
		/// </summary>
		public double R
		{
			get
			{
				double a = innerDia / 2;
				return height > 0 ? (a * a + height * height) / (2 * height) : 0;
			}
		}

		public override double GetRadius(double x)
		{
			// The sphere centre lies R - h inward from the joint.
			double r = R;
			double d = r - height + x;
			double q = r * r - d * d;
			return q > 0 ? Math.Sqrt(q) : 0;
		}

		public override bool Validate(ArrayList result)
		{
			if (height <= 0)
			{
				result.Add(new ErrorMessage("Height", "Ungültige Höhe"));
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Truncated cone from the inner diameter at the joint to EndDia at the tip.
	/// </summary>
	[Serializable()]
	public class TankEndCone : TankEnd
	{
		double endDia;

		public TankEndCone()
		{
			bodentyp = CapType.conical;
		}

		[XmlAttribute]
		public double EndDia
		{
			get { return endDia; }
			set { endDia = value; }
		}

		public override double GetRadius(double x)
		{
			if (height <= 0)
				return innerDia / 2;
			return innerDia / 2 - (innerDia - endDia) / 2 * x / height;
		}

		public override bool Validate(ArrayList result)
		{
			bool isOk = true;
			if (height <= 0)
			{
				result.Add(new ErrorMessage("Height", "Ungültige Höhe"));
				isOk = false;
			}
			if (endDia < 0)
			{
				result.Add(new ErrorMessage("EndDia", "Ungültiger Durchmesser"));
				isOk = false;
			}
			return isOk;
		}
	}

	/// <summary>
	/// Sloped floor of a standing tank: a plane falling by Height across the diameter.
	/// </summary>
	[Serializable()]
	public class TankEndSlope : TankEnd
	{
		public TankEndSlope()
		{
			bodentyp = CapType.slope;
		}

		/// <summary>
		/// At height y = Height - x above the lowest point the liquid covers a circle segment of
		/// width InnerDia * y / Height.
		/// </summary>
		public override double GetSectionArea(double x)
		{
			if (height <= 0)
				return base.GetSectionArea(x);
			double r = innerDia / 2;
			return TankDefinitionBase.GetCircleArea(r, 2 * r * (height - x) / height);
		}

		public override bool Validate(ArrayList result)
		{
			if (height <= 0)
			{
				result.Add(new ErrorMessage("Height", "Ungültige Höhe"));
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Torispherical dished end: a straight rim H1, a knuckle (torus) and a crown (sphere). The
	/// crown and knuckle radii are fractions of the outer diameter InnerDia + 2 * WallThk.
	/// Height is derived in Initialize.
	/// </summary>
	[Serializable()]
	public abstract class TankEndRounded : TankEnd
	{
		double h1;
		double wallThk;

		// inner crown radius, inner knuckle radius, distance of the knuckle centre from the axis,
		// axial position of the crown centre, end of the knuckle
		double rCrown;
		double rKnuckle;
		double rhoKnuckle;
		double zCrown;
		double zTransition;

		protected abstract double CrownFactor { get; }
		protected abstract double KnuckleFactor { get; }

		[XmlAttribute]
		public double H1
		{
			get { return h1; }
			set { h1 = value; }
		}

		[XmlAttribute]
		public double WallThk
		{
			get { return wallThk; }
			set { wallThk = value; }
		}

		public override void Initialize()
		{
			double da = innerDia + 2 * wallThk;
			rCrown = CrownFactor * da - wallThk;
			rKnuckle = KnuckleFactor * da - wallThk;
			rhoKnuckle = innerDia / 2 - rKnuckle;
			double q = (rCrown - rKnuckle) * (rCrown - rKnuckle) - rhoKnuckle * rhoKnuckle;
			if (innerDia <= 0 || rKnuckle <= 0 || q <= 0)
			{
				height = h1;
				zCrown = zTransition = 0;
				return;
			}
			// The crown centre lies on the axis inside the tank; crown and knuckle touch where
			// the line through both centres meets them.
			zCrown = -Math.Sqrt(q);
			zTransition = rKnuckle * -zCrown / (rCrown - rKnuckle);
			height = h1 + rCrown + zCrown;
		}

		public override double GetRadius(double x)
		{
			if (x <= h1)
				return innerDia / 2;
			double z = x - h1;
			double q;
			if (z <= zTransition)
			{
				q = rKnuckle * rKnuckle - z * z;
				return rhoKnuckle + (q > 0 ? Math.Sqrt(q) : 0);
			}
			q = rCrown * rCrown - (z - zCrown) * (z - zCrown);
			return q > 0 ? Math.Sqrt(q) : 0;
		}

		public override bool Validate(ArrayList result)
		{
			bool isOk = true;
			if (h1 < 0)
			{
				result.Add(new ErrorMessage("H1", "Ungültige Höhe"));
				isOk = false;
			}
			if (wallThk < 0)
			{
				result.Add(new ErrorMessage("WallThk", "Ungültige Wandstärke"));
				isOk = false;
			}
			return isOk;
		}
	}

	/// <summary>
	/// Klöpper end (DIN 28011): crown radius = outer diameter, knuckle radius = 0.1 outer diameter.
	/// </summary>
	[Serializable()]
	public class TankEndKloepper : TankEndRounded
	{
		public TankEndKloepper()
		{
			bodentyp = CapType.kloepper;
		}

		protected override double CrownFactor { get { return 1.0; } }
		protected override double KnuckleFactor { get { return 0.1; } }
	}

	/// <summary>
	/// Korbbogen end (DIN 28013): crown radius = 0.8, knuckle radius = 0.154 outer diameter.
	/// </summary>
	[Serializable()]
	public class TankEndKorbbogen : TankEndRounded
	{
		public TankEndKorbbogen()
		{
			bodentyp = CapType.korbbogen;
		}

		protected override double CrownFactor { get { return 0.8; } }
		protected override double KnuckleFactor { get { return 0.154; } }
	}

	/// <summary>
	/// Dished end of the DIN 6608 horizontal tanks, of Klöpper form.
	/// </summary>
	[Serializable()]
	public class TankEndDin6608 : TankEndRounded
	{
		public TankEndDin6608()
		{
			bodentyp = CapType.DIN6608;
		}

		protected override double CrownFactor { get { return 1.0; } }
		protected override double KnuckleFactor { get { return 0.1; } }
	}
}
