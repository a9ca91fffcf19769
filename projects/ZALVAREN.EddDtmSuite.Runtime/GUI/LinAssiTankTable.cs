/*
 * A wizard page that shows a tank's scaled linearisation table (height X, volume Y) in a grid,
 * lets the user add, edit and delete points, choose the scaling unit and decimal format, and save
 * or load the table as a text file. initPage takes the LinTabManager and mode from the
 * LinearizationNavigator and binds the grid with row-changed and row-deleting handlers. Every edit
 * goes from those DataTable events into ltm, which recomputes the tables; the hidden derived
 * columns are then refilled from ltm.PercentTable, and the chart is redrawn. Each grid row keeps
 * in "Id" the index of its point in ltm.ScaledTable, and a row with no Id is one the user just
 * added. bNoRefresh is raised while this code writes rows itself, so its own writes do not come
 * back as user edits.
 */
#region Using-Direktiven

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;


#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Zusammenfassung für LinAssiTankTable.
	/// </summary>
	public class LinAssiTankTable : AssistentPageBase
	{


		#region Variablen-Deklarationen

		/// <summary>
		/// Table style returned by LinAssiTableGrid.Bind; ShowTable hides its columns and
		/// sgScalingfmt_ValueChanged rebuilds them.
		/// </summary>
		private DataGridTableStyle m_dgts;
		private LinTabManager ltm;
		/// <summary>
		/// When true, dtDataTable_RowChanged and dataGrid1_CurrentCellChanged do nothing. Writers
		/// save the old value and restore false only if it was false, so a nested write cannot
		/// clear the flag too early.
		/// </summary>
		private bool bNoRefresh;
		private int LinearizationMode;
		private P3Functions func;
		private DataGridWithVertScrollBar dataGrid1;
		private System.Windows.Forms.PictureBox pictureBoxLtb;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemScaled;
		private System.Windows.Forms.MenuItem menuItemSeparator;
		private System.Windows.Forms.MenuItem menuItemDeleteLine;
		private System.Windows.Forms.MenuItem menuItemDeleteList;
		private System.Windows.Forms.MenuItem menuItemSeparator2;
		private System.Windows.Forms.MenuItem menuItemNew;
		private System.Windows.Forms.MenuItem menuItemSeparator3;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemLoad;
		private System.Windows.Forms.MenuItem menuItemSeparator4;
		private System.Windows.Forms.MenuItem menuItemGetValue;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingUnit;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingfmt;
		private System.Windows.Forms.Label labelInfo;
		
		/// <summary>
		/// Column positions in the grid's DataTable. Only X and Y stay visible; the others are set
		/// to width 0.
		/// </summary>
		int	colVsX	=	0;
		int	colVsY	=	1;
		int	colDist = 2;
		int colFh = 3;
		int colAbglPc = 4;
		int colLinPc = 5;
		int colScaled = 6;
		/// <summary>
		/// Filled by Bind's out parameters. volumeFmt is rebuilt when the scaling format changes.
		/// </summary>
		string	lengthUnit	=	"";
		string	lengthFmt	=	"0.00";
		string	volumeUnit	=	"";
		string	volumeFmt	=	"0.000";

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool bRowChanged = false;
		

		#endregion


		#region Eigenschaften

		#endregion


		#region Methoden

		/// <summary>
		/// Standard-Konstruktor. Erstellt eine neue <see cref="LinAssiTankTable"/>-Instanz
		/// </summary>
		public LinAssiTankTable()
		{
			//
			// Erforderlich für die Unterstützung des Windows Forms-Designers
			//

			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGrid1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar();
			this.pictureBoxLtb = new System.Windows.Forms.PictureBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemScaled = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteLine = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteList = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator3 = new System.Windows.Forms.MenuItem();
			this.menuItemSave = new System.Windows.Forms.MenuItem();
			this.menuItemLoad = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator4 = new System.Windows.Forms.MenuItem();
			this.menuItemGetValue = new System.Windows.Forms.MenuItem();
			this.sgScalingUnit = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgScalingfmt = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.labelInfo = new System.Windows.Forms.Label();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureBoxLtb);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(696, 200);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureBoxLtb, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Controls.Add(this.dataGrid1);
			this.panelEdit.Controls.Add(this.sgScalingfmt);
			this.panelEdit.Controls.Add(this.sgScalingUnit);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(696, 200);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(696, 32);
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// vvoProgressBar1
			// 
			this.vvoProgressBar1.Name = "vvoProgressBar1";
			this.vvoProgressBar1.Size = new System.Drawing.Size(696, 36);
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.AllRowsCanBeEmpty = false;
			this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Control;
			this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dataGrid1.CaptionForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.CaptionText = "Linearisierungstabelle";
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.ErrorIcon = null;
			this.dataGrid1.ErrorListCol = new int[0];
			this.dataGrid1.ErrorListRow = new int[0];
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(320, 72);
			this.dataGrid1.MaxRowsAllowed = -1;
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.NotDeletableValueMax = 0;
			this.dataGrid1.NotDeletableValueMin = 0;
			this.dataGrid1.RowHeaderColNr = -1;
			this.dataGrid1.Size = new System.Drawing.Size(368, 140);
			this.dataGrid1.TabIndex = 1;
			this.dataGrid1.ShowContextMenu += new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar.ShowContextMenuEvent(this.dataGrid1_ShowContextMenu);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// pictureBoxLtb
			// 
			this.pictureBoxLtb.Location = new System.Drawing.Point(390, 8);
			this.pictureBoxLtb.Name = "pictureBoxLtb";
			this.pictureBoxLtb.Size = new System.Drawing.Size(232, 184);
			this.pictureBoxLtb.TabIndex = 3;
			this.pictureBoxLtb.TabStop = false;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemScaled,
																						  this.menuItemSeparator,
																						  this.menuItemDeleteLine,
																						  this.menuItemDeleteList,
																						  this.menuItemSeparator2,
																						  this.menuItemNew,
																						  this.menuItemSeparator3,
																						  this.menuItemSave,
																						  this.menuItemLoad,
																						  this.menuItemSeparator4,
																						  this.menuItemGetValue});
			// 
			// menuItemScaled
			// 
			this.menuItemScaled.Index = 0;
			this.menuItemScaled.Text = "Skaliert";
			this.menuItemScaled.Visible = false;
			// 
			// menuItemSeparator
			// 
			this.menuItemSeparator.Index = 1;
			this.menuItemSeparator.Text = "-";
			this.menuItemSeparator.Visible = false;
			// 
			// menuItemDeleteLine
			// 
			this.menuItemDeleteLine.Index = 2;
			this.menuItemDeleteLine.Text = "Zeile Löschen";
			this.menuItemDeleteLine.Click += new System.EventHandler(this.menuItemDeleteLine_Click);
			// 
			// menuItemDeleteList
			// 
			this.menuItemDeleteList.Index = 3;
			this.menuItemDeleteList.Text = "Tabelle Löschen";
			this.menuItemDeleteList.Click += new System.EventHandler(this.menuItemDeleteList_Click_1);
			// 
			// menuItemSeparator2
			// 
			this.menuItemSeparator2.Index = 4;
			this.menuItemSeparator2.Text = "-";
			this.menuItemSeparator2.Visible = false;
			// 
			// menuItemNew
			// 
			this.menuItemNew.Index = 5;
			this.menuItemNew.Text = "Neu";
			this.menuItemNew.Visible = false;
			// 
			// menuItemSeparator3
			// 
			this.menuItemSeparator3.Index = 6;
			this.menuItemSeparator3.Text = "-";
			// 
			// menuItemSave
			// 
			this.menuItemSave.Index = 7;
			this.menuItemSave.Text = "Tabelle Speichern";
			this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			// 
			// menuItemLoad
			// 
			this.menuItemLoad.Index = 8;
			this.menuItemLoad.Text = "Tabelle Laden";
			this.menuItemLoad.Click += new System.EventHandler(this.menuItemLoad_Click);
			// 
			// menuItemSeparator4
			// 
			this.menuItemSeparator4.Index = 9;
			this.menuItemSeparator4.Text = "-";
			this.menuItemSeparator4.Visible = false;
			// 
			// menuItemGetValue
			// 
			this.menuItemGetValue.Enabled = false;
			this.menuItemGetValue.Index = 10;
			this.menuItemGetValue.Text = "Wert übernehmen";
			this.menuItemGetValue.Visible = false;
			// 
			// sgScalingUnit
			// 
			this.sgScalingUnit.CurrentValue = null;
			this.sgScalingUnit.CurrentValueId = -1;
			this.sgScalingUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgScalingUnit.HelpLink = null;
			this.sgScalingUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgScalingUnit.Label = "Skalierungseinheit";
			this.sgScalingUnit.Location = new System.Drawing.Point(24, 96);
			this.sgScalingUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingUnit.MeasValueStatusSymbolInfo = "";
			this.sgScalingUnit.Name = "sgScalingUnit";
			this.sgScalingUnit.Size = new System.Drawing.Size(320, 24);
			this.sgScalingUnit.Sorted = false;
			this.sgScalingUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingUnit.TabIndex = 7;
			this.sgScalingUnit.ToolTip = null;
			this.sgScalingUnit.ToolTipStatus = null;
			this.sgScalingUnit.ValueChanged += new System.EventHandler(this.sgScalingUnit_ValueChanged);
			// 
			// sgScalingfmt
			// 
			this.sgScalingfmt.CurrentValue = null;
			this.sgScalingfmt.CurrentValueId = -1;
			this.sgScalingfmt.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgScalingfmt.HelpLink = null;
			this.sgScalingfmt.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgScalingfmt.Label = "Skalierungsformat";
			this.sgScalingfmt.Location = new System.Drawing.Point(24, 136);
			this.sgScalingfmt.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingfmt.MeasValueStatusSymbolInfo = "";
			this.sgScalingfmt.Name = "sgScalingfmt";
			this.sgScalingfmt.Size = new System.Drawing.Size(320, 24);
			this.sgScalingfmt.Sorted = false;
			this.sgScalingfmt.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingfmt.TabIndex = 8;
			this.sgScalingfmt.ToolTip = null;
			this.sgScalingfmt.ToolTipStatus = null;
			this.sgScalingfmt.ValueChanged += new System.EventHandler(this.sgScalingfmt_ValueChanged);
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(672, 48);
			this.labelInfo.TabIndex = 9;
			this.labelInfo.Text = "label1";
			// 
			// LinAssiTankTable
			// 
			this.Name = "LinAssiTankTable";
			this.Size = new System.Drawing.Size(696, 432);
			this.Resize += new System.EventHandler(this.LinearizationAssistentTankTablePage2_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Binds the table of the navigator's linearisation to the grid, fills the scaling unit
		/// (volume units) and format lists and shows the table.
		/// </summary>
		protected override bool initPage()
		{
			// Bind must run before ShowTable, because ShowTable uses m_dgts and the grid's
			// DataTableSource.
			ltm = ((LinearizationNavigator)navigator).Ltm;
			LinearizationMode = ((LinearizationNavigator)navigator).LinearizationMode;
			func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
				new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
			LinAssiTableGrid.FillScaling(func, arg, ltm, sgScalingUnit, sgScalingfmt);
			ShowTable(null);
			return true;
		}

		public override bool ValidatePage()
		{
			return true;
		}

		void ShowTable(object eventSender)
		{
			bool wasnorefres = this.bNoRefresh;
			bNoRefresh = true;
			int count = ltm.PercentTable.Pts.Count;
			//percent	 //scaled
			//0			 //max y value
			if (count == 2 && LinearizationMode == 3 && ltm.ScaledTable.Pts[1].Y == 0)
				count = 1;

			DataTable dttbl = dataGrid1.DataTableSource;
			// The rows are rebuilt from ltm each time, so grid rows and ScaledTable indices line
			// up again.
			dttbl.Clear();
			// Hides the helper columns. Format is set so the scaled column follows the current
			// volume format.
			this.m_dgts.GridColumnStyles["Id"].Width = 0;
			m_dgts.GridColumnStyles[colDist].Width = 0;
			m_dgts.GridColumnStyles[colFh].Width = 0;
			m_dgts.GridColumnStyles[colAbglPc].Width = 0;
			m_dgts.GridColumnStyles[colLinPc].Width = 0;
			m_dgts.GridColumnStyles[colScaled].Width = 0;
			((DataGridColoredTextBoxColumn)m_dgts.GridColumnStyles[colScaled]).Format = volumeFmt;

			for (int i = 0; i < count; i++)
			{
				DataRow dr = dttbl.NewRow();

				dr[colVsX]		= ltm.ScaledTable.Pts[i].X;
				dr[colVsY]		= ltm.ScaledTable.Pts[i].Y;

				// The derived values come from the PercentTable point at the same index i as the
				// ScaledTable point.
				float distance = ltm.PercentTable.Pts[i].X;
				dr[colDist]		= ltm.GetDisplayedDistance(distance);
				dr[colFh]		= ltm.GetDisplayedHeight(distance);
				dr[colAbglPc]	= ltm.GetDisplayedPercent(distance);
				dr[colLinPc]	= ltm.GetDisplayedLinPercent(distance);
				dr[colScaled]	= ltm.GetDisplayedScaled(distance);

				// Marks the row as existing point i, so later edits take the change path and not
				// the add path.
				dr["Id"]		= i;

				dttbl.Rows.Add(dr);
			}
			dataGrid1.ResizeColumns();
			ShowPicture();
			if (wasnorefres == false)
				this.bNoRefresh = false;
		}

		
		private void dtDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			Debug.WriteLine("dtDataTable_RowChanged "+bNoRefresh);
			// Ignores events raised while this class fills rows itself.
			if (bNoRefresh == false)
			{
				float x, y;
				DataRow dr = e.Row;
				DataTable dttbl = sender as DataTable;

				// Both values are parsed back from their display text, even for rows that were not
				// edited.
				x = DtmMethodsBase.FloatParse(dr[colVsX].ToString());
				y = DtmMethodsBase.FloatParse(dr[colVsY].ToString());

				int Id = 0;
				bool addortablechanged = false;
				// A row with no Id was typed into the grid's new-row line.
				if (dr["Id"] == DBNull.Value) //add
				{
					bool canceladd = ltm.AddScaledTablePoint(x, y);
					
					// If the added X equals the last point's X, that point is the fictitious one.
					// Its height is pushed to x plus the socket height, with a negative socket
					// height first clamped to 0. For example, x = 2.5 and SocketH = -0.1 lead to
					// ChangeHeight(2.5, Adj0Height, 2.5).
					if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == x)
					{//ficticious Point is changed
						if (ltm.SocketH < 0)
							ltm.SocketH = 0;
						ltm.ChangeHeight(x + ltm.SocketH, ltm.Adj0Height, x);
					}
					addortablechanged |= canceladd;
				}
				else	  //change
				{
					// For an existing point the volume is applied first, then the height. Both
					// compare against ltm's stored values, so an unchanged cell triggers no
					// update.
					Id = (int)dr["Id"];
					if (ltm.ScaledTable.Pts[Id].Y != y)
					{
						ltm.ChangeScaledTablePointVolume(y, Id);
						addortablechanged = true;
					}

					if (ltm.ScaledTable.Pts[Id].X != x)
					{
						ltm.ChangeScaledTablePointHeight(x, Id);
						if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == x)
						{//ficticious Point is changed
							if (ltm.SocketH < 0)
								ltm.SocketH = 0;
							ltm.ChangeHeight(x + ltm.SocketH, ltm.Adj0Height, x);
						}
						addortablechanged = true;
					}
				}

				// Adding or moving a point can shift indices in ScaledTable, so each row is
				// matched again by its X. Only an exact match (AtXPt) gets new derived values and
				// a new Id. Other rows keep their old values.
				if (addortablechanged)
				{
					bool wasnorefres = this.bNoRefresh;
					bNoRefresh = true;
					Id = 0;
					LinTable.Matching svmatch = ltm.ScaledTable.FindXPt(x, out Id);


					// The edited row is refreshed here on its own as well as in the loop below.
					if (svmatch == LinTable.Matching.AtXPt)
					{
						float val = ltm.PercentTable.Pts[Id].X;
						dr[colDist]	= ltm.GetDisplayedDistance(val);
						dr[colFh]	= ltm.GetDisplayedHeight(val);
						dr[colAbglPc]= ltm.GetDisplayedPercent(val);
						dr[colLinPc]	= ltm.GetDisplayedLinPercent(val);
						dr[colScaled]= ltm.GetDisplayedScaled(val);

						ltm.ScaledTable.FindXPt(x, out Id);
						dr["Id"]		= Id;

					}

					foreach (DataRow drow in dttbl.Rows)
					{
						 Id = 0;
						x =	DtmMethodsBase.FloatParse(drow[colVsX].ToString());
						svmatch = ltm.ScaledTable.FindXPt(x, out Id);

						if (svmatch == LinTable.Matching.AtXPt)
						{
							float val = ltm.PercentTable.Pts[Id].X;

							drow[colDist]	= ltm.GetDisplayedDistance(val);
							drow[colFh]		= ltm.GetDisplayedHeight(val);
							drow[colAbglPc]= ltm.GetDisplayedPercent(val);
							drow[colLinPc]	= ltm.GetDisplayedLinPercent(val);
							drow[colScaled]= ltm.GetDisplayedScaled(val);

							ltm.ScaledTable.FindXPt(x, out Id);
							drow["Id"]		= Id;
						}
					}

					if (wasnorefres == false)
						this.bNoRefresh = false;
				}
				// The chart is redrawn after every handled edit, even when nothing in ltm changed.
				ShowPicture();
			}
		}

		private void dtDataTable_RowDeleting(object sender, DataRowChangeEventArgs e)
		{
			int Id = 0;
			// The point to delete is found by the row's X value, not by its Id. Nothing is removed
			// from ltm if no point matches exactly.
			float x = DtmMethodsBase.FloatParse(e.Row[colVsX].ToString());
			LinTable.Matching svmatch = ltm.ScaledTable.FindXPt(x, out Id);

			if (svmatch == LinTable.Matching.AtXPt)
			{
				ltm.DeleteTablePoint(Id);
				// Rows behind the deleted point now refer to one index lower in ltm.ScaledTable.
				bool oldNoRefresh = bNoRefresh;
				bNoRefresh = true;
				foreach (DataRow rowLoop in ((DataTable)sender).Rows)
				{
					if (rowLoop != e.Row && rowLoop.RowState != DataRowState.Deleted
						&& rowLoop["Id"] != System.DBNull.Value && (int)rowLoop["Id"] > Id)
						rowLoop["Id"] = (int)rowLoop["Id"] - 1;
				}
				if (!oldNoRefresh)
					bNoRefresh = false;
				// If the vessel height is now below the 100 % adjustment height, the height is
				// adjusted again.
				if (ltm.VesselH - ltm.Adj100Height < 0)
					ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, ltm.VesselH); //adjust adj100!
			}
			// The chart is redrawn whether or not a point was deleted.
			ShowPicture();
		}

		void ShowPicture()
		{
			// Copies percent X (height %) and Y (volume %) for the chart.
			double[] tpercent = new double[ltm.PercentTable.Pts.Count];
			double[] tscaled = new double[ltm.PercentTable.Pts.Count];
			for (int i = 0; i < ltm.PercentTable.Pts.Count; i++)
			{ 
				tpercent[i] = ltm.PercentTable.Pts[i].X;
				tscaled[i] = ltm.PercentTable.Pts[i].Y;
			}

			try
			{
				// Adjustment marks are given as a percent of vessel height measured from the top
				// distance. For example, MaxDistance 10, AdjDist0 9 and VesselH 8 give 12.5 %.
				float adj0Percent = (ltm.MaxDistance - ltm.AdjDist0) / ltm.VesselH * 100f;
				float adj100Percent = (ltm.MaxDistance - ltm.AdjDist100) / ltm.VesselH * 100f;
				string volumeAxisText = "V %";
				string heightAxisText = "H %";
				if (arg.Dictionary != null)
				{
					// Each axis label is the first letter of a dictionary text followed by " %".
					// With no dictionary, "H %" and "V %" stay.
					heightAxisText = arg.Dictionary.Text("78").Substring(0, 1) + " %";
					volumeAxisText = arg.Dictionary.Text("2610").Substring(0, 1) + " %";
				}
				pictureBoxLtb.Image = LintabGraphFlex80.GetBitmap(tpercent, tscaled, pictureBoxLtb.Width, pictureBoxLtb.Height, Color.White, false, adj0Percent, adj100Percent, heightAxisText, volumeAxisText);
			}
			catch (Exception)
			{
				// Any failure while building the chart, such as an empty dictionary text in
				// Substring, leaves the picture blank and raises no error.
				pictureBoxLtb.Image = null;
			}
		}

		private void sgScalingfmt_ValueChanged(object sender, System.EventArgs e)
		{
			// The selected id is the number of decimals. For example, id 3 gives "0.000".
			volumeFmt="0."+new String('0',sgScalingfmt.CurrentValueId);
			ltm.ScalingFormat = sgScalingfmt.CurrentValueId;
			// The choice is written to ltm and to the device variable, which is marked as changed
			// offline.
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).ValueInt = sgScalingfmt.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).SetOfflineChanged();

			DataTable dataTable = dataGrid1.DataTableSource;

			delegateGetColorRowCol myDelegate = new delegateGetColorRowCol(dataGrid1.MyGetColorRowCol);

			int i=0;
			int MaxColumns = dataTable.Columns.Count;
			// All column styles are rebuilt so that every column picks up the new formats. Percent
			// columns always use two decimals.
			m_dgts.GridColumnStyles.Clear();
			for (i = 0; i < MaxColumns; i++)
			{
				DataGridColoredTextBoxColumn tsColumn = new DataGridColoredTextBoxColumn(myDelegate, i);

				tsColumn.MappingName = dataTable.Columns[i].ColumnName;
				tsColumn.NullText = "";
				tsColumn.Width = 100;
				tsColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				
				if(i==colVsY)
					tsColumn.Format = volumeFmt;
				else if(i==colScaled)
					tsColumn.Format = volumeFmt;
				else if(i==colVsX || i==colDist || i==colFh)
					tsColumn.Format = lengthFmt;
				else if(i==colAbglPc || i==colLinPc)
					tsColumn.Format = "0.00";

				m_dgts.GridColumnStyles.Add(tsColumn);
			}
			// The helper columns are hidden again after the rebuild, as in ShowTable.
			m_dgts.GridColumnStyles[colDist].Width = 0;
			m_dgts.GridColumnStyles[colFh].Width = 0;
			m_dgts.GridColumnStyles[colAbglPc].Width = 0;
			m_dgts.GridColumnStyles[colLinPc].Width = 0;
			m_dgts.GridColumnStyles[colScaled].Width = 0;

			dataGrid1.DataSource = dataTable;
			dataGrid1.TableStyles.Add(m_dgts);

			ShowTable(null);
			return;
		}

		private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
		{
			// Keeps the grid's bottom edge 12 pixels above the bottom of panelEdit.
			dataGrid1.Height = this.panelEdit.Height-dataGrid1.Top-12;
		}


		private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
		{
			// The unit is stored in ltm and in the device variable. HART devices also get an extra
			// level-unit call.
			ltm.ScalingUnit = sgScalingUnit.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt = sgScalingUnit.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).SetOfflineChanged();

			if (func.IsHart(arg))
				func.SetScalingUnitGroupSel_Level(arg);

			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			// The unit text is read back from the variable just written and then shown in the
			// captions of the Y and Scaled columns.
			volumeUnit = unitList.Unit(arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt);
			
			DataTable tbl = (DataTable)dataGrid1.DataSource;
			tbl.Columns["Y"].Caption = arg.Dictionary.Text("2610")+ " ["+ volumeUnit+"]";
			tbl.Columns["Scaled"].Caption = arg.Dictionary.Text("10")+ " ["+ volumeUnit+"]";


			ShowTable(null);
		}

		private void menuItemDeleteList_Click_1(object sender, System.EventArgs e)
		{
			// Only a Yes answer resets the table to a new one spanning MaxDistance and
			// recalculates the scaled tank.
			DialogResult result = arg.Context.SpecificFunctionContext.FdtMessageBox(arg.Dictionary.Text("Dev_sId_121128_120222"), MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
			if(result == DialogResult.Yes)
			{
				ltm.CreateNewTable(ltm.MaxDistance);
				ltm.CalculateToScaledTank();
				ShowTable(null);
			}
		}

		private void dataGrid1_Click(object sender, EventArgs e)
		{
			if( dataGrid1.CurrentRowIndex != dataGrid1.CurrentCell.RowNumber)
				dataGrid1.CurrentRowIndex = dataGrid1.CurrentCell.RowNumber;
			
			bRowChanged = true;
		}

		private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
		{
			// Removes the selected row in the grid.
			dataGrid1.DeleteCurrentLine();
		}

		private void dataGrid1_ShowContextMenu(object sender, Point pCurrentPosition)
		{
			this.contextMenu1.Show(dataGrid1, pCurrentPosition);
			
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			// File access needs private dialogs to be enabled; otherwise only a warning is shown.
			if (arg.Context.PrivateDialogEnabled == false)
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
			}
			else
			{
				SaveFileDialog svFileDlg = new SaveFileDialog();
				svFileDlg.CheckPathExists  = true;
				svFileDlg.ValidateNames = true;
				svFileDlg.OverwritePrompt = true;
				svFileDlg.Filter=@"Table (*.txt) | *.txt";
				svFileDlg.AddExtension = true;
				svFileDlg.DefaultExt = ".txt";
				if(svFileDlg.ShowDialog() == DialogResult.OK)
				{
					//create File
					FileInfo fileRef = new FileInfo(svFileDlg.FileName);
					FileStream stream= fileRef.Create();
					StreamWriter writer = new StreamWriter(stream);
					//write Linearisation table
					for (int i=0;i<this.ltm.ScaledTable.Pts.Count;i++)
					{
						// Each point becomes one line: X in the length format padded to 13
						// characters, a space, then Y in the volume format. For example, X 1.5 and
						// Y 12 give "1.50" followed by padding, then " 12.000".
						string writeStr = this.ltm.ScaledTable.Pts[i].X.ToString(lengthFmt).PadRight(13,' ') +" "+ this.ltm.ScaledTable.Pts[i].Y.ToString(volumeFmt);
						writer.WriteLine(writeStr);
					}
					//close File
					writer.Flush();
					writer.Close();
				}
			}
		}

		private void menuItemLoad_Click(object sender, System.EventArgs e)
		{
			if (arg.Context.PrivateDialogEnabled == false)
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
			}
			else
			{
				bool isok = false;
				OpenFileDialog opFileDlg = new OpenFileDialog();
				opFileDlg.CheckPathExists  = true;
				opFileDlg.ValidateNames = true;
				opFileDlg.Filter=@"Table (*.txt) | *.txt";
				opFileDlg.AddExtension = true;
				opFileDlg.DefaultExt = ".txt";
				if(opFileDlg.ShowDialog() == DialogResult.OK)
				{
					try
					{
						//open File
						FileInfo fileRef = new FileInfo(opFileDlg.FileName);
						FileStream stream= fileRef.OpenRead();
						StreamReader reader = new StreamReader(stream);
						
						//read from File
						string[] values;
						ArrayList pts = new ArrayList();
						float maxX=0; 
						string str = reader.ReadLine();
						while (str != null)
						{
							// Semicolons and tabs become spaces, and double spaces are collapsed
							// until none remain. This lets "1;2", "1\t2" and "1   2" all split
							// into two fields.
							str = str.Replace(";"," ");
							str = str.Replace("\t"," ");
							string str2 = str.Replace("  "," ");
							while (str2!=str)
							{
								str=str2;
								str2 = str.Replace("  "," ");
							}
							str=str2.Trim();
							if (str!="")
							{
								// A line starting with "*", or one that does not have exactly two
								// fields, stops the import with a message. isok is set to false,
								// so no points are applied.
								if (str.StartsWith("*"))
								{
									arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3337"));
									isok = false;
									break;
								}
								values = str.Split(' ');
								if (values.Length != 2)
								{
									arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3337")); //wrong file structure
									isok = false;
									break;
								}
								LinTable.LinPoint Pt = new LinTable.LinPoint((float)DtmMethodsBase.DoubleParse(values[0]),(float)DtmMethodsBase.DoubleParse(values[1]));
								pts.Add(Pt);
								// isok becomes true only once a point with X greater than 0 is
								// read, because maxX starts at 0. A file holding only "0 0" is
								// therefore ignored.
								if (Pt.X > maxX)
								{
									maxX= Pt.X;
									isok = true;
								}
							}
							
							str = reader.ReadLine();
						}
						//close File
						reader.Close();
						//write Linearisation table
						if(isok)
						{
							// A new table spans the largest X read. Points with X 0 are skipped
							// when adding.
							ltm.CreateNewTable(maxX);
							foreach(LinTable.LinPoint Pt in pts)
							{
								if (Pt.X>0)
									ltm.AddScaledTablePoint(Pt.X,Pt.Y);
							}
							ShowTable(null);
						}
					}
					catch
					{
						// Any exception while opening or parsing, such as a number that cannot be
						// parsed, shows a "wrong file" message and changes nothing.
						arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3341")); //wrong file
					}
				}
			}
		}

		private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
		{
			if(!bNoRefresh)
			{
				// The grid is editable unless the current cell is in the last row and that row's
				// first column rounds to 0. Math.Round rounds to a whole number, so a value of 0.4
				// also locks the grid.
				m_dgts.ReadOnly = false;

				int rowCount = dataGrid1.DataTableSource.Rows.Count;
				int col = dataGrid1.CurrentCell.ColumnNumber;
				int row = dataGrid1.CurrentCell.RowNumber;
				if(row == rowCount-1)
					if (Math.Abs(Math.Round((double)dataGrid1[dataGrid1.CurrentCell.RowNumber,0]))<0.000001)
						m_dgts.ReadOnly = true;
			}
		}
		#endregion
	}
}
