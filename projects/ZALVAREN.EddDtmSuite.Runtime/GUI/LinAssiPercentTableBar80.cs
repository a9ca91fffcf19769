/*
 * Shows a percent linearization table in a grid, lets the user edit it or import it from a text
 * file, and draws the resulting curve in a picture box. initPage takes the LinTabManagerBar from
 * the navigator and binds it to the grid together with row-changed and row-deleting handlers, and
 * ShowTable then fills the rows from the manager's scaled and percent tables. User edits flow back
 * through dtDataTable_RowChanged, dtDataTable_RowDeleting and RefreshData: each writes to the
 * manager, then recomputes the derived display columns. The shared bNoRefresh flag is set while
 * this class writes to the DataTable itself, so those writes are not taken as user edits; each
 * path restores the earlier value, so nested calls keep it set. ShowPicture redraws the curve
 * after rebuilds, edits and deletions.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
	using System;
	using System.Data;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	/// <summary>
	/// Assistant page for editing a linearization table in percent. The table may be imported from a
	/// text file, and the resulting curve is shown as a picture above the table.
	/// Instead of a level column, a heigth column is kept (<see cref="colFh"/>).
	/// </summary>
	public class LinAssiPercentTableBar80 : AssistentPageBase {
		/// <summary>
		/// Table style returned by LinAssiTableGrid.Bind; ShowTable hides columns by setting their
		/// widths in it to zero.
		/// </summary>
		DataGridTableStyle	m_dgts;
		/// <summary>
		/// Holds the scaled and percent tables. It comes from the navigator in initPage and is
		/// replaced by a newly built manager on import, which is then also handed back to the
		/// navigator.
		/// </summary>
		LinTabManagerBar		ltm;

		// suppresses dataset modifications while the table is being updated
		bool						bNoRefresh = false;
		
		// current linearization mode
		int LinearizationMode;

		private ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar dataGrid1;
		private System.Windows.Forms.PictureBox pictureBoxLtb;
		
		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.colVsX"/>.
		/// </summary>
		private int colVsX = 0;

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.colVsY"/>.
		/// </summary>
		private int colVsY = 1;

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.colDist"/>.
		/// </summary>
		private int colDist = 2;

		/// <summary>
		/// Column index to store current heigth (a.k.a level) of vessel.
		/// </summary>
		private int colFh = 3;

		/// <summary>
		/// Column index to store current percent value in vessel.
		/// </summary>
		private int colAbglPc = 4;

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.colLinPc"/>.
		/// </summary>
		private int colLinPc = 5;

		/// <summary>
		/// Column index for the displayed scaled value; it is filled from GetDisplayedScaled but
		/// hidden in ShowTable.
		/// </summary>
		private int colScaled = 6;

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.lengthUnit"/>.
		/// </summary>
		private string lengthUnit = "";

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.lengthFmt"/>.
		/// </summary>
		private string lengthFmt = "0.00";

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.scaleFmt"/>.
		/// </summary>
		private string scaleFmt = "0.000";

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.volumeUnit"/>.
		/// </summary>
		private string volumeUnit = "";

		/// <summary>
		/// See <see cref="ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationAssistentTankTablePage.volumeFmt"/>.
		/// </summary>
		private string volumeFmt = "0.000";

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

		private System.ComponentModel.Container components = null;

		private bool bRowChanged = false;

		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Label lblNoteInfo;

// methods
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public LinAssiPercentTableBar80() {
			InitializeComponent();
		}

		/// <summary>
		/// See <see cref="System.Windows.Forms.UserControl.Dispose(bool)"/>.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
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
			this.labelInfo = new System.Windows.Forms.Label();
			this.buttonImport = new System.Windows.Forms.Button();
			this.lblNoteInfo = new System.Windows.Forms.Label();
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
			this.panelEdit.Controls.Add(this.lblNoteInfo);
			this.panelEdit.Controls.Add(this.buttonImport);
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Controls.Add(this.dataGrid1);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(696, 272);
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
			this.dataGrid1.Size = new System.Drawing.Size(368, 152);
			this.dataGrid1.TabIndex = 1;
			this.dataGrid1.ShowContextMenu += new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar.ShowContextMenuEvent(this.dataGrid1_ShowContextMenu);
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
			this.menuItemDeleteList.Visible = false;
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
			this.menuItemSeparator3.Visible = false;
			// 
			// menuItemSave
			// 
			this.menuItemSave.Index = 7;
			this.menuItemSave.Text = "Tabelle Speichern";
			this.menuItemSave.Visible = false;
			// 
			// menuItemLoad
			// 
			this.menuItemLoad.Index = 8;
			this.menuItemLoad.Text = "Tabelle Laden";
			this.menuItemLoad.Visible = false;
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
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(672, 48);
			this.labelInfo.TabIndex = 9;
			this.labelInfo.Text = "label1";
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(64, 88);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(200, 24);
			this.buttonImport.TabIndex = 10;
			this.buttonImport.Text = "button1";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// lblNoteInfo
			// 
			this.lblNoteInfo.Location = new System.Drawing.Point(16, 136);
			this.lblNoteInfo.Name = "lblNoteInfo";
			this.lblNoteInfo.Size = new System.Drawing.Size(296, 88);
			this.lblNoteInfo.TabIndex = 12;
			this.lblNoteInfo.Text = "label1";
			// 
			// LinAssiPercentTable
			// 
			this.Name = "LinAssiPercentTable";
			this.Size = new System.Drawing.Size(696, 504);
			this.Resize += new System.EventHandler(this.LinearizationAssistentTankTablePage2_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Binds the table of the navigator's linearisation to the grid and shows it.
		/// </summary>
		protected override bool initPage()
		{
			// The navigator must be a LinearizationNavigatorBar80, or the cast throws; the mode
			// read here is checked for 3 in ShowTable.
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			LinearizationMode = (int)((LinearizationNavigatorBar80)navigator).LinearizationMode;
			// Bind fills the unit and format fields through out parameters and takes the two row
			// handlers; the returned table style is what ShowTable uses to hide columns.
			m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
				new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
			// Must follow Bind, because ShowTable reads the grid's DataTableSource and m_dgts.
			ShowTable(null);
			return true;
		}

		/// <summary>
		/// See <see cref="AssistentPage.ValidatePage()"/>.
		/// </summary>
		/// <returns>
		/// See <see cref="AssistentPage.ValidatePage()"/>.
		/// </returns>
		public override bool ValidatePage() {
				// Returns true without checks, so this page never blocks leaving it.
				return true;
		}


		/// <summary>
		/// Rebuilds all rows: X and Y come from the scaled table; height, percent, linearized
		/// percent and scaled value are derived from the percent table's X at the same index; Id
		/// records that index. The row count comes from the percent table, so the scaled table is
		/// expected to have at least as many points.
		/// </summary>
		private void ShowTable(object eventSender) {
			// Keep the caller's flag and suppress the RowChanged handler while rows are cleared
			// and added, so rebuilding writes nothing back into the manager.
			bool bNRtmp = bNoRefresh;
			bNoRefresh = true;
			int n = ltm.PercentTable.Pts.Count;
			DataTable dtNew = dataGrid1.DataTableSource;

			dtNew.Clear();

			// Example: in mode 3 with two points whose second scaled Y is 0, n drops from 2 to 1
			// and only the first row is shown.
			if(	n == 2
				&& LinearizationMode == 3
				&& ltm.ScaledTable.Pts[1].Y == 0
				)
				n = 1;							// suppress second row of zero at scaling 0

			for(int i = 0; i < n; i++) {
				DataRow dr = dtNew.NewRow();
					dr[colVsX] = ltm.ScaledTable.Pts[i].X;
					dr[colVsY] = ltm.ScaledTable.Pts[i].Y;
					float flev = ltm.PercentTable.Pts[i].X;
					dr[colFh] = ltm.GetDisplayedHeight(flev);
					dr[colAbglPc] = ltm.GetDisplayedPercent(flev);
					dr[colLinPc] = ltm.GetDisplayedLinPercent(flev);
					dr[colScaled] = ltm.GetDisplayedScaled(flev);
					// Id links the row to its point index; RowChanged treats a row without Id as a
					// new point.
					dr["Id"] = i;
					dtNew.Rows.Add(dr);
			}

			{// initial column hiding
				// Only the percent and linearized percent columns stay visible.
				m_dgts.GridColumnStyles["Id"].Width = 0;
				m_dgts.GridColumnStyles[colVsX].Width = 0;
				m_dgts.GridColumnStyles[colVsY].Width = 0;
				m_dgts.GridColumnStyles[colDist].Width = 0;
				m_dgts.GridColumnStyles[colFh].Width = 0;
				m_dgts.GridColumnStyles[colScaled].Width = 0;
				dataGrid1.ResizeColumns();
			}
			ShowPicture();

			// Clear only if it was clear on entry, so an outer caller that had set it keeps it
			// set.
			if(!bNRtmp) bNoRefresh = false;
		}

		/// <summary>
		/// Writes a user edit to the manager. A row without Id is added as a new scaled point. A
		/// row with Id updates Y (volume) and X (height) of the point at that index, but only where
		/// they differ. After any change, all rows are derived again, because adding or moving a
		/// point can change the indices of other rows.
		/// </summary>
		private void dtDataTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e) {
		String DebugStr = "dtDataTable_RowChanged " + bNoRefresh;
		System.Diagnostics.Debug.WriteLine(DebugStr);
			// Skipped while this class writes rows itself; otherwise each derived-column write
			// below would re-enter here.
			if(!bNoRefresh) {
				float fScaledX,fScaledY;
				DataRow dr = e.Row;
				DataTable dt = sender as DataTable;
				fScaledX =	DtmLibrary.DtmMethodsBase.FloatParse(dr[colVsX].ToString());
				fScaledY =	DtmLibrary.DtmMethodsBase.FloatParse(dr[colVsY].ToString());

				int i = 0;
				bool bChanged = false;

				if(dr["Id"] == System.DBNull.Value)	{	// end of table
					bool bChg = ltm.AddScaledTablePoint(fScaledX, fScaledY);
					bChanged |= bChg;
				}
				else if(dr["Id"] != System.DBNull.Value) {
					i = (int)dr["Id"];
					if(ltm.ScaledTable.Pts[i].Y != fScaledY) {
						ltm.ChangeScaledTablePointVolume(fScaledY, i);
						bChanged = true;
					}
					if(ltm.ScaledTable.Pts[i].X != fScaledX) {
						ltm.ChangeScaledTablePointHeight(fScaledX, i);
						bChanged = true;
					}
				}

				if(bChanged)
				{
					bool bNRtmp = bNoRefresh;
					bNoRefresh = true;
					i = 0;
					// Only an exact X match (AtXPt) updates the edited row with derived values and
					// its current index.
					LinTable.Matching XFound = ltm.ScaledTable.FindXPt(fScaledX, out i);
					if (XFound == LinTable.Matching.AtXPt)
					{
						float fH = ltm.PercentTable.Pts[i].X;
						dr[colFh] = ltm.GetDisplayedHeight(fH);
						dr[colAbglPc] = ltm.GetDisplayedPercent(fH);
						dr[colLinPc] = ltm.GetDisplayedLinPercent(fH);
						dr[colScaled] = ltm.GetDisplayedScaled(fH);
						ltm.ScaledTable.FindXPt(fScaledX, out i);
						dr["Id"] = i;
					}
		
					// Each row is looked up by its X. If a point lands before existing ones, their
					// indices shift; for example, a row whose point moved from index 1 to 2 gets
					// Id 2 here. A row without an exact match keeps its old values.
					foreach(DataRow dr_ in dt.Rows) { // update active view
						i = 0;
						fScaledX =	DtmLibrary.DtmMethodsBase.FloatParse(dr_[colVsX].ToString());
						XFound = ltm.ScaledTable.FindXPt(fScaledX, out i);
						if (XFound == LinTable.Matching.AtXPt)
						{
							float fH = ltm.PercentTable.Pts[i].X;
							dr_[colFh] = ltm.GetDisplayedHeight(fH);
							dr_[colAbglPc] = ltm.GetDisplayedPercent(fH);
							dr_[colLinPc] = ltm.GetDisplayedLinPercent(fH);
							dr_[colScaled] = ltm.GetDisplayedScaled(fH);
							ltm.ScaledTable.FindXPt(fScaledX, out i);
							dr_["Id"] = i;
						}
					}
					if(!bNRtmp) bNoRefresh = false;
				}
				// Redrawn after every user edit, even when no value differed.
				ShowPicture();
			}
		}


			/// <summary>
			/// Removes the manager point whose X equals the deleted row's X. If no point matches
			/// exactly, the manager stays unchanged, but the picture is still redrawn.
			/// </summary>
			private void dtDataTable_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e) {

				int ltmindex= 0;
				float fScaledX=	DtmLibrary.DtmMethodsBase.FloatParse(e.Row[colVsX].ToString()); // get row value

				LinTable.Matching XFound = ltm.ScaledTable.FindXPt(fScaledX, out ltmindex);
				if (XFound == LinTable.Matching.AtXPt)
				{

					ltm.DeleteTablePoint(ltmindex);

					// The remaining rows take their Id again from the table, since the indices
					// behind the deleted point have shifted.
					bool bNRtmp = bNoRefresh;
					bNoRefresh = true;
					foreach(DataRow dr_ in ((DataTable)sender).Rows) {
						// Reading a row already in Deleted state would throw, and the row being
						// deleted needs no new Id.
						if(dr_ == e.Row || dr_.RowState == DataRowState.Deleted)
							continue;
						float fX = DtmLibrary.DtmMethodsBase.FloatParse(dr_[colVsX].ToString());
						if(ltm.ScaledTable.FindXPt(fX, out ltmindex) == LinTable.Matching.AtXPt)
							dr_["Id"] = ltmindex;
					}
					if(!bNRtmp) bNoRefresh = false;
				}
				ShowPicture();
			}

		/// <summary>
		/// Draws the percent table's points as a curve. The 0 % and 100 % adjustment heights are
		/// marked as percentages of the vessel height.
		/// </summary>
		void ShowPicture() {
			double[] px = new double[ltm.PercentTable.Pts.Count];
			double[] py = new double[ltm.PercentTable.Pts.Count];
			for(int i = 0; i < ltm.PercentTable.Pts.Count; i++) {
				px[i] = ltm.PercentTable.Pts[i].X;
				py[i] = ltm.PercentTable.Pts[i].Y;
			}
			try {
				// Example: Adj0FromVesselBottom 0.5 and VesselH 2.0 give 0.5 / 2.0 * 100 = 25 %.
				float fMinMarkPercent = ltm.Adj0FromVesselBottom / ltm.VesselH * 100.0f;
				float fMaxMarkPercent = ltm.Adj100FromVesselBottom / ltm.VesselH * 100.0f;
				string unitX = "Lin %";
				string unitY = "%";
				pictureBoxLtb.Image = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.LintabGraphFlex80
					.GetBitmap(px,py,pictureBoxLtb.Width,pictureBoxLtb.Height, System.Drawing.Color.White, false,fMinMarkPercent,fMaxMarkPercent,unitY,unitX);
			} catch(System.Exception) {
				// Any failure while computing or drawing leaves the picture box empty.
				pictureBoxLtb.Image = null;
			}
		}

		/// <summary>
		/// Updates the underlying <see cref="LinTabManagerBar"/> from the rows of this dialog's
		/// <see cref="System.Data.DataTable"/> and refreshes the displayed values of changed rows.
		/// </summary>
		protected void RefreshData() {
			// Passes false, so the grid is also repainted at the end.
			RefreshData(false);
		}


		/// <summary>
		/// Replaces the table with points read from a text file. Each line holds one pair separated
		/// by spaces, tabs or semicolons; empty lines and lines starting with * are skipped.
		/// </summary>
		private void buttonImport_Click(object sender, System.EventArgs e) {
			// Without private dialogs enabled, the import is refused with a message.
			if(!arg.Context.PrivateDialogEnabled) {
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return;
			}

			OpenFileDialog d = new OpenFileDialog();
			d.CheckPathExists = true;
			d.ValidateNames = true;
			d.Filter = "Table (*.txt) | *.txt";
			d.AddExtension = true;
			d.DefaultExt = ".txt";
			if(d.ShowDialog() == DialogResult.OK) {
				try {
					System.IO.FileInfo fi = new System.IO.FileInfo(d.FileName);
					System.IO.FileStream t = fi.OpenRead();
					System.IO.StreamReader sr = new System.IO.StreamReader(t);

					int nArrLen = 0;
					// Room for 34 points; a 35th data line throws, and the catch below shows a
					// message, so nothing is imported.
					double[] x = new double[34];
					double[] y = new double[34];

					// read each line, ignoring lines that contain information
					string line;
					for(line = sr.ReadLine(); line != null; line = sr.ReadLine())
					{
						// Example: "1.0;;\t2.0" becomes "1.0   2.0", and the loop below reduces
						// the three spaces to one, giving "1.0 2.0".
						line = line.Replace(";"," ");
						line = line.Replace("\t"," ");
						
						// replace double space by single space
						string s = line.Replace("  "," ");
						while (s!=line) {
							line = s;
							s = line.Replace("  "," ");
						}
					
						line = s.Trim();
						
						if (line != "")
						{
							if(line.StartsWith("*")) {		// ignore comments
								continue;
							}
							string [] pair= line.Split(' ');
							// A line without exactly two values stops reading with a message; the
							// points read before it are still imported.
							if (pair.Length != 2)
							{
								arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3337"));
								break;
							}

							x[nArrLen] = DtmLibrary.DtmMethodsBase.DoubleParse(pair[0]);
							y[nArrLen] = DtmLibrary.DtmMethodsBase.DoubleParse(pair[1]);
							++ nArrLen;
						}
					}
					sr.Close();

					LinTabManagerBar lTmanagerPercent = new LinTabManagerBar();
					// Only the points read from the file are passed on, unless a point
					// with X of 100 or more ends the loop first.
					for(int n=0; n < nArrLen; ++n)
					{
						float f1 = (float)x[n];
						float f2 = (float)y[n];
						lTmanagerPercent.InitPercentTablePoint(f1,f2,n);

						// The point with X at or above 100 is kept and later points are dropped;
						// for example, X values 0, 50, 100, 120 keep three points.
						if (f1 >= 100.0f)
							break;
					}
					// The new manager takes over the adjustment heights, scaling and vessel
					// geometry of the current one, except that Scale0 is forced to 0.
					lTmanagerPercent.AdjHeight0 = ltm.AdjHeight0;
					lTmanagerPercent.AdjHeight100 = ltm.AdjHeight100;
					lTmanagerPercent.Scale0 = 0.0f;
					lTmanagerPercent.Scale100 = ltm.Scale100;
					lTmanagerPercent.ScalingFormat = ltm.ScalingFormat;
					lTmanagerPercent.ScalingUnit = ltm.ScalingUnit;
					lTmanagerPercent.SocketH = ltm.SocketH;
					lTmanagerPercent.VesselH = ltm.VesselH;
					lTmanagerPercent.CalculateToScaledTank();		// calculate interim table into scaled values

					// Replaced here and in the navigator, so later pages see the imported table.
					this.ltm = lTmanagerPercent;
					((LinearizationNavigatorBar80)this.navigator).Ltm = ltm;

					// Rows are rebuilt first; RefreshData then compares them with the new manager
					// and repaints the grid.
					ShowTable(null);
					RefreshData();
				}
				catch {
					// Any exception from opening, reading, parsing or converting shows this
					// message. If it occurs before the manager is replaced, the current table
					// stays as it was.
					arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3341"));
				}
			}
		}


		private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e) {
			// Stretches the grid to the bottom of panelEdit, leaving a 12 pixel margin.
			dataGrid1.Height = panelEdit.Height - dataGrid1.Top - 12;
		}

		/// <summary>
		/// Moves the grid's current row to the clicked cell's row when the two differ, and records
		/// that a row was selected.
		/// </summary>
		private void dataGrid1_Click(object sender, System.EventArgs e) {
			int rowSel = dataGrid1.CurrentRowIndex; // current position in Dataview
			int rowPos = dataGrid1.CurrentCell.RowNumber;	// current position in bound DataTable
			if(rowSel != rowPos)
				dataGrid1.CurrentRowIndex = rowPos;		// set datagrid's current row to actual point

			bRowChanged = true;
		}

		private void menuItemDeleteLine_Click(object sender, System.EventArgs e) {
			dataGrid1.DeleteCurrentLine();
		}

		private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition) {
			// Shows the context menu at the position the grid reports; of its items, only the
			// delete-line entry is visible.
			contextMenu1.Show(dataGrid1, pCurrentPosition);
		}

		/// <summary>
		/// Compares each row's X and Y with the scaled point at the row's Id, writes differences to
		/// the manager and recomputes that row's derived columns. Unlike RowChanged, it adds no
		/// points and does not look Ids up again.
		/// </summary>
		protected void RefreshData(bool bCalledFromEvent) {
		String DebugStr = "RefreshData " + bNoRefresh;
		System.Diagnostics.Debug.WriteLine(DebugStr);
			if(!bNoRefresh) {
				try {
					bool bUpdateRequired = false;
					DataTable dt = dataGrid1.DataTableSource;
					foreach(DataRow dr in dt.Rows) {// update active view
						// X and Y must hold doubles; the unboxing cast throws for any other type
						// or DBNull.
						float fx =	(float)(double)dr["X"];	// get row value
						float fy =	(float)(double)dr["Y"];	// get row value
						int id = (int)dr["Id"];					// get id
						if(ltm.ScaledTable.Pts[id].Y != fy) {
							ltm.ChangeScaledTablePointVolume(fy,id);
							bUpdateRequired = true;
						}
						if(ltm.ScaledTable.Pts[id].X != fx) {
							ltm.ChangeScaledTablePointHeight(fx,id);
							bUpdateRequired = true;
						}
						if(bUpdateRequired) {									// necessary because events - also recursive calls - are nesting
							bUpdateRequired = false;
							bool bNRtmp = bNoRefresh;
							bNoRefresh = true;
							float f_h = ltm.PercentTable.Pts[id].X;
							dr[colFh] = ltm.GetDisplayedHeight(f_h);
							dr[colAbglPc] = ltm.GetDisplayedPercent(f_h);
							dr[colLinPc] = ltm.GetDisplayedLinPercent(f_h);
							dr[colScaled] = ltm.GetDisplayedScaled(f_h);
							if(!bNRtmp) bNoRefresh = false;
						}
					}
					// Callers inside an event pass true to skip the repaint.
					if(!bCalledFromEvent) dataGrid1.Refresh();
				}
				catch (System.Exception exc) {
					// Any exception ends the loop, so rows after the failing one are not updated;
					// the message is only kept in a local.
					string s = exc.Message;
				}
			}
		}
	}
}
