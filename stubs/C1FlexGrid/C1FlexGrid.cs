// Stands in for ComponentOne's C1FlexGrid (C1.Win.C1FlexGrid): only the members the hardware
// exchange and event list pages use, over a DataGridView. Row 0 is the caption row, addressed [row, col].
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public enum DrawModeEnum { Normal, OwnerDraw }
	public enum TextAlignEnum { LeftCenter, CenterCenter, RightCenter }
	public enum AllowSortingEnum { None, SingleColumn, MultiColumn }
	public enum SortFlags { None = 0, Ascending = 1, Descending = 2 }

	public class RowColEventArgs : EventArgs
	{
		public RowColEventArgs(int row, int col) { Row = row; Col = col; }
		public int Row { get; }
		public int Col { get; }
		public bool Cancel { get; set; }
	}
	public delegate void RowColEventHandler(object sender, RowColEventArgs e);

	public class OwnerDrawCellEventArgs : EventArgs
	{
		public OwnerDrawCellEventArgs(int row, int col) { Row = row; Col = col; }
		public int Row { get; }
		public int Col { get; }
		public Image Image { get; set; }
	}
	public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);

	public class CellStyle
	{
		/// <summary>Items separated by '|'.</summary>
		public string ComboList { get; set; } = "";
	}

	public class CellStyleCollection
	{
		private readonly Dictionary<string, CellStyle> styles = new Dictionary<string, CellStyle>();
		public CellStyle Add(string name) { CellStyle s = new CellStyle(); styles[name] = s; return s; }
		public CellStyle this[string name] => styles.TryGetValue(name, out CellStyle s) ? s : null;
	}

	public class CellRange
	{
		private readonly C1FlexGrid grid;
		private readonly int r1, c1, r2, c2;
		internal CellRange(C1FlexGrid grid, int r1, int c1, int r2, int c2) { this.grid = grid; this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2; }
		/// <summary>A style with a ComboList turns the cells into drop-down cells.</summary>
		public CellStyle Style
		{
			set
			{
				for (int r = r1; r <= r2; r++)
					for (int c = c1; c <= c2; c++)
					{
						object v = grid[r, c];
						DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
						if (value != null && value.ComboList != "")
							cell.Items.AddRange(value.ComboList.Split('|'));
						if (v != null && !cell.Items.Contains(v)) cell.Items.Add(v);
						grid.GridRows[r].Cells[c] = cell;
						cell.Value = v;
					}
			}
		}
	}

	public class Column
	{
		private readonly DataGridViewColumn col;
		internal Column(DataGridViewColumn col) { this.col = col; }
		public int Width { get => col.Width; set => col.Width = value; }
		public bool AllowSorting { get => col.SortMode != DataGridViewColumnSortMode.NotSortable; set => col.SortMode = value ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable; }
		/// <summary>Values assigned to the column's cells are converted to this type where they can be.</summary>
		public Type DataType { get => col.ValueType; set => col.ValueType = value; }
		public string Format { get => col.DefaultCellStyle.Format; set => col.DefaultCellStyle.Format = value; }
		public TextAlignEnum TextAlign
		{
			get => col.DefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleRight ? TextAlignEnum.RightCenter : col.DefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleCenter ? TextAlignEnum.CenterCenter : TextAlignEnum.LeftCenter;
			set => col.DefaultCellStyle.Alignment = value == TextAlignEnum.RightCenter ? DataGridViewContentAlignment.MiddleRight : value == TextAlignEnum.CenterCenter ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft;
		}
	}

	public class ColumnCollection
	{
		private readonly C1FlexGrid grid;
		internal ColumnCollection(C1FlexGrid grid) { this.grid = grid; }
		public int Count
		{
			get => grid.Columns.Count;
			set
			{
				while (grid.Columns.Count < value) grid.Columns.Add(new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable });
				while (grid.Columns.Count > value) grid.Columns.RemoveAt(grid.Columns.Count - 1);
				grid.ApplyExtendLastCol();
			}
		}
		/// <summary>Fixed columns are frozen and read-only.</summary>
		public int Fixed
		{
			get { int n = 0; foreach (DataGridViewColumn c in grid.Columns) if (c.Frozen) n++; return n; }
			set { Count = Math.Max(Count, value); for (int i = 0; i < grid.Columns.Count; i++) { grid.Columns[i].Frozen = i < value; grid.Columns[i].ReadOnly = i < value; } }
		}
		public Column this[int index] => new Column(grid.Columns[index]);
	}

	public class Row
	{
		private readonly DataGridViewRow row;
		internal Row(DataGridViewRow row) { this.row = row; }
		public int Height { get => row.Height; set => row.Height = value; }
	}

	public class RowCollection
	{
		private readonly C1FlexGrid grid;
		internal RowCollection(C1FlexGrid grid) { this.grid = grid; }
		/// <summary>Fixed rows (the captions) stay on top when the grid is sorted.</summary>
		public int Fixed { get; set; }
		public Row this[int index] => new Row(grid.GridRows[index]);
		public Row Add() { Count = Count + 1; return this[Count - 1]; }
		public int DefaultSize { get => grid.RowTemplate.Height; set => grid.RowTemplate.Height = value; }
		public int Count
		{
			get => grid.GridRows.Count;
			set
			{
				if (grid.Columns.Count == 0 && value > 0) grid.Cols.Count = 1;
				while (grid.GridRows.Count < value) grid.GridRows.Add();
				while (grid.GridRows.Count > value) grid.GridRows.RemoveAt(grid.GridRows.Count - 1);
			}
		}
	}

	public class C1FlexGrid : DataGridView
	{
		private bool extendLastCol;

		public C1FlexGrid()
		{
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			ColumnHeadersVisible = false;
			RowHeadersVisible = false;
			Styles = new CellStyleCollection();
			// Rows.Fixed and Cols.Fixed start at 0 in this stub, unlike C1FlexGrid, where a new
			// grid has one fixed row and one fixed column.
			Cols = new ColumnCollection(this);
			Rows = new RowCollection(this);
			CellBeginEdit += (s, e) => { RowColEventArgs a = new RowColEventArgs(e.RowIndex, e.ColumnIndex); BeforeEdit?.Invoke(this, a); e.Cancel = a.Cancel; };
			CellEndEdit += (s, e) => AfterEdit?.Invoke(this, new RowColEventArgs(e.RowIndex, e.ColumnIndex));
			CellPainting += OnCellPaintingOwnerDraw;
		}

		internal DataGridViewRowCollection GridRows => base.Rows;
		public new RowCollection Rows { get; }
		public ColumnCollection Cols { get; }
		public CellStyleCollection Styles { get; }
		public DrawModeEnum DrawMode { get; set; }
		/// <summary>Designer layout string; the layout is set in code.</summary>
		public string ColumnInfo { get; set; }
		public bool ExtendLastCol { get => extendLastCol; set { extendLastCol = value; ApplyExtendLastCol(); } }

		public event RowColEventHandler BeforeEdit;
		public event RowColEventHandler AfterEdit;
		public event OwnerDrawCellEventHandler OwnerDrawCell;

		public new object this[int row, int col]
		{
			get => base.Rows[row].Cells[col].Value;
			set => base.Rows[row].Cells[col].Value = convert(value, Columns[col].ValueType);
		}

		/// <summary>
		/// Only stored in this stub, so clicking the grid never sorts it. In C1FlexGrid, this
		/// setting lets the user sort by clicking a column's caption cell.
		/// </summary>
		public AllowSortingEnum AllowSorting { get; set; }
		public bool AllowEditing { get => !ReadOnly; set => ReadOnly = !value; }
		private bool redraw = true;
		/// <summary>
		/// Setting Redraw to false does not hold back painting in this stub. In C1FlexGrid,
		/// painting is suspended until Redraw is set back to true.
		/// </summary>
		public bool Redraw { get => redraw; set { redraw = value; if (value) Invalidate(); } }
		public new Util.BaseControls.BorderStyleEnum BorderStyle
		{
			get => (Util.BaseControls.BorderStyleEnum)base.BorderStyle;
			set => base.BorderStyle = value == Util.BaseControls.BorderStyleEnum.Fixed3D ? System.Windows.Forms.BorderStyle.Fixed3D : value == Util.BaseControls.BorderStyleEnum.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
		}

		/// <summary>The image is drawn at the left of the cell, before its text.</summary>
		public void SetCellImage(int row, int col, Image image) => base.Rows[row].Cells[col].Tag = image;

		/// <summary>Sorts the rows below the fixed rows by the values of one column.</summary>
		public void Sort(SortFlags order, int col)
		{
			List<DataGridViewRow> rows = new List<DataGridViewRow>();
			for (int i = Rows.Fixed; i < base.Rows.Count; i++) rows.Add(base.Rows[i]);
			rows.Sort((a, b) => compare(a.Cells[col].Value, b.Cells[col].Value) * (order == SortFlags.Descending ? -1 : 1));
			foreach (DataGridViewRow r in rows) base.Rows.Remove(r);
			base.Rows.AddRange(rows.ToArray());
		}

		private static int compare(object a, object b)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			if (a.GetType() == b.GetType() && a is IComparable c) return c.CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
		}

		private static object convert(object value, Type type)
		{
			if (!(value is string s) || type == null || type == typeof(string) || type == typeof(object)) return value;
			try { return Convert.ChangeType(s, type, System.Globalization.CultureInfo.CurrentCulture); }
			catch (Exception) { return value; }
		}

		public CellRange GetCellRange(int r1, int c1, int r2, int c2) => new CellRange(this, r1, c1, r2, c2);

		internal void ApplyExtendLastCol()
		{
			for (int i = 0; i < Columns.Count; i++)
				Columns[i].AutoSizeMode = extendLastCol && i == Columns.Count - 1 ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
		}

		// Owner draw: the page may hand an image to show at the cell's right edge.
		private void OnCellPaintingOwnerDraw(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && base.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag is Image cellImage)
			{
				e.Paint(e.CellBounds, DataGridViewPaintParts.All);
				e.Graphics.DrawImage(cellImage, e.CellBounds.Left + 2, e.CellBounds.Top + (e.CellBounds.Height - cellImage.Height) / 2);
				e.Handled = true;
				return;
			}
			if (DrawMode != DrawModeEnum.OwnerDraw || OwnerDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0) return;
			OwnerDrawCellEventArgs a = new OwnerDrawCellEventArgs(e.RowIndex, e.ColumnIndex);
			OwnerDrawCell(this, a);
			if (a.Image == null) return;
			e.Paint(e.CellBounds, DataGridViewPaintParts.All);
			e.Graphics.DrawImage(a.Image, e.CellBounds.Right - a.Image.Width - 2, e.CellBounds.Top + (e.CellBounds.Height - a.Image.Height) / 2);
			e.Handled = true;
		}
	}
}

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	public enum BorderStyleEnum { None, FixedSingle, Fixed3D, Light3D, XpThemes }
}
