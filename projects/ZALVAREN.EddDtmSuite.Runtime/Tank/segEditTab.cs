/*
 * Keeps two parallel lists, the segments and their row panels. Every insert, remove and swap
 * changes both at the same index, so a row's position in rows is its segment's index. Each row is
 * a shape label followed by five boxes in the order of columns. Edits go through the segment's
 * SetProperty and raise OnChanged. Clicking or entering a row selects it and raises
 * OnSelectionChanged. Rows are only placed and highlighted when ResizeTab runs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Table of the tank segments, one row per segment, in the order of the tank's Items list.
	/// Each row edits the segment's height and its top and bottom dimensions.
	/// </summary>
	public class segEditTab : UserControl
	{
		public delegate void OnSelectionChangedEvent(int index);
		public delegate void OnChangedEvent(int index);

		public event OnSelectionChangedEvent OnSelectionChanged;
		public event OnChangedEvent OnChanged;

		private const int RowHeight = 24;
		/// <summary>
		/// The order must match the values array in CreateRow.
		/// </summary>
		private static readonly TankSegment.Properties[] columns = {
			TankSegment.Properties.Height, TankSegment.Properties.TopWidth, TankSegment.Properties.TopDepth,
			TankSegment.Properties.BottomWidth, TankSegment.Properties.BottomDepth };

		private readonly List<TankSegment> items = new List<TankSegment>();
		private readonly List<Panel> rows = new List<Panel>();
		private TextProvider dictionary;
		/// <summary>
		/// Is -1 once the last remaining row is removed.
		/// </summary>
		private int selectedIndex;

		public segEditTab(TextProvider dictionary)
		{
			this.dictionary = dictionary;
		}

		public void SetDictionary(TextProvider dictionary)
		{
			this.dictionary = dictionary;
		}

		public int Count { get { return items.Count; } }

		public int SelectedIndex { get { return selectedIndex; } }

		public TankSegment GetItem(int index)
		{
			return index >= 0 && index < items.Count ? items[index] : null;
		}

		public void Add(TankSegment segment)
		{
			Insert(segment, items.Count);
		}

		public void Insert(TankSegment segment, int index)
		{
			// An index past the end appends the segment.
			if (index > items.Count) index = items.Count;
			items.Insert(index, segment);
			Panel row = CreateRow(segment);
			rows.Insert(index, row);
			Controls.Add(row);
			// The new row becomes selected without an event; it only shows after ResizeTab.
			selectedIndex = index;
		}

		public void Remove(int index)
		{
			Controls.Remove(rows[index]);
			rows[index].Dispose();
			rows.RemoveAt(index);
			items.RemoveAt(index);
			// With rows 0 to 2 and row 2 selected, removing row 2 selects row 1; removing the only
			// row gives -1.
			if (selectedIndex >= items.Count) selectedIndex = items.Count - 1;
		}

		public void MoveUp(int index)
		{
			if (index > 0) { Swap(index, index - 1); selectedIndex = index - 1; }
		}

		public void MoveDown(int index)
		{
			if (index < items.Count - 1) { Swap(index, index + 1); selectedIndex = index + 1; }
		}

		/// <summary>Lays the rows out top to bottom and marks the selected one.</summary>
		public void ResizeTab()
		{
			for (int i = 0; i < rows.Count; i++)
			{
				// AutoScrollPosition.Y is zero or negative, so with a scroll of -24 row 3 sits at
				// y 48.
				rows[i].SetBounds(0, i * RowHeight + AutoScrollPosition.Y, Width, RowHeight);
				rows[i].BackColor = i == selectedIndex ? SystemColors.Highlight : SystemColors.Control;
			}
		}

		/// <summary>Puts the focus on the first box of the selected row.</summary>
		public void SelectCurrentControl()
		{
			if (selectedIndex >= 0 && selectedIndex < rows.Count)
				rows[selectedIndex].Controls[1].Focus();
		}

		private void Swap(int a, int b)
		{
			TankSegment s = items[a]; items[a] = items[b]; items[b] = s;
			// Only the list order changes; the panels move on the next ResizeTab.
			Panel p = rows[a]; rows[a] = rows[b]; rows[b] = p;
		}

		private Panel CreateRow(TankSegment segment)
		{
			Panel row = new Panel();
			Label shape = new Label();
			shape.Text = segment.Shape.ToString();
			shape.SetBounds(2, 4, 70, RowHeight - 4);
			row.Controls.Add(shape);

			double tx = 0, ty = 0, bx = 0, by = 0;
			segment.GetTopDimensions(ref tx, ref ty);
			segment.GetBottomDimensions(ref bx, ref by);
			double[] values = { segment.Height, tx, ty, bx, by };
			for (int c = 0; c < columns.Length; c++)
			{
				TextBox box = new TextBox();
				// Boxes are 80 px apart after the 76 px label area, so column 2 starts at x 236.
				box.SetBounds(76 + c * 80, 1, 76, RowHeight - 2);
				box.Text = values[c].ToString();
				box.Tag = columns[c];
				box.Enabled = IsEditable(segment.Shape, columns[c]);
				box.Enter += delegate { Select(row); };
				box.TextChanged += delegate
				{
					// Looks the index up when the event fires, so it stays correct after moves,
					// inserts and removals.
					int index = rows.IndexOf(row);
					if (items[index].SetProperty((TankSegment.Properties)box.Tag, box.Text) && OnChanged != null)
						OnChanged(index);
				};
				row.Controls.Add(box);
			}
			row.Click += delegate { Select(row); };
			return row;
		}

		/// <summary>Box and cylinder have one cross-section; cylinder and cone are round (width only).</summary>
		private static bool IsEditable(TankSegment.TankSegmentType shape, TankSegment.Properties p)
		{
			// Box edits height and top; cylinder edits height and top width; cone edits everything
			// except depths; any other shape edits all five.
			bool bottom = p == TankSegment.Properties.BottomWidth || p == TankSegment.Properties.BottomDepth;
			bool depth = p == TankSegment.Properties.TopDepth || p == TankSegment.Properties.BottomDepth;
			switch (shape)
			{
				case TankSegment.TankSegmentType.box: return !bottom;
				case TankSegment.TankSegmentType.cylinder: return !bottom && !depth;
				case TankSegment.TankSegmentType.cone: return !depth;
				default: return true;
			}
		}

		private void Select(Panel row)
		{
			int index = rows.IndexOf(row);
			// Returns early, so repeated clicks on the selected row neither relayout nor raise the
			// event again.
			if (index == selectedIndex) return;
			selectedIndex = index;
			ResizeTab();
			if (OnSelectionChanged != null)
				OnSelectionChanged(index);
		}
	}
}
