/*
 * A page that stacks read-only sgTextBox rows, each with a label and a value, one below the other.
 * InitTable builds the rows and sets the minimal height. The setters address rows by index and
 * ignore any index outside the array. Until InitTable runs, the array is empty, so RowCount is 0
 * and every setter does nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	using ZALVAREN.EddDtmSuite.sgControls;

	public class DiagPageTableSg : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase
	{
		private System.ComponentModel.Container components = null;

		public DiagPageTableSg()
		{
			InitializeComponent();
			rows = new sgTextBox[0];		
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose(); 
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Rows start 8 pixels down and 4 in from each side. The anchor lets them stretch with the
		/// page width, and each is spaced below the last by its height plus 3.
		/// </summary>
		public void InitTable(int rowCount)
		{
			rows = new sgTextBox[rowCount];

			int cT = 8;
			int cL	= 4;
			for(int i=0;i<rows.Length;i++)
			{
				sgTextBox tbDummy = new sgTextBox(ZALVAREN.EddDtmSuite.sgControls.Format.Float, 1000);
				Controls.Add(tbDummy);
				// Switched to String after construction. The placeholder label and value stay
				// until SetValue replaces them.
				tbDummy.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
				tbDummy.Left = cL;
				tbDummy.Top	 = cT;
				tbDummy.Width = Width-2*cL;
				tbDummy.Anchor = (AnchorStyles.Left |AnchorStyles.Top | AnchorStyles.Right);
				tbDummy.Readonly = true;
				tbDummy.Label = "Test";
				tbDummy.CurrentValue = "---";
				tbDummy.BackColor = System.Drawing.Color.FromArgb(230,230,230);
				tbDummy.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
				tbDummy.EditSize = EditSize.Small;
				tbDummy.RecalcLayout();
				rows[i] = tbDummy;

				// Example: two boxes of height 20 sit at 8 and 31, and cT ends at 54, which
				// becomes the minimal height.
				cT += tbDummy.Height+3;
			}

			minimalHeight = cT;
		}


		public void SetValue(int row, string data)
		{
			if(row>=0 && row<rows.Length)
				rows[row].CurrentValue = data;
		}
		public void SetValue(int row, string label, string data)
		{
			if(row>=0 && row<rows.Length)
			{
				rows[row].Label = label;
				rows[row].CurrentValue= data;
			}
		}
		public void SetToolTip(int row, string text)
		{
			if(row>=0 && row<rows.Length)
				rows[row].ToolTip = text;			
		}
		public void SetForeColor(int row, Color color)
		{
			if(row>=0 && row<rows.Length)
				rows[row].ValueForeColor = color;
		}
		public void SetVisible(int row, bool data)
		{
			if(row>=0 && row<rows.Length)
				rows[row].Visible = data;
		}
		public int RowCount
		{
			get {	return rows.Length;	}
		}
		ZALVAREN.EddDtmSuite.sgControls.sgTextBox[] rows;
	}
}
