/*
 * A panel that paints its own background as a light grey box with rounded corners and a grey
 * outline, on white. OnPaintBackground fills two overlapping rectangles that together leave out
 * the four corner squares. It then draws a bitmap from the embedded resources into each of those
 * corners and finally draws the four outline segments between them. The constructor that takes a
 * container adds the panel to it, which lets that container dispose the panel.
 */
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// Something similar like a containing element for Controls.
	/// </summary>
	public class PanelRb : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose together with everything added to
		/// it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region constructors

		/// <summary>Public constructor</summary>
		public PanelRb(System.ComponentModel.IContainer container)
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			container.Add(this);
			// container.Add above runs before initialisation, so the container owns the panel from
			// the start.
			InitializeComponent();
		}

		/// <summary>Public constructor</summary>
		public PanelRb()
		{
			InitializeComponent();
		}

		#endregion

		#region Dispose

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion

		#region Background Paint routine 
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			Graphics g = pevent.Graphics;

			// The radius is both how far the fills are inset and the size at which each corner
			// bitmap is drawn.
			int radius = 8;
			int left = 0;
			int top = 0;
			// Right and bottom are the last pixel coordinates, so the outline stays inside the
			// client area; for example, a 100 by 50 panel gives right 99 and bottom 49, and the
			// first fill then spans x 8 to 91 over the full height.
			int right = this.Width - 1;
			int bottom = this.Height - 1;
			// Resource names are built from this prefix plus the corner file name.
			string identString = "ExListControl";

			Brush myBrush = new SolidBrush(Color.FromArgb(230, 230, 230));
			int grey = 192;
			Pen myPen = new Pen(Color.FromArgb(grey, grey, grey));

			// clear background to white
			g.Clear(Color.White);

			// left rectangle
			g.FillRectangle(myBrush, left + radius, top, right - left - 2*radius, bottom - top);
			// top rectangle
			g.FillRectangle(myBrush, left, top + radius, right - left, bottom - top - 2*radius);

			// corners
			using (System.IO.Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(identString + ".corner-l-t-1.bmp"))
			using (Bitmap myCorner = new Bitmap(myStream))
			{
				// Each corner bitmap is scaled to radius by radius at its corner position.
				g.DrawImage(myCorner, left, top, radius, radius);
			}
			using (System.IO.Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(identString + ".corner-r-t-1.bmp"))
			using (Bitmap myCorner = new Bitmap(myStream))
			{
				g.DrawImage(myCorner, right - radius, top, radius, radius);
			}
			using (System.IO.Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(identString + ".corner-l-b-1.bmp"))
			using (Bitmap myCorner = new Bitmap(myStream))
			{
				g.DrawImage(myCorner, left, bottom - radius, radius, radius);
			}
			using (System.IO.Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(identString + ".corner-r-b-1.bmp"))
			using (Bitmap myCorner = new Bitmap(myStream))
			{
				g.DrawImage(myCorner, right - radius, bottom - radius, radius, radius);
			}

			// outer rectangle
			g.DrawLine(myPen, left + radius, top, right - radius, top);
			// Right edge, then bottom edge drawn from right to left.
			g.DrawLine(myPen, right, top + radius, right, bottom - radius);
			g.DrawLine(myPen, right - radius, bottom, left + radius, bottom);
			// Left edge runs up to y = radius, which equals top + radius because top is 0.
			g.DrawLine(myPen, left, bottom - radius, left, radius);
		}

		#endregion
	}
}
