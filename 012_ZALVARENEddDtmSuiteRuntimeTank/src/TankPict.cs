using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public class TankPict
	{
		private TankDefinitionBase tank;
		private int maxWidth;
		private int maxHeight;

		private double scale;

		private Color highlightColor;
		private bool hiResolution;
		private string text100Percent;

		public TankPict(TankDefinitionBase tank, int maxWidth, int maxHeight)
		{
			this.tank = tank;
			this.maxWidth = maxWidth;
			this.maxHeight = maxHeight;
			this.highlightColor=Color.FromArgb(255, 255, 192);
			this.hiResolution=false;
			this.text100Percent="";
		}

		public Color HighlightColor
		{
			get{return highlightColor;}
			set{highlightColor=value;}
		}

		public bool HiResolution
		{
			get{return hiResolution;}
			set{hiResolution=value;}
		}

		public string Text100Percent
		{
			get{return text100Percent;}
			set{text100Percent=value;}
		}

		/// <summary>
		/// Builds the outline of one end cap, centred on x = 0, with its joint edge at y = 0 and
		/// the cap growing toward +y. The scaled height goes out through h, which stays unchanged
		/// for flat and for unlisted types. Those types return an empty path.
		/// </summary>
		private GraphicsPath getCap(TankEnd cap, ref int h)
		{
			GraphicsPath gp = new GraphicsPath();
			Point[] p;
			int d = 0;
			int x,y;
			double z;
			Matrix t;
			switch(cap.Bodentyp)
			{
				case TankEnd.CapType.kloepper:
				case TankEnd.CapType.korbbogen:
				case TankEnd.CapType.DIN6608:
				case TankEnd.CapType.dish:
					// Sizes are scaled and then truncated to whole pixels, for example 1000 * 0.15
					// = 150.
					d = (int)((cap as TankEndRounded).InnerDia*scale);
					h = (int)((cap as TankEndRounded).Height*scale);
					if((h>0)&&(d>1))
						gp.AddArc(-d/2, -h, d, 2*h, 0, 180);
					break;
				case TankEnd.CapType.flat:
					break;
				case TankEnd.CapType.conical:
					int d1, d2; d1 = (int)((cap as TankEndCone).InnerDia*scale);
					d2 = (int)((cap as TankEndCone).EndDia*scale);
					h = (int)((cap as TankEndCone).Height*scale);
					p = new Point[]{new Point(-d1/2,0), 
									   new Point(d1/2,0), 
									   new Point(d2/2,h),
									   new Point(-d2/2,h)};
					gp.AddPolygon(p);
					break;
				case TankEnd.CapType.spherical:
					d = (int)((cap as TankEndSpheric).InnerDia*scale);
					h = (int)((cap as TankEndSpheric).Height*scale);
					y = (int)((cap as TankEndSpheric).R*scale);
					// z is half the arc angle in degrees. For example, d = 120, R = 100 and h = 20
					// give atan2(60, 80) = 36.87.
					z = Math.Atan2((double)(d/2), (double)(y-h))*180/Math.PI;
					if((h>0)&&(d>1)&&(y>0))
						gp.AddArc(-y, -y, 2*y, 2*y, 90-(float)z, (float)(z*2));
					// Shifting by h - R moves the sphere's lowest point to y = h.
					t = new Matrix();
					t.Translate(0,(float)(h-y));
					gp.Transform(t);
					break;
				case TankEnd.CapType.slope:
					d = (int)((cap as TankEndSlope).InnerDia*scale);
					h = (int)((cap as TankEndSlope).Height*scale);
					// A right triangle that slopes down toward the +x side only.
					p = new Point[]{new Point(-d/2,0), 
									   new Point(d/2,0), 
									   new Point(d/2,h)
								   				   };
					gp.AddPolygon(p);
					break;
			}
			return gp;
		}


	}
}
