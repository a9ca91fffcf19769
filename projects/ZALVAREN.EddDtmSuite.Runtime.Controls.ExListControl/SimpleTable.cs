using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl
{
	/// <summary>Summary description for SimpleTable.</summary>
	public class SimpleTable : System.Windows.Forms.UserControl
	{
		private SimpleTableRow[] row;
		private int rows, cols;
		private int originalHeight;

		private System.ComponentModel.Container components = null;

		public SimpleTable()
		{
			InitializeComponent();

			// Zero rows until Init is called, so the row accessors return null or do nothing.
			rows = 0;
			cols = 0;
			originalHeight = 0;

			row = new SimpleTableRow[0];
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Auto-generated Code

		private void InitializeComponent()
		{
			// 
			// SimpleTable
			// 
			this.Name = "SimpleTable";
			this.Resize += new System.EventHandler(this.SimpleTable_Resize);
		}

		#endregion

		#region Property getter

		/// <summary>Number of rows</summary>
		public int Rows	{ get { return rows; } }

		/// <summary>Number of cols</summary>
		public int Cols { get { return cols; } }

		/// <summary>Original Height</summary>
		public int OriginalHeight	{ get { return originalHeight; } }

		#endregion

		#region external access

		/// <summary>
		/// Initializes the table with cols and rows
		/// </summary>
		/// <param name="cols"></param>
		/// <param name="rows"></param>
		public void Init(int cols, int rows)
		{
			// Init adds rows without removing earlier ones, so it is meant to be called once per
			// table.
			this.rows = rows;
			this.cols = cols;

			row = new SimpleTableRow[rows]; 

			for (int i=0; i<rows; i++)
			{
				row[i] = new SimpleTableRow(cols);
				row[i].Name = "row"+i.ToString();
				this.Controls.Add(row[i]);
			}

			rearrange();
		}

		/// <summary>
		/// Adjusts the top position and width for the rows and
		/// computes the original height from the rows height
		/// </summary>
		private void rearrange()
		{
			int top = 0;

			for (int i=0; i<row.Length; i++)
			{
				row[i].Top = top;
				// Rows are stacked with a 4 pixel gap; OriginalHeight is the sum of row heights
				// plus one gap per row, so 3 rows of 24 give 84.
				top += row[i].Height + 4;
				row[i].Width = this.Width;
			}

			this.originalHeight = top;
		}

		/// <summary>
		/// Sets the height of all rows
		/// </summary>
		/// <param name="height"></param>
		public void RowHeight(int height)
		{
			for (int i=0; i<row.Length; i++) rowHeight(i, height);

			// re-adjust top positiosn
			rearrange();
		}

		/// <summary>
		/// Set height of a single row
		/// </summary>
		/// <param name="row"></param>
		/// <param name="height"></param>
		public void RowHeight(int row, int height)
		{
			rowHeight(row, height);

			// re-adjust top positiosn
			rearrange();
		}

		/// <summary>
		/// Sets height of a single row
		/// </summary>
		/// <param name="row"></param>
		/// <param name="height"></param>
		private void rowHeight(int row, int height)
		{
			// Only the upper bound is checked; a negative index throws.
			if (row < this.row.Length)
			{
				// The cells and the row itself are resized, so rearrange stacks rows using
				// the new row height.
				for (int i=0; i<this.row[row].Cols; i++) this.row[row].Cell(i).Height = height;
				this.row[row].Height = height;
			}
		}

		/// <summary>
		/// Sets the width of all elements in a column
		/// </summary>
		/// <param name="col"></param>
		/// <param name="width"></param>
		public void ColWidth(int col, int width)
		{
			// Columns are laid out per row; rows with fewer columns are skipped.
			for (int i=0; i<row.Length; i++) if (col < row[i].Cols) row[i].Cell(col).Width = width;
		}

		/// <summary>
		/// Sets the left position off all elements in a column
		/// </summary>
		/// <param name="col"></param>
		/// <param name="left"></param>
		public void ColLeft(int col, int left)
		{
			for (int i=0; i<row.Length; i++) if (col < row[i].Cols) row[i].Cell(col).Left = left;
		}

		/// <summary>
		/// Gets the cell at the given column and row
		/// </summary>
		/// <param name="col"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public TruncLabel Cell(int col, int row)
		{
			// Returns null for an index past the end; negative indexes throw.
			if (row < this.row.Length)
				if (col < this.row[row].Cols) return this.row[row].Cell(col);
				else return null;
			else return null;
		}

		/// <summary>ToolTip</summary>
		/// <param name="col"></param>
		/// <param name="row"></param>
		/// <param name="text"></param>
		public void SetToolTip(int col, int row, string text)
		{
			if (row < this.row.Length) this.row[row].SetToolTip(col, text);
		}

		#endregion

		#region EventHandler

		/// <summary>Adjusts the width of the rows to the width of the control</summary>
		private void SimpleTable_Resize(object sender, System.EventArgs e)
		{
			// width of rows
			for (int i=0; i<row.Length; i++) row[i].Width = this.Width;
		}

		#endregion
	}

	#region SimpleTableRow

	/// <summary>Summary description for SimpleTableRow.</summary>
	public class SimpleTableRow : System.Windows.Forms.UserControl
	{
		private TruncLabel[] cell;
		private int cols;
		private System.Windows.Forms.ToolTip toolTip1;

		private System.ComponentModel.Container components = null;

		public SimpleTableRow(int cols)
		{
			InitializeComponent();

			this.cols = cols;

			int left = 0;

			cell = new TruncLabel[cols];

			// Cells are placed left to right with 5 pixels between them, based on each cell's
			// default width.
			for (int i=0; i<cols; i++)
			{
				cell[i] = new TruncLabel();
				this.Controls.Add(cell[i]);
				cell[i].Name = "cell"+i.ToString();
				cell[i].Left = left;
				left += cell[i].Width + 5;
			}
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Auto-generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.Name = "SimpleTableRow";
			this.Size = new System.Drawing.Size(288, 24);
		}
		#endregion

		#region Property

		/// <summary>Number of cols</summary>
		public int Cols { get { return cols; } }

		#endregion

		#region external access

		/// <summary>
		/// Gets the cell at the given column
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		public TruncLabel Cell(int col)
		{
			if (col < cell.Length) return cell[col];
			else return null;
		}
		
		/// <summary>ToolTip</summary>
		/// <param name="col"></param>
		/// <param name="text"></param>
		public void SetToolTip(int col, string text)
		{
			if (col < cell.Length) toolTip1.SetToolTip(cell[col], text);
		}

		#endregion
	}
	#endregion

	#region TruncateLabel

	/// <summary>Summary description for TruncLabel.</summary>
	public class TruncLabel : System.Windows.Forms.Label
	{
		/// <summary>Tooltip</summary>
		protected System.Windows.Forms.ToolTip toolTipControl; 

		private System.ComponentModel.Container components = null;
		
		/// <summary>Full text</summary>
		private string fullText = "";

		public TruncLabel()
		{
			InitializeComponent();
			// The tooltip shows the full text only while it is truncated.
			toolTipControl = new System.Windows.Forms.ToolTip(this.components);
			// Starts with the base label text so the Text getter matches what is shown before any
			// set.
			fullText = base.Text;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>Text to truncate</summary>
		public new string Text
		{
			get { return fullText; }

			set
			{
				fullText = value;
				TruncateLabel();
			}
		}

		/// <summary>Truncates the available text</summary>
		private void TruncateLabel()
		{
			Font font = this.Font;
			Graphics gr = this.CreateGraphics();
			string truncText = fullText;
			// The text is measured with the current font against the current width, so it must be
			// recomputed on every resize.
			int length = (int)gr.MeasureString(fullText, font).Width;

			if (length > this.Width)
			{
				// The full text already failed to fit, so trimming starts one character shorter,
				// before "..." is added. An empty string never reaches this point, since it
				// measures zero wide.
				string refText = fullText.Substring(0, fullText.Length - 1);
			
				while (refText.Length > 0)
				{
					// One character is dropped per step until the text with "..." fits; for long
					// texts this is one measurement per removed character.
					if (gr.MeasureString(refText + "...", font).Width > Width) refText = refText.Substring(0, refText.Length - 1);
					else { truncText = refText + "..."; break; }
				}

				// If no prefix fits, only the ellipsis is shown, even if that is wider than the
				// label.
				if (refText.Length == 0) truncText = "...";

				toolTipControl.SetToolTip(this, fullText);
			}
			else toolTipControl.SetToolTip(this, "");

			// The base Text is set so the label draws the shortened form while Text still returns
			// the full one.
			base.Text = truncText;
		}

		/// <summary>
		/// Calculates the truncated text
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(System.EventArgs e)
		{
			// re-arrange the text
			TruncateLabel();
		
			base.OnResize (e);
		}
	}
	#endregion
}
