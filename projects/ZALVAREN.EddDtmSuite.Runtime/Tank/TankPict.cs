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

		/// <summary>
		/// Draws the tank outline (segments or body with its end caps) into a bitmap of the maximum
		/// size. The part named by highlight ("top", "bottom", "center", a segment name, or
		/// "adjustment" for the band between the adjustment heights) is filled with the highlight
		/// colour.
		/// </summary>
		public Bitmap GetBitmap(string highlight)
		{
			Bitmap bmp = new Bitmap(Math.Max(maxWidth, 1), Math.Max(maxHeight, 1));
			int margin = 4;
			double w = tank.WTotal, ht = tank.HTotal;
			scale = (w > 0 && ht > 0) ? Math.Min((maxWidth - 2*margin) / w, (maxHeight - 2*margin) / ht) : 0;
			if (hiResolution)
				scale *= 4;
			// Each part is built in pixels around x = 0 with the tank floor at y = 0, growing up (-y).
			System.Collections.Generic.List<GraphicsPath> parts = new System.Collections.Generic.List<GraphicsPath>();
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			int hb = 0, ht2 = 0;
			if (tank is TankDefinitionSt)
			{
				TankDefinitionSt st = (TankDefinitionSt)tank;
				GraphicsPath bottom = getCap(st.bottom, ref hb), top = getCap(st.top, ref ht2);
				int d = (int)(st.InnerDia*scale), hc = (int)(st.CentralHeight*scale);
				bottom.Transform(new Matrix(1, 0, 0, 1, 0, -hb));
				top.Transform(new Matrix(1, 0, 0, -1, 0, -hb - hc));
				GraphicsPath center = new GraphicsPath();
				center.AddRectangle(new Rectangle(-d/2, -hb - hc, d, hc));
				parts.AddRange(new GraphicsPath[] { bottom, center, top });
				names.AddRange(new string[] { "bottom", "center", "top" });
			}
			else if (tank is TankDefinitionLy)
			{
				TankDefinitionLy ly = (TankDefinitionLy)tank;
				GraphicsPath bottom = getCap(ly.bottom, ref hb), top = getCap(ly.top, ref ht2);
				int d = (int)(ly.InnerDia*scale), hc = (int)(ly.CentralHeight*scale);
				// The caps are turned to point left (bottom) and right (top) of the lying body.
				bottom.Transform(new Matrix(0, 1, -1, 0, -hc/2, -d/2));
				top.Transform(new Matrix(0, 1, 1, 0, hc/2, -d/2));
				GraphicsPath center = new GraphicsPath();
				center.AddRectangle(new Rectangle(-hc/2, -d, hc, d));
				parts.AddRange(new GraphicsPath[] { bottom, center, top });
				names.AddRange(new string[] { "bottom", "center", "top" });
				Matrix tilt = new Matrix();
				tilt.RotateAt((float)-ly.Angle, new PointF(0, -d/2));
				foreach (GraphicsPath gp in parts)
					gp.Transform(tilt);
			}
			else if (tank is TankDefinitionSphere)
			{
				int d = (int)(((TankDefinitionSphere)tank).InnerDia*scale);
				GraphicsPath center = new GraphicsPath();
				center.AddEllipse(-d/2, -d, d, d);
				parts.Add(center);
				names.Add("center");
			}
			else if (tank is TankDefinitionSegment)
			{
				foreach (TankSegment seg in ((TankDefinitionSegment)tank).Items)
				{
					double xb = 0, yb = 0, xt = 0, yt = 0;
					seg.GetBottomDimensions(ref xb, ref yb);
					seg.GetTopDimensions(ref xt, ref yt);
					float y0 = (float)(-seg.Habs*scale), y1 = (float)(-(seg.Habs + seg.Height)*scale);
					GraphicsPath gp = new GraphicsPath();
					gp.AddPolygon(new PointF[] { new PointF((float)(-xb*scale/2), y0), new PointF((float)(xb*scale/2), y0),
						new PointF((float)(xt*scale/2), y1), new PointF((float)(-xt*scale/2), y1) });
					parts.Add(gp);
					names.Add(seg.Name);
				}
			}
			// Fit the outline into the bitmap (a tilted tank may need to shrink) and centre it.
			RectangleF bounds = RectangleF.Empty;
			foreach (GraphicsPath gp in parts)
				bounds = bounds.IsEmpty ? gp.GetBounds() : RectangleF.Union(bounds, gp.GetBounds());
			float f = 1;
			if (bounds.Width > 0 && bounds.Height > 0)
				f = Math.Min((maxWidth - 2*margin) / bounds.Width, (maxHeight - 2*margin) / bounds.Height);
			Matrix fit = new Matrix();
			fit.Translate(maxWidth/2f, maxHeight/2f);
			fit.Scale(f, f);
			fit.Translate(-(bounds.Left + bounds.Width/2), -(bounds.Top + bounds.Height/2));
			foreach (GraphicsPath gp in parts)
				gp.Transform(fit);
			using (Graphics g = Graphics.FromImage(bmp))
			using (Brush hl = new SolidBrush(highlightColor))
			{
				g.Clear(Color.White);
				if (hiResolution)
					g.SmoothingMode = SmoothingMode.AntiAlias;
				float floor = maxHeight/2f + bounds.Height*f/2, px = (float)(scale*f);
				for (int i = 0; i < parts.Count; i++)
					if (highlight != null && highlight == names[i])
						g.FillPath(hl, parts[i]);
				if (highlight == "adjustment")
				{
					// The band between the adjustment heights, clipped to the tank outline.
					float y0 = floor - (float)(tank.AbglHe_0*px), y100 = floor - (float)((tank.HTotal - tank.AbglHe_100)*px);
					using (Region inside = new Region(RectangleF.Empty))
					{
						foreach (GraphicsPath gp in parts)
							inside.Union(gp);
						inside.Intersect(new RectangleF(0, y100, maxWidth, y0 - y100));
						g.FillRegion(hl, inside);
					}
					g.DrawLine(Pens.Red, 0, y0, maxWidth, y0);
					g.DrawLine(Pens.Red, 0, y100, maxWidth, y100);
					if (text100Percent != "")
						g.DrawString(text100Percent, SystemFonts.DefaultFont, Brushes.Black, 0, y100 - SystemFonts.DefaultFont.Height);
				}
				foreach (GraphicsPath gp in parts)
					g.DrawPath(Pens.Black, gp);
			}
			return bmp;
		}


	}
}
