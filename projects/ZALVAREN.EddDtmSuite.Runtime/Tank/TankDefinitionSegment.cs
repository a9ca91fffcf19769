/*
 * Describes a user-defined tank as a vertical stack of segments, with Items[0] at the top and the
 * last item at the bottom. Initialize validates each segment, then gives each one its absolute
 * start height by adding heights from the bottom up, and records the overall height and widest
 * width. InsertSegment adds a segment and can size it to fit its neighbours. TankSegment is the
 * base of the segment shapes, and TankSegmentBox is a prism whose top and bottom share one width
 * and depth.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	[Serializable()]
	public partial class TankDefinitionSegment : TankDefinitionBase
	{
		/// <summary>
		/// Each attribute lets the serializer write and read that subclass as an element of the
		/// collection.
		/// </summary>
		[XmlArrayItemAttribute(typeof(TankSegmentBox))]
		[XmlArrayItemAttribute(typeof(TankSegmentPyramid))]
		[XmlArrayItemAttribute(typeof(TankSegmentCone))]
		[XmlArrayItemAttribute(typeof(TankSegmentCylinder))]
		public TankSegmentCollection Items;

		public TankDefinitionSegment()
		{
			Items = new TankSegmentCollection();
			tankType = TankTypes.TankUserDef;
		}

		override public void Initialize()
		{
			Validate();
			if(valid)
			{
				double H = 0;
				double W = 0;
				// The loop runs from the last item upward, so Habs is the height of everything
				// below: heights 1, 2, 3 for items 0..2 give Habs 5, 3, 0 and hTotal 6.
				for (int i=Items.Count-1; i>=0; i--)
				{
					Items[i].Habs = H;
					H += Items[i].Height;
					if( Items[i].MaxWidth() > W )
						W = Items[i].MaxWidth();
				}
				hTotal = H;
				wTotal = W;
			}
		}

		override public bool Validate()
		{
			bool isOk = true;
			validationResult.Clear();

			for (int i=0; i<Items.Count; i++)
			{
				if( !Items[i].Validate() )
				{
					// Error ids are Segment plus the index, so the third segment's message is
					// found with the id Segment 2.
					validationResult.Add(new ErrorMessage("Segment "+i.ToString(),"Ungültig"));
					isOk = false;
				}
			}
			valid=isOk;
			return isOk;
		}

		public void InsertSegment (TankSegment newSeg, int index, bool autoInitialize)
		{
			// An index at or past the end appends the segment and takes the index Add returns,
			// which the neighbour lookup below uses.
			if (index >= this.Items.Count)
				index = this.Items.Add(newSeg);
			else
				this.Items.Insert(index, newSeg);

			if (autoInitialize)
			{
				int indexUpper,indexLower;
				double x = 0;
				double y = 0;
				double xPrev = 0;
				double yPrev = 0;
				double h = 0;
				// The upper neighbour has the lower index, because lower indexes lie higher in the
				// stack.
				indexUpper = index-1;
				indexLower = index+1;
				if (indexUpper >= 0)
				{
					TankSegment upper = this.Items[indexUpper];
					h = upper.Height;
					// x and y take the upper neighbour's bottom size and also seed xPrev and
					// yPrev; the lower neighbour then overwrites xPrev and yPrev with its top size
					// and fills x and y only where they are still zero.
					upper.GetBottomDimensions(ref x, ref y);
					xPrev = x;
					yPrev = y;
				}
				if (indexLower < this.Items.Count)
				{
					TankSegment lower = this.Items[indexLower];
					// Height comes from the lower neighbour if there is one, else from the upper
					// one, and stays 0 with no neighbours.
					h = lower.Height;
					lower.GetTopDimensions(ref xPrev, ref yPrev);
					if (x == 0) 
						x = xPrev;
					if (y == 0) 
						y = yPrev;
				}

				newSeg.Height = h;

				if (newSeg is TankSegmentBox)
				{
					((TankSegmentBox)newSeg).XWidth = x;
					((TankSegmentBox)newSeg).YWidth = y;
				}
				// Tapered shapes take the upper neighbour's size at the top and the lower one's at
				// the bottom: an upper box 2×3 over a lower box 4×5 gives a pyramid 2×3 at the top
				// and 4×5 at the bottom.
				if (newSeg is TankSegmentCone)
				{
					((TankSegmentCone)newSeg).DiameterBottom = xPrev;
					((TankSegmentCone)newSeg).DiameterTop = x;
				}
				if (newSeg is TankSegmentCylinder)
				{
					((TankSegmentCylinder)newSeg).Diameter = x;
				}
				if (newSeg is TankSegmentPyramid)
				{
					((TankSegmentPyramid)newSeg).XWidthBottom = xPrev;
					((TankSegmentPyramid)newSeg).YWidthBottom = yPrev;
					((TankSegmentPyramid)newSeg).XWidthTop = x;
					((TankSegmentPyramid)newSeg).YWidthTop = y;
				}
			}
		}

		override public void ChangeValues(double dFactor)
		{
			foreach (TankSegment segment in this.Items)
			{
				segment.ChangeValues(dFactor);
			}
		}
	}

	[Serializable()]
	public abstract class TankSegment
	{
		public					TankSegment()
		{
			// Every segment starts as box with zero height and an empty name; the subclasses shown
			// set Shape themselves.
			shape				= TankSegmentType.box;
			height			= 0;
			name				= "";
		}

		[XmlAttribute]
		public string			Name
		{
			get { return name; }
			set	{ name = value; }
		}

		[XmlAttribute]
		public TankSegmentType Shape
		{
			get { return this.shape; }
			set	{ shape = value; }
		}

		[XmlAttribute]
		public double			Height
		{
			get { return height; }
			set	{ height = value; }
		}

		[XmlAttribute]
		public double			Habs
		{
			get { return habs; }
			set	{ habs = value; }
		}

		[XmlAttribute]
		public double			H0
		{
			get { return h0; }
			set	{ h0 = value; }
		}

		[XmlAttribute]
		public double			H100
		{
			get { return h100; }
			set	{ h100 = value; }
		}

		[XmlAttribute]
		public int						Npts
		{
			get
			{
				return npts;
			}
			set
			{
				npts = value;
			}
		}

		[XmlAttribute]
		public bool						InRange
		{
			get
			{
				return inRange;
			}
			set
			{
				inRange = value;
			}
		}

		public enum TankSegmentType : int 
		{ 
			box, 
			pyramid, 
			cylinder, 
			cone 
		}; 

		public enum Properties : int 
		{ 
			Height, 
			TopWidth, 
			TopDepth, 
			BottomWidth, 
			BottomDepth 
		}; 

		public abstract				void GetTopDimensions (ref double x, ref double y);
		public abstract				void GetBottomDimensions (ref double x, ref double y);
		public abstract				bool SetProperty (TankSegment.Properties p, string propVal);
		public abstract				double MaxWidth();
		public abstract				bool Validate ();

		TankSegmentType				shape;
		double						height;
		string						name;
		double						h0;
		double						h100;
		int							npts;
		double						habs;
		bool						inRange;

		public void ChangeValues(double dFactor)
		{
			// Scales the shared heights, then lets the subclass scale its own sizes;
			// TankDefinitionSegment.ChangeValues calls this for each segment when the tank's Unit
			// changes.
			this.h0		*= dFactor;
			this.h100	*= dFactor;
			this.height *= dFactor;
			this.habs	*= dFactor;
			this.ChangeSegmentSpecificValues(dFactor);
		}

		public abstract void ChangeSegmentSpecificValues(double dFactor);

	}

	public class TankSegmentBox : TankSegment
	{
		double			xWidth;
		double			yWidth;

		public			TankSegmentBox()
		{
			Shape	= TankSegmentType.box;
		}

		public			TankSegmentBox(double h, double x, double y)
		{
			Height	= h;
			xWidth	= x;
			yWidth	= y;
			Shape	= TankSegmentType.box;
		}

		[XmlAttribute]
		public double XWidth
		{
			get
			{
				return xWidth;
			}
			set
			{
				xWidth = value;
			}
		}

		[XmlAttribute]
		public double YWidth
		{
			get
			{
				return this.yWidth;
			}
			set
			{
				this.yWidth = value;
			}
		}

		public override bool Validate ()
		{
			// A box is valid only when all three sizes are positive.
			return (yWidth > 0 && xWidth > 0 && Height > 0);
		}

		public override void GetTopDimensions (ref double x, ref double y)
		{
			x = xWidth;
			y = yWidth;
		}

		public override void GetBottomDimensions (ref double x, ref double y)
		{
			x = xWidth;
			y = yWidth;
		}

		public override bool SetProperty (TankSegment.Properties p, string propVal)
		{
			double val;
			// Returns false only when the text cannot be parsed. Top and bottom properties set the
			// same fields because a box has one cross-section, and an unlisted property still
			// returns true.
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
					xWidth = val;
					break;
				case TankSegment.Properties.BottomDepth:
					yWidth = val;
					break;
				case TankSegment.Properties.TopWidth:
					xWidth = val;
					break;
				case TankSegment.Properties.TopDepth:
					yWidth = val;
					break;
			}
			return true;
		}

		public override double MaxWidth()
		{
			return Math.Max(xWidth,yWidth);
		}

		public override void ChangeSegmentSpecificValues(double dFactor)
		{
			this.xWidth *= dFactor;
			this.yWidth *= dFactor;
		}

	}

}
