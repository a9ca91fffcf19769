using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// This is a round straight segment; its diameter is given as both x and y size.
	/// </summary>
	public class TankSegmentCylinder : TankSegment
	{
		double			diameter;

		public			TankSegmentCylinder()
		{
			Shape	= TankSegmentType.cylinder;
		}

		[XmlAttribute]
		public double Diameter
		{
			get { return diameter; }
			set { diameter = value; }
		}

		public override bool Validate ()
		{
			return (diameter > 0 && Height > 0);
		}

		public override void GetTopDimensions (ref double x, ref double y)
		{
			x = diameter;
			y = diameter;
		}

		public override void GetBottomDimensions (ref double x, ref double y)
		{
			x = diameter;
			y = diameter;
		}

		/// <summary>
		/// Top and bottom widths set the diameter; the y sizes do not apply.
		/// </summary>
		public override bool SetProperty (TankSegment.Properties p, string propVal)
		{
			double val;
			try
			{
				val = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(propVal);
			}
			catch
			{
				return false;
			}

			switch( p )
			{
				case TankSegment.Properties.Height:
					Height = val;
					break;
				case TankSegment.Properties.BottomWidth:
				case TankSegment.Properties.TopWidth:
					diameter = val;
					break;
			}
			return true;
		}

		public override double MaxWidth()
		{
			return diameter;
		}

		public override void ChangeSegmentSpecificValues(double dFactor)
		{
			this.diameter *= dFactor;
		}
	}

	/// <summary>
	/// This is a truncated cone between a bottom and a top diameter.
	/// </summary>
	public class TankSegmentCone : TankSegment
	{
		double			diameterBottom;
		double			diameterTop;

		public			TankSegmentCone()
		{
			Shape	= TankSegmentType.cone;
		}

		[XmlAttribute]
		public double DiameterBottom
		{
			get { return diameterBottom; }
			set { diameterBottom = value; }
		}

		[XmlAttribute]
		public double DiameterTop
		{
			get { return diameterTop; }
			set { diameterTop = value; }
		}

		/// <summary>
		/// One end may close to a point, but not both.
		/// </summary>
		public override bool Validate ()
		{
			return (diameterBottom >= 0 && diameterTop >= 0 && diameterBottom + diameterTop > 0 && Height > 0);
		}

		public override void GetTopDimensions (ref double x, ref double y)
		{
			x = diameterTop;
			y = diameterTop;
		}

		public override void GetBottomDimensions (ref double x, ref double y)
		{
			x = diameterBottom;
			y = diameterBottom;
		}

		public override bool SetProperty (TankSegment.Properties p, string propVal)
		{
			double val;
			try
			{
				val = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(propVal);
			}
			catch
			{
				return false;
			}

			switch( p )
			{
				case TankSegment.Properties.Height:
					Height = val;
					break;
				case TankSegment.Properties.BottomWidth:
					diameterBottom = val;
					break;
				case TankSegment.Properties.TopWidth:
					diameterTop = val;
					break;
			}
			return true;
		}

		public override double MaxWidth()
		{
			return Math.Max(diameterBottom,diameterTop);
		}

		public override void ChangeSegmentSpecificValues(double dFactor)
		{
			this.diameterBottom *= dFactor;
			this.diameterTop *= dFactor;
		}
	}

	/// <summary>
	/// This is a truncated rectangular pyramid between a bottom and a top rectangle.
	/// </summary>
	public class TankSegmentPyramid : TankSegment
	{
		double			xWidthBottom;
		double			yWidthBottom;
		double			xWidthTop;
		double			yWidthTop;

		public			TankSegmentPyramid()
		{
			Shape	= TankSegmentType.pyramid;
		}

		public			TankSegmentPyramid(double h, double xTop, double yTop, double xBottom, double yBottom)
		{
			Height			= h;
			xWidthTop		= xTop;
			yWidthTop		= yTop;
			xWidthBottom	= xBottom;
			yWidthBottom	= yBottom;
			Shape	= TankSegmentType.pyramid;
		}

		[XmlAttribute]
		public double XWidthBottom
		{
			get { return xWidthBottom; }
			set { xWidthBottom = value; }
		}

		[XmlAttribute]
		public double YWidthBottom
		{
			get { return yWidthBottom; }
			set { yWidthBottom = value; }
		}

		[XmlAttribute]
		public double XWidthTop
		{
			get { return xWidthTop; }
			set { xWidthTop = value; }
		}

		[XmlAttribute]
		public double YWidthTop
		{
			get { return yWidthTop; }
			set { yWidthTop = value; }
		}

		/// <summary>
		/// One end may close to a line or point, but not both.
		/// </summary>
		public override bool Validate ()
		{
			return (xWidthBottom >= 0 && yWidthBottom >= 0 && xWidthTop >= 0 && yWidthTop >= 0
				&& xWidthBottom * yWidthBottom + xWidthTop * yWidthTop > 0 && Height > 0);
		}

		public override void GetTopDimensions (ref double x, ref double y)
		{
			x = xWidthTop;
			y = yWidthTop;
		}

		public override void GetBottomDimensions (ref double x, ref double y)
		{
			x = xWidthBottom;
			y = yWidthBottom;
		}

		public override bool SetProperty (TankSegment.Properties p, string propVal)
		{
			double val;
			try
			{
				val = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(propVal);
			}
			catch
			{
				return false;
			}

			switch( p )
			{
				case TankSegment.Properties.Height:
					Height = val;
					break;
				case TankSegment.Properties.BottomWidth:
					xWidthBottom = val;
					break;
				case TankSegment.Properties.BottomDepth:
					yWidthBottom = val;
					break;
				case TankSegment.Properties.TopWidth:
					xWidthTop = val;
					break;
				case TankSegment.Properties.TopDepth:
					yWidthTop = val;
					break;
			}
			return true;
		}

		public override double MaxWidth()
		{
			return Math.Max(Math.Max(xWidthBottom,yWidthBottom),Math.Max(xWidthTop,yWidthTop));
		}

		public override void ChangeSegmentSpecificValues(double dFactor)
		{
			this.xWidthBottom *= dFactor;
			this.yWidthBottom *= dFactor;
			this.xWidthTop *= dFactor;
			this.yWidthTop *= dFactor;
		}
	}

	/// <summary>
	/// Ordered segment list; index 0 is the top segment.
	/// </summary>
	[Serializable()]
	public class TankSegmentCollection : CollectionBase
	{
		public TankSegment this[int index]
		{
			get { return (TankSegment)List[index]; }
			set { List[index] = value; }
		}

		public int Add(TankSegment segment)
		{
			return List.Add(segment);
		}

		public void Insert(int index, TankSegment segment)
		{
			List.Insert(index, segment);
		}

		public void Remove(TankSegment segment)
		{
			List.Remove(segment);
		}

		/// <summary>
		/// Swaps the segment with the one above it (lower index); the top one stays.
		/// </summary>
		public void MoveUp(int index)
		{
			if (index > 0 && index < Count)
				swap(index, index - 1);
		}

		/// <summary>
		/// Swaps the segment with the one below it (higher index); the bottom one stays.
		/// </summary>
		public void MoveDown(int index)
		{
			if (index >= 0 && index < Count - 1)
				swap(index, index + 1);
		}

		private void swap(int a, int b)
		{
			object o = List[a];
			List[a] = List[b];
			List[b] = o;
		}
	}
}
