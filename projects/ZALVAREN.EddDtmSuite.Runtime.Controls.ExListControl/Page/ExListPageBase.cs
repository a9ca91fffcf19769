/*
 * Base for the list's pages. It holds an ID and a minimal height that subclasses set, and it
 * paints a light grey panel with a thin grey border. The panel's corners come from embedded
 * bitmaps, except the top-left corner, which is a filled square. DrawInfo supplies two y positions
 * on the left edge, and when the first is above the second, the border between them is left open.
 * DrawInfo also chooses whether the bottom-left corner is rounded.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class ExListPageBase : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public ExListPageBase()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so white replaces the designer's WhiteSmoke.
			this.BackColor = System.Drawing.Color.White;
			minimalHeight = 0;
			showBottomCorner = false;
		}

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

		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Name = "ExListPageBase";
			this.Size = new System.Drawing.Size(288, 126);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExListPageBase_Paint);
		}
		#endregion

		public string ID
		{
			get
			{	return id;		}
			set
			{	id = value;		}
		}

		/// <summary>
		/// Only stores the values. They appear at the next repaint, which this method does not
		/// request.
		/// </summary>
		public void DrawInfo(int yH, int yL, bool showBottomCorner)
		{
			yConnectionH = yH;
			yConnectionL = yL;
			this.showBottomCorner = showBottomCorner;
		}

		public int MinimalHeight
		{
			get {	return minimalHeight;	}
		}

		private void ExListPageBase_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			//Farben und Pen
			int a = 192;
			Pen gPen = new Pen(Color.FromArgb(a,a,a));
			Brush sbWS = new SolidBrush(Color.FromArgb(230,230,230));


			//Rahmen neu zeichnen
			int x0 = 0;
			int y0 = 0;
			int x1 = ClientSize.Width-1;
			int y1 = Height-1;
			int round = 8;

			// Two overlapping rectangles cover the panel except its four 8-pixel corner squares.
			g.FillRectangle( sbWS, x0+round, y0, (x1-x0)-(2*round), (y1-y0) );
			g.FillRectangle( sbWS, x0,       y0+round, (x1-x0), (y1-y0)-(2*round) );
			g.FillRectangle( sbWS, x0, y0, 8, 8);
			Bitmap corner = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.corner-r-t-1.bmp"));
			g.DrawImage(corner,x1-8,y0,8,8);

			// The bottom-left corner is either a rounded bitmap or a plain filled square.
			if(showBottomCorner)
			{
				corner = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.corner-l-b-1.bmp"));
				g.DrawImage(corner, x0, y1-8,8,8);
			}
			else
			{
				g.FillRectangle( sbWS, x0, y1-8, 8, 8);
			}

			corner = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.corner-r-b-1.bmp"));
			g.DrawImage(corner, x1-8,y1-8,8,8);

			g.DrawLine( gPen, x0, y0, x1-round, y0 );
			g.DrawLine( gPen, x1, y0+round, x1, y1-round );
			// The bottom line stops 8 pixels short of the left edge only when the bottom-left
			// corner is rounded.
			g.DrawLine( gPen, x1-round, y1, x0+(showBottomCorner?round:0), y1 );
			// The left border is drawn as two segments: from the bottom up to yConnectionL, and
			// from the top down to yConnectionH. With height 126, yH 10 and yL 40, the left edge
			// has no line between 10 and 40.
			g.DrawLine( gPen, x0, y1-(showBottomCorner?round:0), x0, yConnectionL );
			g.DrawLine( gPen, x0, y0, x0, yConnectionH );
		}
		/// <summary>
		/// Set by subclasses and exposed through MinimalHeight; it starts at 0 here.
		/// </summary>
		protected int minimalHeight;
		private int yConnectionH;
		private int yConnectionL;
		private string id;
		private bool showBottomCorner;
	}
}
