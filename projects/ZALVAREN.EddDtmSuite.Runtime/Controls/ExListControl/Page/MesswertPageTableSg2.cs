using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// A page for the ExListControl showing a table-like list with each row being a text box, a button or a label.
	/// </summary>
	public class MesswertPageTableSg2 : ExListPageBase
	{
		#region Delegates

		public delegate void OnActionEvent(string tableId, string actionId);

		public event OnActionEvent OnAction;

		#endregion

		private sgBaseControl[] rows;
		private System.Windows.Forms.PictureBox[] picStates;

		private System.ComponentModel.Container components = null;

		/// <summary>Constructor</summary>
		public MesswertPageTableSg2()
		{
			InitializeComponent();

			// Starts empty so RowCount and the SetValue bounds checks work before InitTable is
			// called.
			rows = new sgTextBox[0];
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Initialisation
		
		private void InitializeComponent()
		{
			// 
			// MesswertPageTableSg2
			// 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "MesswertPageTableSg";
		}

		#region Custom InitData

		/// <summary>
		/// Initializes table with custom data
		/// </summary>
		/// <param name="controlType">type of controls</param>
		/// <param name="online">online mode</param>
		/// <param name="labels">items</param>
		public void InitTable(MvItemInfo.ContolTypeSelection controlType,
			bool online, params string[] labels)
		{
			// Each label becomes one row named by its index, so a button row reports "0", "1" and
			// so on as its action id.
			MvItemInfoList list  = new MvItemInfoList();
			for (int i = 0; i < labels.Length; i++)
				list.Items.Add(new MvItemInfo(i.ToString(), labels[i], controlType));

			InitTable(list, online);
		}

		#endregion

		/// <summary>Initializes the table</summary>
		/// <param name="infoList">Description of the rows and their control types</param>
		/// <param name="online">Online state - buttons are disabled if state is offline</param>
		public void InitTable(MvItemInfoList infoList, bool online)
		{
			// initialize arrays
			rows = new sgBaseControl[infoList.Items.Count];
			picStates = new PictureBox[infoList.Items.Count];

			// initial position
			int t = 8;
			int l = 4;

			for (int i = 0; i < rows.Length; i++)
			{
				MvItemInfo mii = infoList.Items[i];

				sgBaseControl newControl;

				// Only the text box and button cases get extra setup; every other control type
				// falls back to a plain label.
				switch (mii.ControlType)
				{
					case MvItemInfo.ContolTypeSelection.textBox:
						sgTextBox txtBx = new sgTextBox(Format.None, 1000);

						txtBx.Format = Format.Exp;

						txtBx.Label = "Test";
						txtBx.CurrentValue = "---";
						txtBx.EditSize = EditSize.Small;

						txtBx.Readonly = true;

						newControl = txtBx;
						break;
					case MvItemInfo.ContolTypeSelection.button:
						sgButton btn = new sgButton();
						newControl = btn;

						btn.ButtonText = mii.ValueText;
						btn.EditSize = EditSize.Normal;
						// The button raises OnAction through rowBt_Click, which uses the control
						// Name set below as the action id.
						btn.Click += 
							new EventHandler(rowBt_Click);

						// Buttons start disabled when offline; SetEnabledBt can change this later
						// per row.
						btn.Enabled = online;
						break;
					default:
						newControl = new sgLabel();
						break;
				}

				this.Controls.Add(newControl);

				// The item name becomes the control Name, which is the action id passed to
				// OnAction, so names should be unique within a table.
				newControl.Name = mii.Name;
				newControl.Left = l;
				newControl.Top = t;
				// Same layout as the single-type page: 4 pixel margins plus 20 pixels reserved on
				// the right, taken from the current page width.
				newControl.Width = this.Width - 2 * l - 20;
				newControl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				newControl.BackColor = Color.FromArgb(230, 230, 230);
				
				newControl.Indent = Indent.Left;
				newControl.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				newControl.RecalcLayout();

				rows[i] = newControl;

				// Row height differs by control type, so each row is placed below the measured
				// height of the previous one plus 3 pixels.
				t += newControl.Height + 3;
			}

			minimalHeight = t;
		}

		#endregion

		#region public interface

		/// <summary>Sets the value for one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="data">The value</param>
		public void SetValue(int row, string data)
		{
			if (row >= 0 && row < rows.Length)
			{
				rows[row].MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				rows[row].MeasValueStatusSymbolInfo = "";

				// Value and unit exist only on text box rows; for buttons and labels only label
				// and status are updated.
				if (rows[row] is sgTextBox)
					((sgTextBox)rows[row]).CurrentValue = data;
			}
		}

		/// <summary>Sets a value in one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="label">The label </param>
		/// <param name="data">The value</param>
		public void SetValue(int row, string label, string data)
		{
			if (row >= 0 && row < rows.Length)
			{
				rows[row].Label = label;
				rows[row].MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				rows[row].MeasValueStatusSymbolInfo = "";

				if (rows[row] is sgTextBox)
					((sgTextBox)rows[row]).CurrentValue = data;
			}
		}

		/// <summary>Sets a value in one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="label">The label </param>
		/// <param name="data">The value</param>
		/// <param name="unit">The unit</param>
		/// <param name="status">The status</param>
		/// <param name="statusInfo">Additional Status-Info for mouse hover</param>
		public void SetValue(int row, string label, string data, string unit, MeasValueStatusSymbol status, string statusInfo)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length)
			{
				rows[row].Label = label;
				rows[row].MeasValueStatus = status;
				rows[row].MeasValueStatusSymbolInfo = statusInfo;

				if (rows[row] is sgTextBox)
				{
					((sgTextBox)rows[row]).CurrentValue = data;
					((sgTextBox)rows[row]).CurrentUnit = unit;
				}
			}
		}

		/// <summary>Sets the tool tip for a row</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="text">The tool tip text</param>
		public void SetToolTip(int row, string text)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length) rows[row].ToolTip = text;
		}

		/// <summary>
		/// Sets the color of the label text. 
		/// Be aware this method is broken and it sets the color of the value text.
		/// To work correct the underlying sgTextBox must implement LabelForeColor.
		/// </summary>
		/// <param name="row">Row index</param>
		/// <param name="color">Text color to set.</param>
		public void SetForeColor(int row, Color color)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length && rows[row] is sgTextBox)
             {
                ((sgTextBox)this.rows[row]).ValueForeColor = color;
            }
		}

        /// <summary>
        /// Enables or disables a button row; out-of-range indexes and non-button rows are ignored.
        /// </summary>
        public void SetEnabledBt(int row, bool en)
        {
            // only show wenn index is in bounds
            if (row >= 0 && row < rows.Length && rows[row] is sgButton)
            {
                ((sgButton)this.rows[row]).Enabled = en;
            }
        }

		/// <summary>Gets the count of rows</summary>
		public int RowCount
		{
			get { return rows.Length; }
		}

		#endregion

		private void rowBt_Click(object sender, EventArgs e)
		{
			sgButton bt = sender as sgButton;
			if (bt != null && OnAction != null)
				OnAction(this.Name, bt.Name);
		}
	}
}
