/*
 * Shows the linearization table of the navigator's tank model (`ltm`) in an editable grid of
 * scaled points (height X, volume Y) and keeps the grid and `ltm` in step in both directions.
 * `initPage` binds the grid and fills the scaling lists, and `ShowTable` rebuilds every row from
 * `ltm`. The DataTable handlers `dtDataTable_RowChanged` and `dtDataTable_RowDeleting` push user
 * edits back into `ltm`, then refresh the hidden derived columns and the curve drawn by
 * `ShowPicture`. The shared flag `bNoRefresh` stops the row-changed handler from treating the
 * code's own cell writes as user edits. The scaling dropdowns write device variables and reformat
 * the grid, and the context menu clears, saves or loads the table as a text file. `initPage` must
 * run first, because `ltm`, `func` and `m_dgts` are only set there.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Linearization page containing a datagrid.
	/// </summary>
	public class LinAssiTankTableBar80 : AssistentPageBase
	{

        /// <summary>
        /// Table style returned by `LinAssiTableGrid.Bind`; column widths and display formats are
        /// changed on it, and `sgScalingfmt_ValueChanged` rebuilds its column styles.
        /// </summary>
        private System.Windows.Forms.DataGridTableStyle m_dgts;
 
        private LinTabManagerBar ltm = null;
        /// <summary>
        /// Guard flag: while true, `dtDataTable_RowChanged` and `dataGrid1_CurrentCellChanged` do
        /// nothing, so rows filled or updated by code are not fed back into `ltm`.
        /// </summary>
        private bool bNoRefresh;
        /// <summary>
        /// Navigator's linearization mode stored as an int; `ShowTable` compares it with 3 to
        /// decide how many rows to show.
        /// </summary>
        private int LinearizationMode;
        private P3BarFunctions func;
        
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
        private sgDropdownList sgScalingUnit;
        private sgDropdownList sgScalingfmt;
        private System.Windows.Forms.Label labelInfo;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Column positions in the grid's DataTable. Rows and column styles are both indexed by
        /// these, so they must match the column order the table is bound with; only X and Y stay
        /// visible.
        /// </summary>
        private int colVsX = 0;
        private int colVsY = 1;
        private int colDist = 2;
        private int colFh = 3;
        private int colAbglPc = 4;
        private int colLinPc = 5;
        private int colScaled = 6;
        private bool bRowChanged = false;
        /// <summary>
        /// Defaults only; `initPage` overwrites all four through the out parameters of `Bind`, and
        /// `sgScalingfmt_ValueChanged` and `sgScalingUnit_ValueChanged` update the volume pair
        /// later.
        /// </summary>
        private string lengthUnit = "";
        private string lengthFmt = "0.00";
        private string volumeUnit = "";
        private string volumeFmt = "0.000";

		public LinAssiTankTableBar80()
		{    
            InitializeComponent();
        }

		/// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

		
		// ***************************************************************************
        // ***************************************************************************
        // !!!! If you modify the UI Code you will be punished for eternity !!!!
		#region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGrid1 = new DataGridWithVertScrollBar();
            this.pictureBoxLtb = new PictureBox();
            this.contextMenu1 = new ContextMenu();
            this.menuItemScaled = new MenuItem();
            this.menuItemSeparator = new MenuItem();
            this.menuItemDeleteLine = new MenuItem();
            this.menuItemDeleteList = new MenuItem();
            this.menuItemSeparator2 = new MenuItem();
            this.menuItemNew = new MenuItem();
            this.menuItemSeparator3 = new MenuItem();
            this.menuItemSave = new MenuItem();
            this.menuItemLoad = new MenuItem();
            this.menuItemSeparator4 = new MenuItem();
            this.menuItemGetValue = new MenuItem();
            this.sgScalingUnit = new sgDropdownList();
            this.sgScalingfmt = new sgDropdownList();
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
			// lblHdInfo
			//             
			this.lblHdInfo.Name = "lblHdInfo";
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
            this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.sgScalingUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgScalingUnit.HelpLink = null;
            this.sgScalingUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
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
            this.sgScalingfmt.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgScalingfmt.HelpLink = null;
            this.sgScalingfmt.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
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
        /// Binds the table of the navigator's linearisation to the grid, fills the scaling unit (volume units) and format lists and shows the table.
        /// </summary>
        protected override bool initPage()
        {
        	// `ltm` is taken from the navigator, so edits made on this page act on the navigator's
        	// linearization object.
        	ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
        	LinearizationMode = (int)((LinearizationNavigatorBar80)navigator).LinearizationMode;
        	func = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3BarFunctions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
        	// Besides building the columns, the call returns the units and formats and receives
        	// the two row handlers that carry grid edits into `ltm`.
        	m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
        		new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
        	LinAssiTableGrid.FillScaling(func, arg, ltm, sgScalingUnit, sgScalingfmt);
        	// First fill of the grid; it also draws the curve.
        	ShowTable(null);
        	return true;
        }

        public override bool ValidatePage()
        {
            // The page is always accepted; edits are already applied to `ltm` as they happen.
            return true;
        }
 

        /// <summary>
        /// Rebuilds every grid row from `ltm`. The previous guard value is restored only if it was
        /// false, so a caller that already holds the guard keeps it after this returns.
        /// </summary>
        private void ShowTable(object eventSender)
        {
            bool bnr = bNoRefresh;
            bNoRefresh = true;
            int rows = ltm.PercentTable.Pts.Count;
            // In mode 3, a two-point table whose second scaled point has volume 0 is shown as a
            // single row.
            if (rows == 2 && LinearizationMode == 3 && ltm.ScaledTable.Pts[1].Y == 0) { rows = 1; }
            DataTable dtDataTable = dataGrid1.DataTableSource;
            dtDataTable.Clear();

            // Width 0 hides the Id column and the derived columns; they still carry values that
            // `dtDataTable_RowChanged` and `dtDataTable_RowDeleting` rely on.
            m_dgts.GridColumnStyles["Id"].Width = 0;
            m_dgts.GridColumnStyles[colDist].Width = 0;
            m_dgts.GridColumnStyles[colFh].Width = 0;
            m_dgts.GridColumnStyles[colAbglPc].Width = 0;
            m_dgts.GridColumnStyles[colLinPc].Width = 0;
            m_dgts.GridColumnStyles[colScaled].Width = 0;
            ((DataGridColoredTextBoxColumn)m_dgts.GridColumnStyles[colScaled]).Format = volumeFmt;
			
            // Row i pairs scaled point i (X, Y) with percent point i, whose height h yields the
            // derived columns; both tables are indexed in parallel, so they need at least `rows`
            // points each.
            for(int i=0; i<rows; i++)
            {
                DataRow dr = dtDataTable.NewRow();
                dr[colVsX] = ltm.ScaledTable.Pts[i].X;
                dr[colVsY] = ltm.ScaledTable.Pts[i].Y;
                float h = ltm.PercentTable.Pts[i].X;
                dr[colFh] = ltm.GetDisplayedHeight(h);
                dr[colAbglPc] = ltm.GetDisplayedPercent(h);
                dr[colLinPc] = ltm.GetDisplayedLinPercent(h);
                dr[colScaled] = ltm.GetDisplayedScaled(h);
                // Id holds the point's index in `ltm.ScaledTable`; a row without Id (DBNull) is
                // treated as a newly typed row.
                dr["Id"] = i;
                dtDataTable.Rows.Add(dr);
            }

            dataGrid1.ResizeColumns();
			
            ShowPicture();
            if(!bnr) bNoRefresh = false;
        }

        /// <summary>
        /// Applies a user edit of one row to `ltm`. A row without Id becomes a new point, and a row
        /// with Id changes the volume and/or height of that point. When anything changed, the
        /// derived columns and Ids of all rows are recomputed, because a new or moved point can
        /// shift the indices of the others.
        /// </summary>
        private void dtDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("dtDataTable_RowChanged "+ bNoRefresh);
            if(bNoRefresh == false)
            {
                float x, y;
                DataRow dr = e.Row;
                DataTable dt = sender as DataTable;
                x = DtmMethodsBase.FloatParse(dr[colVsX].ToString());
                y = DtmMethodsBase.FloatParse(dr[colVsY].ToString());
                int id = 0;
                bool bModified = false;
                if(dr["Id"] == System.DBNull.Value)
                {
                    bool addOk = ltm.AddScaledTablePoint(x, y);
                    // If the new point is the last one (highest X) and `SocketH` is negative,
                    // `SocketH` is reset to 0.
                    if(ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count-1].X == x && ltm.SocketH < 0)
                        ltm.SocketH = 0;
                    bModified |= addOk;
                }
                else
                {
                    id = (int) dr["Id"];
                    // The volume is applied while `id` still addresses the point. After a height
                    // change the point is located again by X through `FindXPt` rather than by
                    // `id`.
                    if(ltm.ScaledTable.Pts[id].Y != y) 
                    {
                        ltm.ChangeScaledTablePointVolume(y, id);
                        bModified = true;
                    }
                    if(ltm.ScaledTable.Pts[id].X != x)
                    {
                        ltm.ChangeScaledTablePointHeight(x, id);
                        if(ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count-1].X == x && ltm.SocketH < 0)
                            ltm.SocketH = 0;
                        bModified = true;
                    }
                }
                if(bModified)
                {
                    // Writing the derived cells below raises RowChanged again for each row, so the
                    // guard is held for the whole refresh.
                    bool bnr = bNoRefresh;
                    bNoRefresh = true;
                    int findId = 0;
                    LinTable.Matching bFound = ltm.ScaledTable.FindXPt(x, out findId);
                    // Only an exact X match (`AtXPt`) updates the row; otherwise its derived cells
                    // and Id are left as they were.
                    if(bFound == LinTable.Matching.AtXPt)
                    {
                        float h = ltm.PercentTable.Pts[findId].X;
                        dr[colFh] = ltm.GetDisplayedHeight(h);
                        dr[colAbglPc] = ltm.GetDisplayedPercent(h);
                        dr[colLinPc] = ltm.GetDisplayedLinPercent(h);
                        dr[colScaled] = ltm.GetDisplayedScaled(h);
                        ltm.ScaledTable.FindXPt(x, out findId);
                        dr["Id"] = findId;
                    }
                    // Every row is located again by its X value. For example, inserting a point at
                    // X=2 between 1 and 3 moves the X=3 row from index 1 to 2, and this loop
                    // rewrites its Id.
                    foreach(DataRow tableRow in dt.Rows)
                    {
                        findId = 0;
                        x = DtmMethodsBase.FloatParse(tableRow[colVsX].ToString());
                        bFound = ltm.ScaledTable.FindXPt(x, out findId);
                        if(bFound == LinTable.Matching.AtXPt)
                        {
                            float h = ltm.PercentTable.Pts[findId].X;
                            tableRow[colFh] = ltm.GetDisplayedHeight(h);
                            tableRow[colAbglPc] = ltm.GetDisplayedPercent(h);
                            tableRow[colLinPc] = ltm.GetDisplayedLinPercent(h);
                            tableRow[colScaled] = ltm.GetDisplayedScaled(h);
                            ltm.ScaledTable.FindXPt(x, out findId);
                            tableRow["Id"] = findId;
                        }
                    }
                    if(!bnr) bNoRefresh = false;
                }
				
                // The curve is redrawn after every unguarded row change, even when no value
                // differed from `ltm`.
                ShowPicture();
            }
			
        }

        /// <summary>
        /// Removes the point from `ltm` by looking up the deleted row's X value, not its Id. If no
        /// point has exactly that X, `ltm` is left unchanged but the picture is still redrawn.
        /// </summary>
        private void dtDataTable_RowDeleting(object sender, DataRowChangeEventArgs e)
        {
            int id = 0;
            float x = DtmMethodsBase.FloatParse(e.Row[colVsX].ToString());
            LinTable.Matching bFound = ltm.ScaledTable.FindXPt(x, out id);
            if(bFound == LinTable.Matching.AtXPt)
            {
                ltm.DeleteTablePoint(id);
                // Rows behind the deleted point now refer to one index lower in ltm.ScaledTable.
                bool oldNoRefresh = bNoRefresh;
                bNoRefresh = true;
                foreach (DataRow rowLoop in ((DataTable)sender).Rows)
                {
                    // The row being deleted, rows already in Deleted state (their fields cannot be
                    // read) and new rows without an Id are skipped.
                    if (rowLoop != e.Row && rowLoop.RowState != DataRowState.Deleted
                        && rowLoop["Id"] != System.DBNull.Value && (int)rowLoop["Id"] > id)
                        rowLoop["Id"] = (int)rowLoop["Id"] - 1;
                }
                if (!oldNoRefresh)
                    bNoRefresh = false;
            }
            ShowPicture();
        }

        /// <summary>
        /// Draws the percent table as a curve. The two adjustment positions become percent of
        /// vessel height; for example, an `Adj0FromVesselBottom` of 0.5 with a `VesselH` of 10
        /// gives `vzero0` = 5. Any exception leaves the picture box empty.
        /// </summary>
        private void ShowPicture()
        {
            double[] xVals = new double[ltm.PercentTable.Pts.Count];
            double[] yVals = new double[ltm.PercentTable.Pts.Count];
            for(int i=0; i<ltm.PercentTable.Pts.Count ; i++)
            {
                xVals[i] =  ltm.PercentTable.Pts[i].X;
                yVals[i] = ltm.PercentTable.Pts[i].Y;
            }
            try 
			{ 
				float vzero0 = ltm.Adj0FromVesselBottom / ltm.VesselH * 100;
				float vzero100 = ltm.Adj100FromVesselBottom / ltm.VesselH * 100;
				
				string leftText = "H %";
				string rightText = "V %";
				if(this.arg.Dictionary != null)
				{
					// Axis captions use only the first character of each dictionary text, followed
					// by " %"; without a dictionary the fixed "H %" and "V %" are kept.
					rightText = this.arg.Dictionary.Text("78").Substring(0, 1)+ " %";
					leftText = this.arg.Dictionary.Text("2610").Substring(0, 1)+ " %";
				}
				
				pictureBoxLtb.Image = Util.LintabGraphFlex80.GetBitmap(xVals, yVals, 
					pictureBoxLtb.Width, pictureBoxLtb.Height, Color.White, false, vzero0, vzero100, rightText, leftText); 
			}	
            catch(Exception) { pictureBoxLtb.Image = null; }
        }

        /// <summary>
        /// `CurrentValueId` is the number of decimals: 3 gives "0.000", 1 gives "0.0". It must not
        /// be negative, because the string constructor throws on a negative count.
        /// </summary>
        private void sgScalingfmt_ValueChanged(object sender, System.EventArgs e)
        {
            volumeFmt = "0." + new string('0', this.sgScalingfmt.CurrentValueId);
            ltm.ScalingFormat = this.sgScalingfmt.CurrentValueId;
            // The choice is stored in `ltm`, in the device variable, and marked as an offline
            // change.
            arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).ValueInt = sgScalingfmt.CurrentValueId;
            arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).SetOfflineChanged();

            DataTable dt = dataGrid1.DataTableSource;
            delegateGetColorRowCol myGcrc = new delegateGetColorRowCol(dataGrid1.MyGetColorRowCol);
            int colCount = dt.Columns.Count;
            // Column styles are recreated from the DataTable's columns so the new volume format
            // reaches Y and Scaled. X, Dist and Fh use the length format, the two percent columns
            // always show two decimals, and any other column gets no format.
            m_dgts.GridColumnStyles.Clear();
            for (int i = 0; i < colCount; i++)
            {
                DataGridColoredTextBoxColumn colMat = new DataGridColoredTextBoxColumn(myGcrc, i);
                colMat.MappingName = dt.Columns[i].ColumnName;
                colMat.NullText = "";
                colMat.Width = 100;
                colMat.Alignment = HorizontalAlignment.Right;

                if (i == colVsY)
                    colMat.Format = volumeFmt;
                else if(i == colScaled)
                    colMat.Format = volumeFmt;

                else if (i == colVsX || i == colDist || i == colFh)
                    colMat.Format = lengthFmt;

                else if (i == colAbglPc || i == colLinPc)
                    colMat.Format = "0.00";
                
				m_dgts.GridColumnStyles.Add(colMat);
            }
            m_dgts.GridColumnStyles[colDist].Width = 0;
            m_dgts.GridColumnStyles[colFh].Width = 0;
            m_dgts.GridColumnStyles[colAbglPc].Width = 0;
            m_dgts.GridColumnStyles[colLinPc].Width = 0;
            m_dgts.GridColumnStyles[colScaled].Width = 0;
			
            // The grid is rebound to the same table with the rebuilt style, and `ShowTable` then
            // refills the rows and hides Id again.
            dataGrid1.DataSource = dt;
            dataGrid1.TableStyles.Add(m_dgts);
            ShowTable(null);
        }
		
        private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
        {
            // Keeps the grid filling the edit panel below its top edge, with a 12-pixel bottom
            // margin.
            this.dataGrid1.Height = this.panelEdit.Height - this.dataGrid1.Top - 12;
        }

        private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
        {
            // The unit id is written to `ltm` and to the device variable, which is marked as an
            // offline change.
            ltm.ScalingUnit = this.sgScalingUnit.CurrentValueId;
            arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt = this.sgScalingUnit.CurrentValueId;
            arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).SetOfflineChanged();

            if (func.IsHart(arg)) func.SetScalingUnitGroupSel(arg);
            UnitList ul = func.GetUnitList(arg);
            // The unit text is read back through the stored variable value, then shown in brackets
            // in the captions of the Y and Scaled columns.
            this.volumeUnit = ul.Unit(arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt);
            DataTable dt = (DataTable) dataGrid1.DataSource;
            dt.Columns["Y"].Caption = this.arg.Dictionary.Text("2610") + " [" + volumeUnit + "]";
            dt.Columns["Scaled"].Caption = this.arg.Dictionary.Text("10") + " [" + volumeUnit + "]";
            ShowTable(null);
        }

        private void menuItemDeleteList_Click_1(object sender, System.EventArgs e)
        {
          // Only a Yes answer clears the table. It is then recreated for the current vessel height
          // and recalculated into the scaled table before the grid is refilled.
          if (arg.Context.SpecificFunctionContext.FdtMessageBox(arg.Dictionary.Text("Dev_sId_121128_120222"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
          {
            ltm.CreateNewTable(ltm.VesselH);
            ltm.CalculateToScaledTank();
            ShowTable(null);
          }
        }

        /// <summary>
        /// Moves the grid's current row to the clicked cell's row and sets `bRowChanged`.
        /// </summary>
        private void dataGrid1_Click(object sender, System.EventArgs e)
        {
            int iCurLast = dataGrid1.CurrentRowIndex;
            int iCur = dataGrid1.CurrentCell.RowNumber;
            if (iCurLast != iCur)
                dataGrid1.CurrentRowIndex = iCur;
            bRowChanged = true;
        }

        private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
        {
            // The matching point leaves `ltm` only through `dtDataTable_RowDeleting`, which looks
            // it up by the row's X value.
            dataGrid1.DeleteCurrentLine();
        }

        private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition)
        {
            contextMenu1.Show(dataGrid1, pCurrentPosition);
        }

        private void menuItemSave_Click(object sender, System.EventArgs e)
        {
			// File dialogs are offered only when private dialogs are enabled; otherwise a message
			// box is shown instead.
			if (!arg.Context.PrivateDialogEnabled)
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
            else
			{
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.CheckPathExists = true;
				sfd.ValidateNames = true;
				sfd.OverwritePrompt = true;
				sfd.Filter = "Table (*.txt) | *.txt";
				sfd.AddExtension = true;
				sfd.DefaultExt = ".txt";
            
				if(sfd.ShowDialog() == DialogResult.OK)
				{
                    FileInfo  fi = new FileInfo(sfd.FileName);
                    FileStream fs = fi.Create();
                    StreamWriter sw = new StreamWriter(fs);

                    for(int i = 0;i < ltm.ScaledTable.Pts.Count; i++)  
					{
                        // Each scaled point becomes one line: X in the length format padded to 13
                        // characters, a space, then Y in the volume format. For example, X 1.5 and
                        // Y 12 with formats "0.00"/"0.000" give "1.50" followed by 10 blanks and
                        // "12.000". `menuItemLoad_Click` reads this layout back as two fields.
                        string sLine = ltm.ScaledTable.Pts[i].X.ToString(lengthFmt).PadRight(13, ' ') + 
                            " " + ltm.ScaledTable.Pts[i].Y.ToString(volumeFmt);
                        sw.WriteLine(sLine);
                    }
                    sw.Flush();
                    sw.Close();
                }
			}
        
        }

        private void menuItemLoad_Click(object sender, System.EventArgs e)
        {
            if (!arg.Context.PrivateDialogEnabled)
              arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
            else
			{
				// Set only when a line raises the largest height above 0, and reset by any bad
				// line. So the table is replaced only if every line parsed and at least one point
				// has X greater than 0.
				bool bSucceed = false;
				
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.CheckPathExists = true;
				ofd.ValidateNames = true;
				ofd.Filter = "Table (*.txt) | *.txt";
				ofd.AddExtension = true;
				ofd.DefaultExt = ".txt";
            
				if(ofd.ShowDialog() == DialogResult.OK)
				{
					try 
					{
                        FileInfo  fi = new FileInfo(ofd.FileName);
                        FileStream fs = fi.OpenRead();
                        StreamReader sr = new StreamReader(fs);
                        string sData;
                        string[] sSplits;
                        ArrayList al = new ArrayList();
                        float maxHeight = 0;

                        sData = sr.ReadLine();

                        while(sData != null)
                        {
                            // Semicolons and tabs become spaces, and runs of spaces are collapsed
                            // until the line no longer changes. For example, "1.5;\t20" becomes
                            // "1.5 20", which splits into two fields.
                            sData = sData.Replace(";", " ");
                            sData = sData.Replace("\t", " ");
                            string  sHelp = sData.Replace("  ", " ");
                            while(sHelp != sData)
                            {
                                sData = sHelp;
                                sHelp = sData.Replace("  ", " ");
                            }
                            sData = sHelp.Trim();

                            if(sData != "")
                            {
                                // A line starting with "*" or not holding exactly two fields
                                // aborts the whole load with an info message and leaves `ltm`
                                // untouched.
                                if(sData.StartsWith("*"))
                                {
                                    this.arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("3337"));
                                    bSucceed = false;
                                    break;
                                }

                                sSplits = sData.Split(' ');
                                if(sSplits.Length != 2)
                                {
                                    this.arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("3337"));
                                    bSucceed = false;
                                    break;
                                }
                        
                                LinTable.LinPoint lp = new LinTable.LinPoint((float)DtmMethodsBase.DoubleParse(sSplits[0]), (float)DtmMethodsBase.DoubleParse(sSplits[1]));
                                al.Add(lp);
                                if(lp.X > maxHeight)
                                {
                                    maxHeight = lp.X;
                                    bSucceed = true;
                                }
                            }

                            sData = sr.ReadLine();
                        }
                        sr.Close();

                        // The new table takes the largest X read as its height. Points with X of 0
                        // or less are not added, and a parse error in any line lands in the catch
                        // and shows the error message.
                        if(bSucceed)
						{
                            // Restlos alles löschen!
                            ltm.CreateNewTable(maxHeight);

                            foreach(LinTable.LinPoint lp in al)
                            {
                                if(lp.X > 0)
                                    ltm.AddScaledTablePoint(lp.X, lp.Y);
                            }
                            
							ShowTable(null);
						}
				    }
					catch
					{ 
                        this.arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("3341"));
					}
				}
			}
        
        }

        /// <summary>
        /// Makes the grid editable again on each cell change, except when the current cell is in
        /// the last row and that row's first column rounds to 0. For example, X 0.3 rounds to 0 and
        /// the table style becomes read-only, while 0.6 rounds to 1 and it stays editable.
        /// </summary>
        private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
        {
            if (!bNoRefresh)
            {
                m_dgts.ReadOnly = false;
                int anzahl = dataGrid1.DataTableSource.Rows.Count;
                int iColumn = dataGrid1.CurrentCell.ColumnNumber;
                int iRow = dataGrid1.CurrentCell.RowNumber;
                if (iRow == anzahl - 1)
                    if (Math.Abs(Math.Round(((double)dataGrid1[dataGrid1.CurrentCell.RowNumber, 0]))) < 0.000001)
                        m_dgts.ReadOnly = true;
            }
        }


	}

}
