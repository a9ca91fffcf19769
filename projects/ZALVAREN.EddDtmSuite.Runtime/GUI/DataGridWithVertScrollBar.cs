/*
 * A Windows Forms DataGrid bound to a DataTable that keeps its vertical scroll bar shown and
 * paints its own column captions, row labels and error icons over the base drawing. Column
 * captions may have an upper line, and adjacent columns that share one are drawn as a group. When
 * the current cell lands on a read-only or zero-width column, it moves on to the next cell in the
 * direction of travel. It registers as an application-wide message filter, so Delete routes to
 * DeleteCurrentLine, which raises its pre- and post-delete events and can protect rows holding the
 * min/max values. Assigning DataSource hooks the table's RowChanged and RowDeleted so emptied rows
 * are removed and VerifyAndRefreshData is raised, while two one-shot timers defer a refresh after
 * layout and a row selection after a skip.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
public class DataGridWithVertScrollBar : DataGrid, IMessageFilter
{
	/// <summary>
	/// CAPTIONHEIGHT and BORDEREIGHT place the scroll bar below the caption bar and inside the
	/// border in ShowScrollBars.
	/// </summary>
	const int CAPTIONHEIGHT		= 19;
	const int BORDEREIGHT		= 2;
	const int BORDERWIDTH		= 2;

	/// <summary>
	/// Parallel arrays: entry n of the column list pairs with entry n of the row list in
	/// MyGetColorRowCol, and an empty column list marks whole rows.
	/// </summary>
	protected int[]				m_iaErrorListRow;
	protected int[]				m_iaErrorListCol;
	protected System.Drawing.Icon	m_iconError;
	/// <summary>
	/// Index of the table column whose values label the row headers; -1 labels rows with 1-based
	/// numbers instead.
	/// </summary>
	protected int				m_iColumnNrForRowHeader = -1;
	/// <summary>
	/// Last cell accepted by OnCurrentCellChanged; comparing the new column with it tells whether
	/// the user moved left or right.
	/// </summary>
	private int					m_iLastRow = 0;
	private int					m_iLastCol = 0;
	/// <summary>
	/// Row the skip logic moved to, or -1 when no skip is pending.
	/// </summary>
	private int					m_iStayAtThisRow = -1;
	private int					m_iRowToSelect = -1;
	/// <summary>
	/// -1 means no limit on rows reached through the skip logic.
	/// </summary>
	private int					m_iMaxRowsAllowed = -1;
	private int					m_iLastColoredRow;
	private int					m_iLastColoredCol;
	private Timer				tSelect;
	private Timer				tInitLayout;	
	protected bool				m_bCellSelect;
	protected bool				m_bAllRowsCanBeEmpty = true;
	protected double			m_dNotDeletableValueMin = 0;
	protected double			m_dNotDeletableValueMax = 100;
	/// <summary>
	/// Set on mouse-down and cleared by any mouse move, so only a right click without dragging
	/// raises ShowContextMenu.
	/// </summary>
	private bool				m_bMouseClicked = false;
	/// <summary>
	/// Set by this grid's Click and cleared by every left-button-down message in the application,
	/// so it is true only while this grid received the latest click.
	/// </summary>
	private bool				m_bDataGridClicked = false;
	/// <summary>
	/// Default 13; OnPaint overwrites it with the measured caption height when row headers are
	/// visible.
	/// </summary>
	private int					iColumnHeaderHeight = 13;
	/// <summary>
	/// Recomputed on every paint; while true, mouse-downs on cells are not passed to the base grid.
	/// </summary>
	private bool				bAllColumnsReadonly = false;
	/// <summary>
	/// Suppresses the final refresh in the RowChanged handler while OnLeave moves the current cell.
	/// </summary>
	private bool				bNoRefresh = false;
	/// <summary>
	/// Win32 message numbers compared in PreFilterMessage.
	/// </summary>
	private const int			WM_KEYDOWN	 = 0x100;
	private const int			WM_KEYUP     = 0x101;
	private const int			WM_LBUTTONDOWN	 = 0x201;

	/// <summary>
	/// With several handlers attached, only the return value of the last one decides.
	/// </summary>
	public delegate bool CurrentLineDeletingEvent(System.Object sender);
	/// <summary>
	/// Pre deleting event
	/// return = false: line will not deleted
	/// </summary>
	[Description("Pre deleting event\nreturn = false: line will not deleted")]
	[Browsable(true)]
	public event CurrentLineDeletingEvent CurrentLineDeleting;

	/// <summary>
	/// Raised after every attempt, with false when the handler vetoed or the row was protected.
	/// </summary>
	public delegate void CurrentLineDeletedEvent(System.Object sender, bool bDeleted);
	/// <summary>
	/// Post deleteing event
	/// 2nd parameter: true: line is deleted
	/// </summary>
	[Description("Post deleteing event\n2nd parameter: true: line is deleted")]
	[Browsable(true)]
	public event CurrentLineDeletedEvent CurrentLineDeleted;

	public delegate void ShowContextMenuEvent(System.Object sender, System.Drawing.Point pCurrentPosition);
	/// <summary>
	/// Message to show the context menu
	/// </summary>
	[Browsable(true)]
	[Description("Message to show the context menu")]
	public event ShowContextMenuEvent ShowContextMenu;

	/// <summary>
	/// Raised after deletes, row changes, clears and when focus leaves the grid.
	/// </summary>
	public delegate void VerifyAndRefreshDataEvent(System.Object sender);
	/// <summary>
	/// To verify and refresh the data
	/// </summary>
	[Browsable(true)]
	[Description("To verify and refresh the data")]
	public event VerifyAndRefreshDataEvent VerifyAndRefreshData;

	public delegate void DataTableClearedEvent(System.Object sender);
	/// <summary>
	/// Post Clear DataTable event
	/// </summary>
	[Description("Post Clear DataTable event")]
	[Browsable(true)]
	public event DataTableClearedEvent DataTableCleared;

	/// <summary>
	/// Builds this grid from an existing DataGrid by copying its appearance, layout, parent and
	/// binding. The selection and layout timers and the Click handler are created as in the
	/// parameterless constructor.
	/// </summary>
	public DataGridWithVertScrollBar(DataGrid dg)
	{
		AccessibleDefaultActionDescription	= dg.AccessibleDefaultActionDescription;
		AccessibleDescription 				= dg.AccessibleDescription;
		AccessibleName 						= dg.AccessibleName;
		AccessibleRole 						= dg.AccessibleRole;
		AllowDrop 							= dg.AllowDrop;
		AllowDrop 							= dg.AllowDrop;
		AllowNavigation						= dg.AllowNavigation;
		AllowSorting						= dg.AllowSorting;
		AlternatingBackColor				= dg.AlternatingBackColor;
		Anchor								= dg.Anchor;
		BackColor 							= dg.BackColor;
		BackgroundColor						= dg.BackgroundColor;
		BindingContext						= dg.BindingContext;
		BorderStyle							= dg.BorderStyle;
		Bounds 								= dg.Bounds;
		CaptionBackColor					= dg.CaptionBackColor;
		CaptionFont							= dg.CaptionFont;
		CaptionForeColor					= dg.CaptionForeColor;
		CaptionText							= dg.CaptionText;
		CaptionVisible						= dg.CaptionVisible;
		Capture								= dg.Capture;
		CausesValidation					= dg.CausesValidation;
		ClientSize							= dg.ClientSize;
		ColumnHeadersVisible				= dg.ColumnHeadersVisible;
		ContextMenu							= dg.ContextMenu;
		DataMember							= dg.DataMember;
		// Resolves to this class's DataSource property, so a DataTable source gets its row
		// handlers hooked.
		DataSource							= dg.DataSource;
		Dock								= dg.Dock;
		Enabled								= dg.Enabled;
		FlatMode							= dg.FlatMode;
		Font								= dg.Font;
		ForeColor							= dg.ForeColor;
		GridLineColor						= dg.GridLineColor;
		GridLineStyle						= dg.GridLineStyle;
		HeaderBackColor						= dg.HeaderBackColor;
		HeaderFont							= dg.HeaderFont;
		HeaderForeColor						= dg.HeaderForeColor;
		Height								= dg.Height;
		ImeMode								= dg.ImeMode;
		IsAccessible						= dg.IsAccessible;
		Left								= dg.Left;
		LinkColor							= dg.LinkColor;
		Location							= dg.Location;
		Name								= dg.Name;
		// Assigning Parent adds this grid to the source grid's container, next to the source grid.
		Parent								= dg.Parent;
		ParentRowsBackColor					= dg.ParentRowsBackColor;
		ParentRowsForeColor					= dg.ParentRowsForeColor;
		ParentRowsLabelStyle				= dg.ParentRowsLabelStyle;
		ParentRowsVisible					= dg.ParentRowsVisible;
		PreferredColumnWidth				= dg.PreferredColumnWidth;
		PreferredRowHeight					= dg.PreferredRowHeight;
		ReadOnly							= dg.ReadOnly;
		Region								= dg.Region;
		RightToLeft							= dg.RightToLeft;
		RowHeadersVisible					= dg.RowHeadersVisible;
		RowHeaderWidth						= dg.RowHeaderWidth;
		SelectionBackColor					= dg.SelectionBackColor;
		SelectionForeColor					= dg.SelectionForeColor;
		Site								= dg.Site;
		Size								= dg.Size;
		TabIndex							= dg.TabIndex;
		TabStop								= dg.TabStop;
		Tag									= dg.Tag;
		Top									= dg.Top;
		Visible								= dg.Visible;
		Width								= dg.Width;

		// ShowScrollBars puts the bar back whenever its visibility changes.
		VertScrollBar.Visible				= true;
		VertScrollBar.VisibleChanged		+= new System.EventHandler(ShowScrollBars);

		m_iaErrorListRow					= new int[0];
		m_iaErrorListCol					= new int[0];
		m_bCellSelect						= false;
		// tSelect and tInitLayout are one-shot: each Tick handler stops its timer first.
		tSelect								= new Timer();
		tSelect.Interval					= 50;
		tSelect.Tick						+= new System.EventHandler(tSelect_Tick);
		tInitLayout							= new Timer();
		tInitLayout.Interval				= 100;
		tInitLayout.Tick					+= new EventHandler(tInitLayout_Tick);
		this.Click							+= new System.EventHandler(DataGridWithVertScrollBar_Click);
		
		// The filter sees every message of the application's message loop, not just this grid's.
		Application.AddMessageFilter(this);
	}

	public DataGridWithVertScrollBar()
	{
		VertScrollBar.Visible				= true;
		VertScrollBar.VisibleChanged		+= new System.EventHandler(ShowScrollBars);
		m_iaErrorListRow					= new int[0];
		m_iaErrorListCol					= new int[0];
		m_bCellSelect						= false;
		tSelect								= new Timer();
		tSelect.Interval					= 50;
		tSelect.Tick						+= new System.EventHandler(tSelect_Tick);
		tInitLayout							= new Timer();
		tInitLayout.Interval				= 100;
		tInitLayout.Tick					+= new EventHandler(tInitLayout_Tick);
		this.Click							+= new System.EventHandler(DataGridWithVertScrollBar_Click);
		
		Application.AddMessageFilter(this);
	}

	/// <summary>
	/// The filter is removed before base disposal so PreFilterMessage no longer runs for this
	/// instance.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		Application.RemoveMessageFilter(this);
		base.Dispose(disposing);
	}

	/// <summary>
	/// Header clicks reach the base grid, which sorts, only when AllowSorting is set. Left clicks
	/// on a cell enter cell-select mode and reach the base only when the grid and its columns are
	/// editable. Any exception is swallowed.
	/// </summary>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		m_bCellSelect = false;
		m_bMouseClicked = true;
		try
		{
			Point pCurrentPosition = new Point(e.X, e.Y);
			DataGrid.HitTestInfo hti =  HitTest(pCurrentPosition);
			if(hti.Type == DataGrid.HitTestType.ColumnHeader && (int)e.Button == (int)MouseButtons.Left)
			{
				if(!AllowSorting) return;
				base.OnMouseDown(e);
				this.Refresh();
			}
			else if(hti.Type == DataGrid.HitTestType.Cell	 && (int)e.Button == (int)MouseButtons.Left)
			{
				m_bCellSelect = true;
				BindingManagerBase b = this.BindingContext[DataSource, DataMember];					
				if(!ReadOnly && !bAllColumnsReadonly) base.OnMouseDown(e);
			}
			else base.OnMouseDown(e);
		}
		catch
		{
		}
	}
	
	protected override void OnMouseUp(MouseEventArgs e)
	{
		if(m_bMouseClicked && (int)e.Button==(int)MouseButtons.Right)
			if(ShowContextMenu!=null) ShowContextMenu(this,new Point(e.X,e.Y));
		base.OnMouseUp(e);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		m_bMouseClicked = false;
		base.OnMouseMove (e);
	}
	protected override void OnPaint(PaintEventArgs e)
	{
		try
		{
			int iCaptionHeight = ColumnHeaderHeight;
			if(!VertScrollBar.Visible) VertScrollBar.Visible = true;
		
			// The row list is kept before setColumnHeaderSize runs; if the error list changed
			// meanwhile, the base paint is repeated so the base drawing matches the current list.
			int[] iErrorListBefore = m_iaErrorListRow;
			setColumnHeaderSize();
			base.OnPaint(e);
			if(iErrorListBefore.Length != m_iaErrorListRow.Length)  base.OnPaint(e);
			else 
			{
				for(int i = 0; i < m_iaErrorListRow.Length; i++)
				{
					if(iErrorListBefore[i] != m_iaErrorListRow[i])
					{
						base.OnPaint(e);
						break;
					}
				}	
			}
			try 
			{
				// A non-DataTable source makes this cast throw; the catch logs it and skips all
				// custom drawing.
				DataTable dt = (DataTable)DataSource;
				if(dt != null)
				{
					if(m_iColumnNrForRowHeader >= 0)
					{
						string smstr = dt.Columns[m_iColumnNrForRowHeader].Caption;
						SizeF size =  e.Graphics.MeasureString(smstr, Font);
						if(RowHeadersVisible)
						{
							// The row-header column caption is centered in the row-header area, 25
							// pixels down with the caption bar shown and 7 without.
							if(CaptionVisible)
								e.Graphics.DrawString(smstr, Font, new System.Drawing.SolidBrush(ForeColor), 
									RowHeaderWidth / 2 - size.Width / 2, 25);
							else
								e.Graphics.DrawString(smstr, Font, new System.Drawing.SolidBrush(ForeColor), 
									RowHeaderWidth / 2 - size.Width / 2, 7);
						}
					}
					string sFirstCaption = "";
					int iFirstCaptionStart = 0;
					int iFirstCaptionEnd = 0;
					int iHeigherCaption = 0;
					// With row headers visible, the height starts at 0 and grows to the tallest
					// caption; otherwise the current height is kept.
					iCaptionHeight = RowHeadersVisible ? 0 : ColumnHeaderHeight;

					// One caption containing a line break pushes every lower caption line down 15
					// pixels to make room for the upper line.
					for(int i = 0; i < dt.Columns.Count; i++)
					{
						int iTemp = dt.Columns[i].Caption.IndexOf('\n');
						if(iTemp >= 0)
						{
							iHeigherCaption = 15;
							break;
						}																								
					}
					// This local shadows the field. A column counts as read-only if its style is
					// read-only or its cell is zero width. A column without a style makes the
					// result false.
					bool bAllColumnsReadonly = true;
					for(int i = 0; i < dt.Columns.Count; i++)
					{
						Rectangle b = GetCellBounds(0, i);
						if(TableStyles.Count > 0 && TableStyles[0].GridColumnStyles.Count > i)
							bAllColumnsReadonly &= TableStyles[0].GridColumnStyles[i].ReadOnly || b.Width <= 0;
						else bAllColumnsReadonly = false;
															 
						if(b.Width > 0)
						{
							string sActualCaption = dt.Columns[i].Caption;
							string sActualFirstCaption = "";
							// "Group\nName" splits into the upper line "Group" and the lower line
							// "Name"; a caption without a break has an empty upper line.
							int iTemp = sActualCaption.IndexOf('\n');
							if(iTemp >= 0)
							{
								sActualFirstCaption = sActualCaption.Substring(0, iTemp);
								if(iTemp < sActualCaption.Length)
									sActualCaption = sActualCaption.Substring(iTemp + 1);
								else
									sActualCaption = "";
							}
							SizeF size = e.Graphics.MeasureString(sActualCaption, Font);
							if(RowHeadersVisible)
							{
								// The width is the text plus 10 pixels, clipped to the column. A
								// clipped caption is re-measured with that width so it wraps. For
								// example, a wrapped height of 26 under an upper line gives 15 +
								// 27 + 2 = 44 pixels.
								float fWidth = size.Width + 10f;
								if(fWidth > b.Width)
								{
									fWidth = b.Width;
									size = e.Graphics.MeasureString(sActualCaption, Font, (int)fWidth);
								}	
								int iTempCaptionHeight = iHeigherCaption + (int)(size.Height + 1.5) + 2;
								if(iTempCaptionHeight > iCaptionHeight) iCaptionHeight = iTempCaptionHeight;
								if(CaptionVisible)
									e.Graphics.DrawString(sActualCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
										new Rectangle(new Point((int)(b.Left + b.Width / 2 - fWidth / 2), 25 + iHeigherCaption), 
										new Size((int)fWidth, (int)size.Height)));
								else
									e.Graphics.DrawString(sActualCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
										new Rectangle(new Point((int)(b.Left + b.Width / 2 - fWidth / 2), 7 + iHeigherCaption), 
										new Size((int)fWidth, (int)size.Height)));
								// When the upper line changes, the finished group is painted
								// across its span: header background first, then the text
								// centered. Columns with an empty upper line close a group without
								// drawing one.
								if(sFirstCaption != sActualFirstCaption)
								{
									if(sFirstCaption != "")
									{
										size = e.Graphics.MeasureString(sFirstCaption, Font);
										if(CaptionVisible)
										{
											e.Graphics.FillRectangle(new System.Drawing.SolidBrush(HeaderBackColor), 
												new Rectangle(new Point(iFirstCaptionStart, 21), 
												new Size(iFirstCaptionEnd - iFirstCaptionStart, 16)));
											e.Graphics.DrawString(sFirstCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
												new Rectangle(new Point(iFirstCaptionStart + (iFirstCaptionEnd - iFirstCaptionStart) / 2 -
												(int)(size.Width + 1.5) / 2, 23), new Size((int)(size.Width + 1.5), 
												(int)(size.Height + 1.5) + 4)));
										}
										else
										{
											e.Graphics.FillRectangle(new System.Drawing.SolidBrush(HeaderBackColor), 
												new Rectangle(new Point(iFirstCaptionStart, 3), 
												new Size(iFirstCaptionEnd - iFirstCaptionStart, 16)));
											e.Graphics.DrawString(sFirstCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
												new Rectangle(new Point(iFirstCaptionStart + (iFirstCaptionEnd - iFirstCaptionStart) / 2 -
												(int)(size.Width + 1.5) / 2, 5), new Size((int)(size.Width + 1.5), 
												(int)(size.Height + 1.5) + 4)));
										}
									}
									iFirstCaptionStart = b.Left;
									sFirstCaption = sActualFirstCaption;
								}
								// Each further column with the same upper line stretches the group
								// to its right edge.
								iFirstCaptionEnd = b.Right;
							}
						}
					}
					// The last open group is painted here, as no later column change flushes it.
					if(sFirstCaption != "")
					{
						SizeF size = e.Graphics.MeasureString(sFirstCaption, Font);
						if(CaptionVisible)
						{
							e.Graphics.FillRectangle(new System.Drawing.SolidBrush(HeaderBackColor), 
												new Rectangle(new Point(iFirstCaptionStart, 21), 
												new Size(iFirstCaptionEnd - iFirstCaptionStart, 16)));
							e.Graphics.DrawString(sFirstCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
								new Rectangle(new Point(iFirstCaptionStart
								+ (iFirstCaptionEnd - iFirstCaptionStart) / 2 - (int)(size.Width + 1.5) / 2,
								23), new Size((int)(size.Width + 1.5), (int)(size.Height + 1.5) + 4)));
						}
						else
						{
							e.Graphics.FillRectangle(new System.Drawing.SolidBrush(HeaderBackColor), 
								new Rectangle(new Point(iFirstCaptionStart, 3), 
								new Size(iFirstCaptionEnd - iFirstCaptionStart, 16)));
							e.Graphics.DrawString(sFirstCaption, Font, new System.Drawing.SolidBrush(ForeColor), 
								new Rectangle(new Point(iFirstCaptionStart
								+ (iFirstCaptionEnd - iFirstCaptionStart) / 2 - (int)(size.Width + 1.5) / 2,
								5), new Size((int)(size.Width + 1.5), (int)(size.Height + 1.5) + 4)));
						}
					}
					// Only rows whose first cell lies below the header get a label. The bound
					// grows by 20 pixels when the caption bar shows. The label is right-aligned 4
					// pixels inside the row header.
					for(int i = 0; i < dt.Rows.Count; i++)
					{
						Rectangle cellBounds = GetCellBounds(i, 0);
						if(cellBounds.Y > iCaptionHeight + (CaptionVisible?20:0))
						{
							string sActual;
							if(m_iColumnNrForRowHeader >= 0)
								sActual = this[i, m_iColumnNrForRowHeader].ToString();
							else 
								sActual = (i + 1).ToString();
							SizeF size = e.Graphics.MeasureString(sActual, Font);
							e.Graphics.DrawString(sActual, Font, new System.Drawing.SolidBrush(ForeColor), 
								RowHeaderWidth - size.Width - 4, cellBounds.Y + 2);

							// The error icon is drawn at x = 8 in the row header for every row
							// listed in the error row list.
							if(m_iconError != null)
								for(int n = 0; n < m_iaErrorListRow.Length; n++)
								{
									if(m_iaErrorListRow[n] == i)
									{
										e.Graphics.DrawIcon(m_iconError, new Rectangle(8, cellBounds.Y + 1, 14, 14 ));
									}
								}
						}
					}
					this.bAllColumnsReadonly = bAllColumnsReadonly;
				}

				// The setter calls OnLayout, which pushes the new height into the base grid and
				// restarts the refresh timer. A changed height therefore leads to one repaint at
				// the new size.
				if(iCaptionHeight != ColumnHeaderHeight) ColumnHeaderHeight = iCaptionHeight;				
			}
			catch (Exception exp)
			{
				System.Diagnostics.Debug.WriteLine("OnPaint() Error: " + exp.Message, "DataGridWithVertScrollBar");
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Places the bar along the right inner edge. For example, a 300x200 client area, a 17-pixel
	/// bar and a visible caption give location (281, 21) and size 17x177.
	/// </summary>
	private void ShowScrollBars(System.Object sender, EventArgs e)
	{
		try 
		{
			if(Visible && !VertScrollBar.Visible)
			{
				int width = VertScrollBar.Width;
				VertScrollBar.Location = new System.Drawing.Point(ClientRectangle.Width - width - BORDEREIGHT,
					(CaptionVisible ? CAPTIONHEIGHT : 0) + BORDEREIGHT);
				VertScrollBar.Size = new System.Drawing.Size(width, ClientRectangle.Height - 
					(CaptionVisible ? CAPTIONHEIGHT : 0) - 2 * BORDEREIGHT);
				VertScrollBar.Show();
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// The width left after row header, scroll bar, 5 pixels and 30 per colored bool column is
	/// split evenly among the other visible columns, capped at 100. For example, width 500, row
	/// header 35, bar 17, one bool and three other columns give (500 - 87) / 3 = 137, capped to
	/// 100. Zero-width columns stay hidden.
	/// </summary>
	protected override void OnResize(EventArgs e)
	{
		try
		{
			if(TableStyles.Count > 0)
			{
				GridColumnStylesCollection cols = TableStyles[0].GridColumnStyles;
				int iColumns = 0;
				int iBordersWidth = RowHeaderWidth+5;
				iBordersWidth += VertScrollBar.Width;
				foreach (DataGridColumnStyle colstyle in cols)
					if(colstyle.Width > 0)
					if(colstyle is DataGridColoredBoolColumn)
						iBordersWidth += 30;
					else iColumns++;
				foreach (DataGridColumnStyle colstyle in cols)
				{
					int iWidth = (Width - iBordersWidth) / iColumns; // 100 max width
					if(iWidth > 100) iWidth = 100;
					if(colstyle.Width > 0)
						if(colstyle is DataGridColoredBoolColumn)
							colstyle.Width = 30;
						else
							colstyle.Width = iWidth;
				}
			}
		}
		catch
		{
		}
		base.OnResize (e);
	}
	/// <summary>
	/// Moving left steps to col - 1, or from column 0 wraps to the last column of the previous row.
	/// Moving right steps to col + 1, or from the last column wraps to column 0 of the next row.
	/// </summary>
	protected override void OnCurrentCellChanged(EventArgs e)
	{
		// jump over readonly or invisible cells
		try
		{
			DataGridCell currentCell = CurrentCell;
			int row = CurrentCell.RowNumber;
			int col = CurrentCell.ColumnNumber;
			DataGridColumnStyle		col1		= TableStyles[0].GridColumnStyles[col];
			int cols = TableStyles[0].GridColumnStyles.Count - 1;
			int rows = ((DataTable)DataSource).Rows.Count - 1;
			// current cell
			int yTemp = col;
			int xTemp = row;
			if(col1.ReadOnly || col1.Width == 0)
			{
				// A jump of more than one column means the base grid wrapped, so the direction is
				// inverted. For example, from column 0 to column 4 (cols = 4) sets the last column
				// to 5, and the read-only column 4 then steps left to column 3.
				if(System.Math.Abs(col - m_iLastCol) > 1)
				{
					if(col > m_iLastCol) m_iLastCol = cols+1;
					else if(col < m_iLastCol) m_iLastCol = -1;
				}
				if(col < m_iLastCol)
				{
					if(col == 0 || col == cols+1)
						if(row > 0)
						{
							xTemp = row - 1;
							yTemp = cols;
						}
						else yTemp = col + 1;
					else
						yTemp = col - 1;
				}
				else if(col > m_iLastCol)
				{
					if(col == cols || col == -1)
						if(row <= rows + 1)
						{
							xTemp = row + 1;
							yTemp = 0;
						}
						else yTemp = col - 1;
					else
						yTemp = col + 1;
				}
			}
			bool bFineWithMe = true;
			// Assigning CurrentCell re-enters this method for the chosen cell, which may skip
			// again until an acceptable cell is reached.
			if(row != xTemp || col != yTemp)
			{
				m_iLastRow = row;
				m_iLastCol = col;
				m_iStayAtThisRow = xTemp;
				CurrentCell = new DataGridCell(xTemp, yTemp);
			}
			else
			{
				// In the re-entrant call, a pending skip that changed rows is finished here.
				// Landing on the row one past the table's end selects it via tSelect if
				// MaxRowsAllowed permits. Otherwise the cell is reassigned on the remembered row,
				// and the base notification is held back.
				if(m_iStayAtThisRow != -1 && m_iStayAtThisRow != m_iLastRow)
				{
					if(m_iStayAtThisRow == ((DataTable)DataSource).Rows.Count)
					{
						// For example, with MaxRowsAllowed 10, a target row 10 is not selected.
						if(m_iMaxRowsAllowed==-1 || m_iStayAtThisRow< m_iMaxRowsAllowed)
						{
							m_iRowToSelect = m_iStayAtThisRow;
							tSelect.Start();
							// deaktivate edit the line before create a new line
							Select(m_iStayAtThisRow);
						}
					}
					else
					{
						CurrentCell = new DataGridCell(m_iStayAtThisRow, yTemp);
						m_iLastRow = m_iStayAtThisRow;
						bFineWithMe = false;
					}
				}
				else if(m_iStayAtThisRow == -1 && row == m_iLastRow && col == m_iLastCol)
				{
					CurrentCell = new DataGridCell(((DataTable)DataSource).Rows.Count - 1, col);
					bFineWithMe = false;
				}
				// The base grid is notified only for accepted cells, and the skip state is reset
				// then.
				if(bFineWithMe)
				{
					base.OnCurrentCellChanged(e);
					m_iLastRow = row;
					m_iLastCol = col;
					m_iStayAtThisRow = -1;
				}
			}
		}
		catch
		{
			// Any failure, such as a missing table style, falls back to plain base behavior.
			base.OnCurrentCellChanged(e);
		}
	}

	protected override void OnLayout(LayoutEventArgs levent)
	{
		try
		{
			// The null check covers layout calls that arrive before the constructor creates the
			// timer. Restarting the timer on each layout means a burst of layouts yields one
			// refresh 100 ms after the last.
			if(tInitLayout != null)
			{
				tInitLayout.Stop();
				tInitLayout.Start();
			}
			setColumnHeaderSize();
			base.OnLayout(levent);
		}
		catch
		{
		}
	}

	private void tInitLayout_Tick(object sender, EventArgs e)
	{
		tInitLayout.Stop();
		try
		{ 
			this.Refresh();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Begins and ends the ISupportInitialize pair on this grid with nothing set in between.
	/// </summary>
	private void InitializeComponent()
	{
		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this)).EndInit();
	}

	/// <summary>
	/// No range check here: an index outside the table makes OnPaint's lookup throw, and its custom
	/// drawing stops for that paint.
	/// </summary>
	public int RowHeaderColNr 
	{ 
		get {return m_iColumnNrForRowHeader;}
		set {m_iColumnNrForRowHeader = value;}
	}

	/// <summary>
	/// Rows with Error marker
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public int[] ErrorListRow 
	{ 
		get {return m_iaErrorListRow;}
		set {m_iaErrorListRow = value;}
	}
	/// <summary>
	/// Corresponding columns with Error marker
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public int[] ErrorListCol 
	{ 
		// Must be empty or at least as long as ErrorListRow; a shorter nonempty list throws inside
		// MyGetColorRowCol, which then returns the color reached so far.
		get {return m_iaErrorListCol;}
		set {m_iaErrorListCol = value;}
	}
	public System.Drawing.Icon ErrorIcon
	{ 
		get {return m_iconError;}
		set {m_iconError = value;}
	}
	/// <summary>
	/// Reapplies the OnResize width split without a size change.
	/// </summary>
	public void ResizeColumns()
	{
		OnResize(new EventArgs());
	}
	/// <summary>
	/// set true for editing a single cell
	/// set false for editing the complete line
	/// </summary>
	[Browsable(false)]
	public bool CellSelected 
	{ 
		// True after a left mouse-down on a cell, false after any other mouse-down.
		get {return m_bCellSelect;}
	}
	/// <summary>
	/// true: All lines can be empty
	/// false: the first line with the value "NotDeletableValueMin"
	/// and the last line with the value "NotDeletableValueMax"
	/// are protected from deleting
	/// </summary>
	[Browsable(true)]
	[Description("true: All lines can be empty\nfalse: the first line with the value \"NotDeletableValueMin\"\nand the last line with the value \"NotDeletableValueMax\"\nare protected from deleting")]
	[Category("Line Deleting")]
	public bool AllRowsCanBeEmpty
	{ 
		get {return m_bAllRowsCanBeEmpty;}
		set {m_bAllRowsCanBeEmpty = value;}
	}
	/// <summary>
	/// Value to protect the first line
	/// </summary>
	[Description("Value to protect the first line")]
	[Category("Line Deleting")]
	[Browsable(true)]
	public double NotDeletableValueMin
	{ 
		get {return m_dNotDeletableValueMin;}
		set {m_dNotDeletableValueMin = value;}
	}
	/// <summary>
	/// Value to protect the last line
	/// </summary>
	[Description("Value to protect the last line")]
	[Browsable(true)]
	[Category("Line Deleting")]
	public double NotDeletableValueMax
	{ 
		get {return m_dNotDeletableValueMax;}
		set {m_dNotDeletableValueMax = value;}
	}
	/// <summary>
	/// Return the BackColor of the cell range
	/// </summary>
	public Color MyGetColorRowCol(int row, int col)
	{
		Color	bColor = Color.White;
		try
		{
			BindingManagerBase m = this.BindingContext[DataSource, DataMember];
			if(!Enabled)
				bColor = SystemColors.GrayText;
			if(TableStyles[0].GridColumnStyles[col].ReadOnly)
				bColor = Color.LightGray;
			if(m.Position == row)	bColor = SelectionBackColor;
			for(int i = 0; i < m_iaErrorListRow.Length; i++) 
			{
				if(m_iaErrorListRow[i]==row)
				{
					if(m_iaErrorListCol.Length == 0 || m_iaErrorListCol[i] == col)
					{
						bColor = Color.LightCoral;
					}
				}
			}
		}
		catch
		{
		}
		m_iLastColoredRow = row;
		m_iLastColoredCol = col;
		return bColor;
	}

	/// <summary>
	/// maximun numbers of rows
	/// Default -1 = no limit
	/// </summary>
	public int MaxRowsAllowed
	{
		get {return m_iMaxRowsAllowed;}
		set {m_iMaxRowsAllowed = value;}
	}
	/// <summary>
	/// Runs 50 ms after OnCurrentCellChanged asked for it and moves to column 0 of the remembered
	/// row.
	/// </summary>
	private void tSelect_Tick(object sender, EventArgs e)
	{
		try
		{
			tSelect.Stop();
			CurrentCell = new DataGridCell(m_iRowToSelect, 0);
		}
		catch
		{
		}
	}

	/// <summary>
	/// The key code is the low part of WParam masked with Keys.KeyCode.
	/// </summary>
	public bool PreFilterMessage(ref Message m)
	{
		Keys keyCode = (Keys)((int)(unchecked((long)(int)m.WParam)) & (int)Keys.KeyCode);
		if (m.Msg == WM_LBUTTONDOWN)
		{
			m_bDataGridClicked = false;
		}

		if(m.Msg == WM_KEYDOWN && keyCode == Keys.Delete) 
		{
			// Delete aimed at this grid is swallowed while the first table style is read-only.
			if((m.HWnd == Handle) || (m_bDataGridClicked && ContainsFocus))
			{
				if(TableStyles.Count > 0 && TableStyles[0].ReadOnly) return true;
				DeleteCurrentLine();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The deletion handler can veto. A row is only considered when one of its first three values
	/// is set; a table with fewer than three columns throws and is caught here. Values are compared
	/// rounded to 8 decimals.
	/// </summary>
	public void DeleteCurrentLine()
	{
		bool bDelete = true;
		bool bReallyDelete = false;
		try
		{
			if(CurrentLineDeleting != null) bDelete = CurrentLineDeleting(this);
			if(bDelete)
			{
				BindingManagerBase b;
				DataRow dr;
				b = BindingContext[DataSource, DataMember];				
				dr = ((DataRowView)b.Current).Row;
				// With AllRowsCanBeEmpty false, the first row holding the min value and the last
				// row holding the max value are kept, unless their neighbor holds the same value.
				// For example, with first values 0, 0, 5, 100, min 0 and max 100, row 0 may go but
				// row 3 stays.
				if(!dr.IsNull(0) || !dr.IsNull(1) || !dr.IsNull(2))
					if(m_bAllRowsCanBeEmpty) bReallyDelete = true;
					else
						if(dr[0] is double)
						{
							if(System.Math.Round((double)dr[0],8) == System.Math.Round(m_dNotDeletableValueMin,8))
							{
								int x = b.Position;
								int iPos = -1;
								for(int i = 0; i < b.Count; i++)
								{
									b.Position = i;
									DataRow d = ((DataRowView)b.Current).Row;
									if(d[0] is double) 
										if(System.Math.Round((double)d[0],8) == System.Math.Round(m_dNotDeletableValueMin,8))
										{
											iPos = i;
											break;
										}
								}
								b.Position = x;
								// The current row is the first min row, so it is deleted only if
								// the next row also holds min. The position check keeps it when
								// the position could not advance.
								if(b.Position == iPos)
								{
									bReallyDelete = false;
									b.Position++;
									DataRow d = ((DataRowView)b.Current).Row;
									if(System.Math.Round((double)d[0],8) == 
										System.Math.Round(m_dNotDeletableValueMin,8) && b.Position != x)
										bReallyDelete = true;
									// The binding position is always put back to the row being
									// deleted before dr.Delete.
									b.Position = x;
								}
								else bReallyDelete = true;
							}
							else if(System.Math.Round((double)dr[0],8) == System.Math.Round(m_dNotDeletableValueMax,8))
							{
								int x = b.Position;
								int iPos = -1;
								for(int i = b.Count-1;  i >= 0; i--)
								{
									b.Position = i;
									DataRow d = ((DataRowView)b.Current).Row;
									if(d[0] is double) 
										if(System.Math.Round((double)d[0],8) == System.Math.Round(m_dNotDeletableValueMax,8))
										{
											iPos = i;
											break;
										}
								}
								b.Position = x;
								if(b.Position == iPos)
								{
									bReallyDelete = false;
									b.Position--;
									DataRow d = ((DataRowView)b.Current).Row;
									if(System.Math.Round((double)d[0],8) == 
										System.Math.Round(m_dNotDeletableValueMax,8) && b.Position != x)
										bReallyDelete = true;
									b.Position = x;
								}
								else bReallyDelete = true;
							}
							else bReallyDelete = true;
						}
						else bReallyDelete = true;
				if(bReallyDelete) dr.Delete();
			}
			// Both events fire even when nothing was deleted; an exception earlier in the block
			// skips them and is traced.
			if(CurrentLineDeleted != null) CurrentLineDeleted(this, bReallyDelete);
			if(VerifyAndRefreshData != null) VerifyAndRefreshData(this);
			Refresh();
		}
		catch(Exception exp)
		{
			System.Diagnostics.Trace.WriteLine("DeleteCurrentLine Error: " + exp.Message, "DataGridWithVertScrollBar");
		}
	}

	[Browsable(false)]
	public DataTable DataTableSource
	{
		// Throws for a source that is not a DataTable.
		get { return (DataTable)this.DataSource; }
	}
		
	/// <summary>
	/// Override DataSource to refresh data
	/// </summary>
	[Browsable(true)]
	public new object DataSource
	{
		get { return base.DataSource; }
		set 
		{ 
			// The old table is unhooked first, so handlers are neither doubled nor left on a table
			// no longer shown.
			if(base.DataSource is DataTable)
			{
				(base.DataSource as DataTable).RowChanged -= new DataRowChangeEventHandler(DataGridWithVertScrollBar_RowChanged);
				(base.DataSource as DataTable).RowDeleted -= new DataRowChangeEventHandler(DataGridWithVertScrollBar_RowDeleted);
			};
			base.DataSource = value; 
			if(base.DataSource is DataTable)
			{
				(base.DataSource as DataTable).RowChanged += new DataRowChangeEventHandler(DataGridWithVertScrollBar_RowChanged);
				(base.DataSource as DataTable).RowDeleted += new DataRowChangeEventHandler(DataGridWithVertScrollBar_RowDeleted);
			};
		}
	}
   
	/// <summary>
	/// Counts values that are set and in visible columns. A row with none left is deleted. For
	/// example, a row (DBNull, 5) whose column 1 has width 0 is removed.
	/// </summary>
	private void DataGridWithVertScrollBar_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
	{
		GridColumnStylesCollection cols = TableStyles[0].GridColumnStyles;
        int iTemp = e.Row.ItemArray.Length;
        for(int i = 0; i < e.Row.ItemArray.Length; i++)
			if(e.Row.ItemArray[i] is System.DBNull || cols[i].Width == 0) iTemp--;
        if(iTemp == 0)
        {
			e.Row.Delete();
			Refresh();
        }
		if(VerifyAndRefreshData != null) VerifyAndRefreshData(this);
		if(!bNoRefresh) Refresh();
	}

	private void DataGridWithVertScrollBar_RowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
	{
		if(VerifyAndRefreshData != null) VerifyAndRefreshData(this);
		Refresh();
	}

	protected override void OnLeave(System.EventArgs e)
	{
		base.OnLeave(e);		
		if(VerifyAndRefreshData != null) VerifyAndRefreshData(this);
		// Runs only when the current cell is at or past the table's end, that is on the new-row
		// line.
		if(CurrentCell.RowNumber >= DataTableSource.Rows.Count)
		{
			BindingManagerBase b = BindingContext[DataSource, DataMember];
			if(b.Count > 0)
			{
				DataRow r = ((DataRowView)b.Current).Row;
				if(!r.IsNull(0))
				{
					// When the binding's current row has a first value, the cell moves to row 0,
					// or to row 1 from row 0, with RowChanged refreshes suppressed during the
					// move.
					bNoRefresh = true;
					if(CurrentCell.RowNumber == 0)
						CurrentCell = new DataGridCell(1, 0);
					else
						CurrentCell = new DataGridCell(0, 0);
					bNoRefresh = false;
				}
			}
		}
	}

	/// <summary>
	/// Clears first, then raises DataTableCleared and VerifyAndRefreshData, then repaints.
	/// </summary>
	public void ClearData()
	{
		DataTableSource.Clear();
		if(DataTableCleared != null) DataTableCleared(this);
		if(VerifyAndRefreshData != null) VerifyAndRefreshData(this);
		Refresh();
	}

	private void DataGridWithVertScrollBar_Click(object sender, EventArgs e)
	{
		// Paired with the left-button reset in PreFilterMessage.
		m_bDataGridClicked = true;
	}

	private void setColumnHeaderSize()
	{
		try
		{
			if(this != null)
			{
				// The throwaway grid only supplies the type. The base grid's private
				// headerFontHeight field is read from this instance and overwritten with
				// ColumnHeaderHeight, so the base lays out headers at that height. If the field is
				// not found, nothing changes.
				System.Windows.Forms.DataGrid dummy = new System.Windows.Forms.DataGrid();
				System.Reflection.FieldInfo fieldinfo = dummy.GetType().GetField("headerFontHeight", 
					System.Reflection.BindingFlags.Instance | 
					System.Reflection.BindingFlags.NonPublic);
				if(fieldinfo != null)
				{
					int iTemp = (int)fieldinfo.GetValue(this);
					if(ColumnHeaderHeight >= 0)
						fieldinfo.SetValue(this, ColumnHeaderHeight);
				}
			}
		}
		catch(Exception exp)
		{
			System.Diagnostics.Trace.WriteLine("setColumnHeaderSize Error: " + exp.Message, "DataGridWithVertScrollBar");
		}
	}
	[Browsable(true)]
	[DefaultValue(13)]
	[Description("Sets the column header height in pixels")]
	[Category("Layout")]
	public int ColumnHeaderHeight
	{
		get {return iColumnHeaderHeight;}
		// Every assignment, including OnPaint's, runs the layout path that pushes the height into
		// the base grid.
		set {iColumnHeaderHeight = value; OnLayout(null);}
	}

	/// <summary>
	/// All Columns are readonly
	/// </summary>
	[Browsable(false)]
	[DefaultValue(false)]
	[Description("All Colums are readonly")]
	public bool AllColumnsReadonly
	{
		// Reflects the most recent paint, not the current table styles.
		get {return bAllColumnsReadonly;}
	}
}
}
