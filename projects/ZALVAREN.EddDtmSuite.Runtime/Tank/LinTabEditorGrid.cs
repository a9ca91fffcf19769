using System;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Grid of a linearisation table with three columns, shared by LinTabEditorFlex80 and
	/// LinTabEditorBar80: the rows are the points of ltm's PercentTable, the derived editor says
	/// what a row shows. Edits are taken only while ChangingEnabled, or after the OnChanged
	/// handler enabled them.
	/// </summary>
	public abstract class LinTabEditorGrid<T> : UserControl where T : LinTabManagerBase
	{
		public delegate void OnCurrentRowChangedEvent(int row);
		public event OnCurrentRowChangedEvent OnCurrentRowChanged;
		public event TankEditBase.OnChangedEventHandler OnChanged;

		protected readonly DataGridView grid = new DataGridView();
		private readonly Label lblDynamic = new Label();
		protected T ltm;
		private bool filling;
		private string dynamicPercentValue = "";

		public bool AllValuesEditable;
		public bool ChangingEnabled = true;
		public string ChangingEnabledMessage;
		public double MaxInputVal = double.MaxValue;
		public double MinInputVal = double.MinValue;
		public double MaxValCol1 = 100;
		public double MaxValCol2 = 100;
		public double MinValCol1;
		public double MinValCol2;
		public int MaxValues = 33;
		public string NumberFormat = "0.000";
		public string NumberFormatDevice = "0.000";
		public string NumberFormatScaled = "0.000";
		public bool ShowAllValues;
		public bool LineDeletingAllowed = true;

		/// <summary>True once the user has started editing a cell.</summary>
		public bool CellSelected { get; private set; }

		protected LinTabEditorGrid()
		{
			lblDynamic.Dock = DockStyle.Top;
			grid.Dock = DockStyle.Fill;
			grid.ColumnCount = 3;
			grid.RowHeadersVisible = false;
			grid.AllowUserToResizeRows = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.CellBeginEdit += delegate { CellSelected = true; };
			grid.CellValueChanged += grid_CellValueChanged;
			grid.UserDeletingRow += grid_UserDeletingRow;
			grid.CurrentCellChanged += delegate
			{
				if (!filling && grid.CurrentCell != null && OnCurrentRowChanged != null)
					OnCurrentRowChanged(grid.CurrentCell.RowIndex);
			};
			Controls.Add(grid);
			Controls.Add(lblDynamic);
		}

		public string CaptionCol1 { get { return grid.Columns[0].HeaderText; } set { grid.Columns[0].HeaderText = value; } }
		public string CaptionCol2 { get { return grid.Columns[1].HeaderText; } set { grid.Columns[1].HeaderText = value; } }
		public string CaptionCol3 { get { return grid.Columns[2].HeaderText; } set { grid.Columns[2].HeaderText = value; } }

		public Color SelectionBackColor
		{
			get { return grid.DefaultCellStyle.SelectionBackColor; }
			set { grid.DefaultCellStyle.SelectionBackColor = value; }
		}

		/// <summary>The current measured value in percent, shown above the table.</summary>
		public string DynamicPercentValue
		{
			get { return dynamicPercentValue; }
			set { dynamicPercentValue = value; lblDynamic.Text = value + " %"; }
		}

		public int SelectedIndex
		{
			get { return grid.CurrentCell == null ? -1 : grid.CurrentCell.RowIndex; }
			set
			{
				if (value >= 0 && value < grid.Rows.Count && grid.Columns[0].Visible && grid.Rows[value].Cells[0].Visible)
					grid.CurrentCell = grid.Rows[value].Cells[0];
			}
		}

		/// <summary>Shows the table of ltm.</summary>
		public void Initialize(T ltm)
		{
			this.ltm = ltm;
			RebuildData();
		}

		/// <summary>The three values of a row.</summary>
		protected abstract double[] GetRow(int row);
		/// <summary>True when the rows can be edited (the first two columns).</summary>
		protected abstract bool Editable { get; }

		private int RowCount
		{
			get { return ltm == null ? 0 : ltm.PercentTable.Pts.Count; }
		}

		/// <summary>Sets the height and linearised percent of a row; row == RowCount adds a point.</summary>
		private void SetRow(int row, double col1, double col2)
		{
			if (row < RowCount)
				ltm.PercentTable.Pts.RemoveAt(row);
			ltm.InitPercentTablePoint((float)col1, (float)col2, row);
			ltm.CalculateToScaledTank();
		}

		private void DeleteRow(int row)
		{
			ltm.PercentTable.Pts.RemoveAt(row);
			ltm.CalculateToScaledTank();
		}

		/// <summary>Fills the grid anew from the table.</summary>
		public void RebuildData()
		{
			filling = true;
			grid.Rows.Clear();
			grid.ReadOnly = !Editable;
			grid.Columns[2].ReadOnly = true;
			grid.AllowUserToAddRows = Editable && RowCount < MaxValues;
			grid.AllowUserToDeleteRows = Editable && LineDeletingAllowed;
			for (int i = 0; i < RowCount; i++)
			{
				double[] v = GetRow(i);
				grid.Rows.Add(v[0].ToString(NumberFormat), v[1].ToString(NumberFormat), v[2].ToString(NumberFormatScaled));
			}
			filling = false;
		}

		private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (filling || e.RowIndex < 0)
				return;
			if (!ChangingEnabled && OnChanged != null)
				OnChanged(this);
			double c1, c2;
			DataGridViewRow r = grid.Rows[e.RowIndex];
			if (ChangingEnabled && double.TryParse(Convert.ToString(r.Cells[0].Value), out c1) && double.TryParse(Convert.ToString(r.Cells[1].Value), out c2)
				&& c1 >= MinValCol1 && c1 <= MaxValCol1 && c2 >= MinValCol2 && c2 <= MaxValCol2
				&& c1 >= MinInputVal && c1 <= MaxInputVal && c2 >= MinInputVal && c2 <= MaxInputVal)
			{
				SetRow(e.RowIndex, c1, c2);
				BeginInvokeRebuild();
				if (OnChanged != null)
					OnChanged(this);
			}
			else if (double.TryParse(Convert.ToString(r.Cells[0].Value), out c1) || e.RowIndex < RowCount)
				BeginInvokeRebuild();
		}

		private void grid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			if (!ChangingEnabled && OnChanged != null)
				OnChanged(this);
			// The first point (0 %) stays.
			if (!ChangingEnabled || e.Row.Index <= 0 || e.Row.Index >= RowCount)
			{
				e.Cancel = true;
				return;
			}
			DeleteRow(e.Row.Index);
			BeginInvokeRebuild();
			if (OnChanged != null)
				OnChanged(this);
		}

		/// <summary>The grid is refilled after the edit has ended (not inside its own event).</summary>
		private void BeginInvokeRebuild()
		{
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(RebuildData));
			else
				RebuildData();
		}
	}
}
