/*
 * A page that draws a five-bar signal meter. SetSignalValue stores the value and invalidates the
 * picture box, and the box's Paint handler redraws all five bars from that stored value.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class DiagPageSignal : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase
	{
		private int sv;
		private bool validValue;
		private System.Windows.Forms.PictureBox pictureBoxSignal;
		private System.ComponentModel.Container components = null;

		public DiagPageSignal()
		{
			InitializeComponent();
			minimalHeight = 114;
			sv = 0;
			validValue = true;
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
			this.pictureBoxSignal = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBoxSignal
			// 
			this.pictureBoxSignal.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.pictureBoxSignal.Location = new System.Drawing.Point(78, 24);
			this.pictureBoxSignal.Name = "pictureBoxSignal";
			this.pictureBoxSignal.Size = new System.Drawing.Size(102, 66);
			this.pictureBoxSignal.TabIndex = 0;
			this.pictureBoxSignal.TabStop = false;
			this.pictureBoxSignal.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxSignal_Paint);
			// 
			// DiagPageSignal
			// 
			this.Controls.Add(this.pictureBoxSignal);
			this.Name = "DiagPageSignal";
			this.Size = new System.Drawing.Size(288, 114);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The repaint happens at the picture box's next Paint, not inside this call.
		/// </summary>
		public void SetSignalValue(int sv, bool valid)
		{
			this.sv = sv;
			this.validValue = valid;
			pictureBoxSignal.Invalidate();
		}

		private void pictureBoxSignal_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// At the designer size of 102 by 66, each bar slot is 20 wide, each height step is 12,
			// and the baseline is at y 65.
			int width  = pictureBoxSignal.Width/5;
			int height = (pictureBoxSignal.Height-2)/5;
			int h = pictureBoxSignal.Height -1;
			Pen blackPen = new Pen(Color.Black);
			Brush brushBlack = new SolidBrush(Color.Black);
			
			g.Clear(Color.FromArgb(230, 230, 230));
			int[] levels = new int[] {0,20,40,60,80};

			//Balken
			for(int i=0;i<5;i++)
			{
				// Bar i is filled when the value exceeds 20*i. A value of 50 fills three bars, 0
				// fills none, and 81 or more fills all five.
				if(sv>levels[i])
				{
					// Bar i is (i+1) steps tall and 4 pixels narrower than its slot, which leaves
					// a gap between bars.
					g.DrawRectangle(blackPen, i*width, h-(i+1)*height, width-4, (i+1)*height);
					g.FillRectangle(brushBlack, i*width, h-(i+1)*height, width-4, (i+1)*height);
				}
				else
				{
					g.DrawRectangle(blackPen, i*width, h-(i+1)*height, width-4, (i+1)*height);
				}
			}
		}
	}
}
