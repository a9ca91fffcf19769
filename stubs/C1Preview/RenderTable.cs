// Stand-in for ComponentOne C1Preview (C1.C1Preview): RenderTable with its cells, columns, rows and
// row groups, as used by 046 SilPrinter and ViewAndPrint. Rows are laid out as unsplittable
// blocks; header row groups repeat on every page the table spans.
using System.Collections.Generic;
using System.Drawing;

namespace C1.C1Preview
{
	public class TableCell
	{
		public string Text { get; set; }
		public RenderObject RenderObject { get; set; }
		public Style CellStyle { get; } = new Style();
	}

	public class TableCol
	{
		public Unit Width { get; set; }
	}

	public class TableCols
	{
		readonly List<TableCol> cols = new List<TableCol>();
		public int Count
		{
			get { return cols.Count; }
			set { while (cols.Count < value) cols.Add(new TableCol()); while (cols.Count > value) cols.RemoveAt(cols.Count - 1); }
		}
		public TableCol this[int index] { get { if (index >= Count) Count = index + 1; return cols[index]; } }
	}

	/// <summary>
	/// Rows only keeps a count in this stub; in C1Preview, Rows[i] also gives a row object with its
	/// own height and style.
	/// </summary>
	public class TableRows
	{
		public int Count { get; set; }
	}

	/// <summary>A group of rows: a repeated header and/or a common style.</summary>
	public class TableVectorGroup
	{
		internal int Start, Length;
		public TableHeaderEnum Header { get; set; }
		public Style Style { get; } = new Style();
		public Style CellStyle { get; } = new Style();
	}

	public class TableVectorGroupCollection
	{
		internal readonly List<TableVectorGroup> Groups = new List<TableVectorGroup>();
		public TableVectorGroup this[int start, int count]
		{
			get
			{
				var g = Groups.Find(x => x.Start == start && x.Length == count);
				if (g == null) Groups.Add(g = new TableVectorGroup { Start = start, Length = count });
				return g;
			}
		}
	}

	/// <summary>Cells by row and column; using a cell grows the table's row and column counts.</summary>
	public class TableCellCollection
	{
		readonly RenderTable table;
		internal readonly Dictionary<Point, TableCell> Cells = new Dictionary<Point, TableCell>();
		internal TableCellCollection(RenderTable table) { this.table = table; }
		public TableCell this[int row, int col]
		{
			get
			{
				var key = new Point(col, row);
				TableCell c;
				if (!Cells.TryGetValue(key, out c)) Cells[key] = c = new TableCell();
				if (table.Rows.Count <= row) table.Rows.Count = row + 1;
				if (table.Cols.Count <= col) table.Cols.Count = col + 1;
				return c;
			}
		}
	}

	public class RenderTable : RenderObject
	{
		public RenderTable() { Cells = new TableCellCollection(this); }
		public RenderTable(C1PrintDocument document) : this() { }
		public RenderTable(int rows, int cols) : this() { Rows.Count = rows; Cols.Count = cols; }
		public RenderTable(C1PrintDocument document, int rows, int cols) : this(rows, cols) { }

		public TableCellCollection Cells { get; }
		public TableCols Cols { get; } = new TableCols();
		public TableRows Rows { get; } = new TableRows();
		public TableVectorGroupCollection RowGroups { get; } = new TableVectorGroupCollection();
		public Style CellStyle { get; } = new Style();
		public SplitBehaviorEnum RowsSplitBehavior { get; set; } = SplitBehaviorEnum.Never;

		static T First<T>(IEnumerable<Style> styles, System.Func<Style, T> get) where T : class
		{
			foreach (var s in styles) { var v = get(s); if (v != null) return v; }
			return null;
		}

		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			font = Style.Font ?? font;
			var table = Block.Composite(this, x, Width != null ? Width.ToPoints(width, ctx.Unit) : width, ctx);
			int nRows = Rows.Count, nCols = Cols.Count;
			foreach (var p in Cells.Cells.Keys) { if (p.Y >= nRows) nRows = p.Y + 1; if (p.X >= nCols) nCols = p.X + 1; }
			if (nCols == 0) return table;

			// column widths: given ones, the rest share what is left
			var widths = new float[nCols];
			float given = 0; int open = 0;
			for (int c = 0; c < nCols; c++)
			{
				var w = Cols[c].Width;
				if (w != null) { widths[c] = w.ToPoints(table.InnerWidth, ctx.Unit); given += widths[c]; } else { widths[c] = -1; open++; }
			}
			for (int c = 0; c < nCols; c++)
				if (widths[c] < 0) widths[c] = System.Math.Max(0, (table.InnerWidth - given) / open);

			var headerRows = new List<Block>();
			for (int r = 0; r < nRows; r++)
			{
				var groups = RowGroups.Groups.FindAll(g => r >= g.Start && r < g.Start + g.Length);
				// styles that apply to a cell, nearest first
				var rowStyles = new List<Style>();
				foreach (var g in groups) { rowStyles.Add(g.CellStyle); rowStyles.Add(g.Style); }
				rowStyles.Add(CellStyle);

				var contents = new Block[nCols];
				var cellStyles = new List<Style>[nCols];
				float rowHeight = 0;
				float cx = table.InnerX;
				for (int c = 0; c < nCols; c++)
				{
					TableCell cell;
					Cells.Cells.TryGetValue(new Point(c, r), out cell);
					var styles = new List<Style>();
					if (cell != null) styles.Add(cell.CellStyle);
					styles.AddRange(rowStyles);
					cellStyles[c] = styles;
					Font cellFont = First(styles, s => s.Font) ?? font;
					float pl = Pad(styles, p => p.Left, ctx, 2), pr = Pad(styles, p => p.Right, ctx, 2);
					float pt = Pad(styles, p => p.Top, ctx, 0), pb = Pad(styles, p => p.Bottom, ctx, 0);
					RenderObject ro = cell?.RenderObject ?? (cell?.Text != null ? new RenderText(cell.Text) { Style = { TextAlignHorz = cell.CellStyle.TextAlignHorz } } : null);
					float h;
					if (ro != null)
					{
						contents[c] = ro.Layout(ctx, cx + pl, System.Math.Max(1, widths[c] - pl - pr), cellFont).Flatten();
						h = contents[c].Height;
					}
					else
						h = Measure.LineHeight(cellFont);
					rowHeight = System.Math.Max(rowHeight, h + pt + pb);
					cx += widths[c];
				}

				var row = Block.Leaf(rowHeight);
				cx = table.InnerX;
				foreach (var g in groups)
					if (!g.Style.BackColor.IsEmpty) row.Ops.Add(new FillOp(new RectangleF(table.InnerX, 0, table.InnerWidth, rowHeight), g.Style.BackColor));
				for (int c = 0; c < nCols; c++)
				{
					var styles = cellStyles[c];
					var rect = new RectangleF(cx, 0, widths[c], rowHeight);
					// cell back colour: the cell's, a row group's cell style, the table's cell style
					foreach (var s in styles)
						if (!s.BackColor.IsEmpty && !groups.Exists(g => g.Style == s))
						{ row.Ops.Add(new FillOp(rect, s.BackColor)); break; }
					if (contents[c] != null)
					{
						float pt = Pad(styles, p => p.Top, ctx, 0), pb = Pad(styles, p => p.Bottom, ctx, 0);
						TableCell cell;
						Cells.Cells.TryGetValue(new Point(c, r), out cell);
						AlignVertEnum va = cell?.RenderObject?.Style.TextAlignVert ?? styles.Find(s => s.TextAlignVert.HasValue)?.TextAlignVert ?? AlignVertEnum.Top;
						float free = rowHeight - pt - pb - contents[c].Height;
						float dy = pt + (va == AlignVertEnum.Bottom ? free : va == AlignVertEnum.Center ? free / 2 : 0);
						foreach (var op in contents[c].Ops) row.Ops.Add(op.Offset(0, dy));
					}
					Block.AddBorders(row.Ops, rect,
						First(styles, s => s.Borders.Left), First(styles, s => s.Borders.Top),
						First(styles, s => s.Borders.Right), First(styles, s => s.Borders.Bottom));
					cx += widths[c];
				}
				foreach (var g in groups)
					if (r == g.Start && g.Style.Borders.Top != null) Block.AddBorders(row.Ops, new RectangleF(table.InnerX, 0, table.InnerWidth, rowHeight), null, g.Style.Borders.Top, null, null);

				table.Add(row);
				if (groups.Exists(g => g.Header == TableHeaderEnum.All)) headerRows.Add(row);
			}
			if (headerRows.Count > 0) table.Header = headerRows;
			return table;
		}

		static float Pad(List<Style> styles, System.Func<Padding, Unit> get, LayoutContext ctx, float dflt)
		{
			var u = First(styles, s => get(s.Padding));
			return u != null ? u.ToPoints(0, ctx.Unit) : dflt;
		}
	}
}
