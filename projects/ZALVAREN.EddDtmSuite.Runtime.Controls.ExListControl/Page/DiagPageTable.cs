/*
 * A page that shows labelled values in a SimpleTable addressed as Cell(column, row). Column 0
 * holds labels and column 1 holds the value-and-unit cells. InitTextTable sets up the table and
 * the page's minimal height, and SetValue fills rows. The table's Resize handler keeps the value
 * column 80 pixels wide and gives the label column the stored label width, or less when space runs
 * short.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class DiagPageTable : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase
	{
		protected int marginLeft = 10;
		private int marginTop  = 10;
		private int labelWidth = 200;
		private int labelHeight = 16;
		private int contentWidth = 80;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.SimpleTable simpleTable1;
		private System.ComponentModel.IContainer components = null;

		public DiagPageTable()
		{
			InitializeComponent();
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
			this.simpleTable1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.SimpleTable();
			this.SuspendLayout();
			// 
			// simpleTable1
			// 
			this.simpleTable1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.simpleTable1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
			this.simpleTable1.Location = new System.Drawing.Point(10, 10);
			this.simpleTable1.Name = "simpleTable1";
			this.simpleTable1.Size = new System.Drawing.Size(268, 106);
			this.simpleTable1.TabIndex = 0;
			this.simpleTable1.Resize += new System.EventHandler(this.simpleTable1_Resize);
			// 
			// DiagPageTable
			// 
			this.Controls.Add(this.simpleTable1);
			this.DockPadding.All = 10;
			this.Name = "DiagPageTable";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Call this before SetValue, since SetValue ignores rows outside the table set up here.
		/// The stored label width is later read by the resize handler.
		/// </summary>
		public void InitTextTable(int rows, int labelWidth, int labelHeight)
		{
			int y = marginTop;
			this.labelWidth = labelWidth;
			this.labelHeight = labelHeight;

			simpleTable1.Init(2,rows);
			simpleTable1.RowHeight(labelHeight);

			simpleTable1.Left  = marginLeft;
			simpleTable1.Width = Width - marginLeft - 5;

			// The minimal height is the table's OriginalHeight plus 8.
			minimalHeight = simpleTable1.OriginalHeight+8;
		}

		public void SetValue(int index, string label, string data, string unit)
		{
			if(index<simpleTable1.Rows && index>=0)
			{
				TruncLabel l;
				
				l = simpleTable1.Cell(0,index);
				l.Text = label;
				l.TextAlign = ContentAlignment.MiddleLeft;

				l = simpleTable1.Cell(1,index);
				// Value and unit are joined by a space: "3.5" and "bar" give "3.5 bar".
				l.Text = data + " " + unit;
				l.BorderStyle = BorderStyle.Fixed3D;
				l.TextAlign = ContentAlignment.MiddleCenter;
			}
		}

		/// <summary>
		/// Leaves the label text as it is and changes only its alignment; the value cell is
		/// rewritten.
		/// </summary>
		public void SetValue(int index, string data, string unit)
		{
			if(index<simpleTable1.Rows && index>=0)
			{
				TruncLabel l;
				
				l = simpleTable1.Cell(0,index);
				l.TextAlign = ContentAlignment.MiddleLeft;

				l = simpleTable1.Cell(1,index);
				l.Text = data + " " + unit;
				l.BorderStyle = BorderStyle.Fixed3D;
				l.TextAlign = ContentAlignment.MiddleCenter;
			}
		}

		private void simpleTable1_Resize(object sender, System.EventArgs e)
		{
			int w = labelWidth;
			simpleTable1.ColLeft(0,0);

			// When the table is too narrow for both columns plus 4 pixels, the label column
			// shrinks so the value column ends at the right edge. At width 268 with label width
			// 200, 268-200-80-4 is -16, so w becomes 188 and column 1 spans 188 to 268. At width
			// 300, w stays 200.
			if(simpleTable1.Width-labelWidth-contentWidth-4<=0)
				w = simpleTable1.Width-contentWidth;

			simpleTable1.ColWidth(0,w);
			simpleTable1.ColWidth(1,contentWidth);
			simpleTable1.ColLeft(1,w);
		}

		public void SetToolTip(int row, string text)
		{
			// Puts the tooltip on the row's value cell.
			if(row<simpleTable1.Rows)
				simpleTable1.SetToolTip(1,row,text);
		}
	}
}
