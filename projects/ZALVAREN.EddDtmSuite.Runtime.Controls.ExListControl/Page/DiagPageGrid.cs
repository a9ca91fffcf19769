/*
 * A page that lists rows of text in a details-view list with grid lines, each row found again by a
 * string tag. InitGrid sets the columns, AddRow appends a row, SetRow updates a row by tag or
 * appends it, and SetCellText changes one cell. SetRow also recomputes the page's minimal height
 * from the row count.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class DiagPageGrid : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase
	{
		private System.Windows.Forms.ListView listViewGrid;
		private System.ComponentModel.Container components = null;

		public DiagPageGrid()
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
			this.listViewGrid = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// listViewGrid
			// 
			this.listViewGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.listViewGrid.BackColor = System.Drawing.Color.WhiteSmoke;
			this.listViewGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewGrid.GridLines = true;
			this.listViewGrid.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewGrid.Location = new System.Drawing.Point(8, 8);
			this.listViewGrid.Name = "listViewGrid";
			this.listViewGrid.Size = new System.Drawing.Size(272, 112);
			this.listViewGrid.TabIndex = 0;
			this.listViewGrid.View = System.Windows.Forms.View.Details;
			// 
			// DiagPageGrid
			// 
			this.Controls.Add(this.listViewGrid);
			this.Name = "DiagPageGrid";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Widths pair with captions by index. Extra widths are ignored, and captions beyond the
		/// width array keep the default width.
		/// </summary>
		public void InitGrid(string[] captions, int[] width)
		{
			listViewGrid.Columns.Clear();
			for(int i=0;i<captions.Length;i++)
			{
				ColumnHeader ch = new ColumnHeader();
				ch.Text = captions[i];
				
				if(i<width.Length)
					ch.Width = width[i];

				listViewGrid.Columns.Add(ch);
			}
		}

		public void AddRow(string[] text, string rowTag)
		{
			ListViewItem lvi = new ListViewItem(text);
			lvi.Tag = rowTag;
			listViewGrid.Items.Add(lvi);
		}

		public void SetRow(string[] text, string rowTag)
		{
			bool found = false;
			foreach(ListViewItem lvi in listViewGrid.Items)
			{
				if((string)lvi.Tag == rowTag)
				{
					// Only columns the row already has are updated; surplus entries in text are
					// dropped.
					for(int i=0;i<text.Length;i++)
					{
						if(i<lvi.SubItems.Count)
							lvi.SubItems[i].Text = text[i];
					}
					found = true;
					break;
				}
			}
			
			if(!found)
				AddRow(text, rowTag);

			
			int rowheight = 31;
			// Gives 31 pixels per row, minus 2: three rows give 91.
			minimalHeight = rowheight*listViewGrid.Items.Count-2;	
		}

		/// <summary>
		/// Updates every row carrying the tag. A column index beyond a row's cells leaves that row
		/// untouched.
		/// </summary>
		public void SetCellText(string rowTag, int col, string text)
		{
			foreach(ListViewItem lvi in listViewGrid.Items)
				if((string)lvi.Tag == rowTag)
					if(col<lvi.SubItems.Count)
						lvi.SubItems[col].Text = text;
		}
	}
}
