/*
 * Holds what every tank shape shares: the AbglHe_0/AbglHe_100 heights, overall size, volumes, a
 * unit, validation messages and a 33-point curve. Derived shapes implement Validate, Calculate and
 * ChangeValues; the Validate implementations shown fill validationResult and valid. Setting Unit
 * rescales the shape's dimensions through ChangeValues, using a factor from the HART unit table.
 * GetCircleArea supplies the circular-segment area that TankDefinitionLy integrates.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	[Serializable()]
	[XmlInclude(typeof(TankDefinitionSt))]
	[XmlInclude(typeof(TankDefinitionLy))]
	[XmlInclude(typeof(TankDefinitionSegment))]
	[XmlInclude(typeof(TankDefinitionSphere))]
	public abstract class TankDefinitionBase : LinCurveDefinition
	{
		protected TankDefinitionBase.TankTypes	tankType;

		protected bool				valid;
		protected ArrayList			validationResult;

		protected string			unit;
		protected double			hTotal;
		protected double			wTotal;
		protected double			abglHe_0;
		protected double			abglHe_100;
		protected double			abglHeGrayed_0;
		protected double			abglHeGrayed_100;
		protected double			volTotal;
		protected double			vol_0;
		protected double			vol_100;
		/// <summary>
		/// Count of filled curve points, set by a derived Calculate (33 for the lying tank).
		/// </summary>
		protected int				np;
		protected double[]			xp;
		protected double[]			yp;

		public TankDefinitionBase()
		{
			this.TypeId = this.ToString();
			this.tankType = TankTypes.Undefined;
			this.valid				= true;
			this.validationResult = new ArrayList();
			abglHe_0				= 0;
			abglHe_100				= 0;
			abglHeGrayed_0			= 0;
			abglHeGrayed_100		= 0;

			// 33 slots: index 0 for the origin plus 32 steps up to 100 %.
			this.xp = new double[33];
			this.yp = new double[33];

		}

		public enum TankTypes
		{
			Undefined,
			TankCylSt,
			TankCylLy,
			TankSphere,
			TankUserDef
		};

		[XmlAttribute]
		public bool Valid
		{
			get
			{
				return this.valid;
			}
		}

		[XmlAttribute]
		public double AbglHe_0
		{
			
			set
			{
				this.abglHe_0 = value;
			}
			get
			{
				return this.abglHe_0;
			}
			
		}

		[XmlAttribute]
		public double AbglHe_100
		{
			
			set
			{
				this.abglHe_100 = value;
			}
			get
			{
				return this.abglHe_100;
			}
			
		}

		[XmlAttribute]
		public double AbglHeGrayed_0
		{
			
			set
			{
				this.abglHeGrayed_0 = value;
			}
			get
			{
				return this.abglHeGrayed_0;
			}
			
		}

		[XmlAttributeAttribute]

		public double AbglHeGrayed_100
		{
			
			set
			{
				this.abglHeGrayed_100 = value;
			}
			get
			{
				return this.abglHeGrayed_100;
			}
			
		}

		public double HTotal
		{
			get
			{
				return this.hTotal;
			}
		}

		public double WTotal
		{
			get
			{
				return this.wTotal;
			}
		}

		public double Vol_0
		{
			get
			{
				return this.vol_0;
			}
		}

		public double Vol_100
		{
			get
			{
				return this.vol_100;
			}
		}

		[XmlIgnore]
		public override double[] Xp
		{
			set
			{
				this.xp = value;
			}
			get
			{
				return this.xp;
			}
		}

		[XmlIgnore]
		public override double[] Yp
		{
			set
			{
				this.yp = value;
			}
			get
			{
				return this.yp;
			}

		}

		[XmlIgnore]
		public override int Np
		{
			get
			{
				return this.np;
			}
		}
		
		[XmlAttribute]
		public string Unit
		{
			get
			{
				return unit;
			}
			set
			{
				// Conversion runs only when the value changes. An empty or null current unit
				// counts as unit number 49, so the first assignment, for instance while reading
				// XML, also rescales the dimensions. The new unit is stored after ChangeValues.
				if( this.unit != value )
				{
					UnitList unitList = new UnitList("HART");
					int iFromUnitNo = 49;
					if (this.unit != null && this.unit != "")
						iFromUnitNo = unitList.UnitNo(this.unit);
					int iToUnitNo = unitList.UnitNo(value);
					double factor=unitList.ConvertUnit(1,iFromUnitNo,iToUnitNo);
					this.ChangeValues(factor);
				}

				this.unit = value;
			}
		}

		public TankDefinitionBase.TankTypes TankType
		{
			get
			{
				return tankType;
			}
		}

		public ArrayList ValidationResult
		{
			get
			{
				return validationResult;
			}
		}

		public abstract bool Calculate();

		public abstract bool Validate();

		public abstract void ChangeValues(double dFactor);

		/// <summary>
		/// Returns the first message whose ValueId matches, or null.
		/// </summary>
		public ErrorMessage GetError(string id)
		{
			foreach (ErrorMessage e in validationResult)
			{
				if (e.ValueId == id)
				{
					return e;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the area of the part of a circle of radius r that lies below height hx above its
		/// lowest point. Example: r = 1 and hx = 0.5 give chord 1.732, theta = 4·atan(0.577) ≈
		/// 2.094 and area (2.094 − 0.866) / 2 ≈ 0.614.
		/// </summary>
		public static double GetCircleArea(double r, double hx)
		{
			double GetCircleArea;

			double Kreis = Math.PI * r * r;

			if (hx <= 0)
			{
				return 0;
			}
			else if (r == hx)
			{
				GetCircleArea = Kreis / 2;
			}
			else if (hx >= 2 * r)
			{
				GetCircleArea =  Kreis;
			}
			else
			{
				int iflag;
				double theta;
				// Above the centre, the segment of height 2r − hx is computed and then subtracted
				// from the full circle.
				if (hx > r)
				{
					hx = 2 * r - hx;
					iflag = -1;
				}
				else
				{
					iflag = 1;
				}
				double sqr = 2 * Math.Sqrt(2 * hx * r - hx * hx);
				// For hx below r, tan(theta/4) equals hx over half the chord, so this gives the
				// segment's central angle.
				theta = Math.Atan(2 * hx / sqr) * 4;
				GetCircleArea = r * r * (theta - Math.Sin(theta)) / 2;

				if (iflag == -1)
				{
					GetCircleArea = Kreis - GetCircleArea;
				}
			}
			return GetCircleArea;
		}


	}
}
