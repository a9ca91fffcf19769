/*
 * Wizard page that lists a linearization table's points in a grid, keeps the grid and the
 * navigator's LinTabManager in step, and draws the percent curve. initPage takes the manager from
 * the navigator and binds the grid, which registers the row-changed and row-deleting handlers;
 * ShowTable then fills one row per point. User edits flow from a row into the manager, after which
 * the derived columns of every row are recomputed; deletes remove the matching point and renumber
 * the remaining rows. The bNoRefresh flag is the shared guard: it is set while code writes into
 * rows, so the handlers those writes trigger return early. Import replaces the manager with one
 * built from a text file.
 */
#region Using...
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
#endregion
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Assistant page for the percent linearization table.
	/// </summary>
	public class LinAssiPercentTable : AssistentPageBase
	{
		#region Fields...
		DataGridTableStyle m_dgts;
		LinTabManager ltm;
		/// <summary>
		/// bNoRefresh is the re-entrancy guard for the row handlers and RefreshData; bRowChanged is
		/// only ever set, by dataGrid1_Click.
		/// </summary>
		bool bRowChanged = false, bNoRefresh;
		int LinearizationMode;
		DataGridWithVertScrollBar dataGrid1;
		private PictureBox pictureBoxLtb;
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
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Label lblNoteInfo;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Column indexes into the grid's data table; the extra column "Id", addressed by name,
		/// holds the row's index in ltm.ScaledTable.
		/// </summary>
		int colVsX = 0, colVsY = 1, colDist = 2, colFh = 3, colAbglPc = 4, colLinPc = 5, colScaled = 6;
		/// <summary>
		/// Unit and format strings are overwritten by the out parameters of LinAssiTableGrid.Bind
		/// in initPage.
		/// </summary>
		string lengthUnit = "", lengthFmt = "0.00", scaleFmt = "0.000", volumeUnit = "", volumeFmt="0.000";

		#endregion

		#region Constructors...

		public LinAssiPercentTable()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		#endregion

		#region WinFormDesigner code...

		#region InitializeComponent method...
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

		#region initPage
		/// <summary>
		/// Binds the table of the navigator's linearisation to the grid and shows it.
		/// </summary>
		protected override bool initPage()
		{
			// ltm must be set before ShowTable runs, because ShowTable and every handler read this
			// field.
			ltm = ((LinearizationNavigator)navigator).Ltm;
			LinearizationMode = ((LinearizationNavigator)navigator).LinearizationMode;
			// Bind returns the table style that ShowTable uses to hide columns, and hooks the two
			// handlers to the table's RowChanged and RowDeleting.
			m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
				new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
			ShowTable(null);
			return true;
		}
		#endregion

		#region PageOutHandler method...
		public override bool ValidatePage()
		{
			return true;
		}
		#endregion

		#region ShowTable method...
		void ShowTable(object eventSender)
		{
			// The old guard value is saved and restored so that a caller that already set the
			// guard keeps it; adding rows raises RowChanged, which would otherwise feed the values
			// back into ltm.
			bool oldNoRefresh = bNoRefresh;
			bNoRefresh = true;

			int nrPts = ltm.PercentTable.Pts.Count;
			// In mode 3 a two-point table whose second scaled point has Y equal to 0 shows only
			// its first row; for example, scaled points (0,0) and (100,0) give one row.
			if (	nrPts == 2 && LinearizationMode == 3 && ltm.ScaledTable.Pts[1].Y == 0)
				nrPts = 1;

			DataTable dt = dataGrid1.DataTableSource;
			dt.Clear();
			for (int i = 0; i < nrPts; i++)
			{
				DataRow row = dt.NewRow();

				// X and Y come from ScaledTable and the derived columns from the PercentTable
				// point at the same index, so both tables are read index by index up to the
				// PercentTable count.
				row[colVsX] = ltm.ScaledTable.Pts[i].X;
				row[colVsY] = ltm.ScaledTable.Pts[i].Y;
				float perc = ltm.PercentTable.Pts[i].X;
				row[colDist] = ltm.GetDisplayedDistance(perc);
				row[colFh] = ltm.GetDisplayedHeight(perc);
				row[colAbglPc] = ltm.GetDisplayedPercent(perc);
				row[colLinPc] = ltm.GetDisplayedLinPercent(perc);
				row[colScaled] = ltm.GetDisplayedScaled(perc);
				row["Id"] = i;
				dt.Rows.Add(row);
			}
			// Columns are hidden by zero width; of the numbered columns only colAbglPc and
			// colLinPc stay visible.
			m_dgts.GridColumnStyles["Id"].Width = 0;
			m_dgts.GridColumnStyles[colVsX].Width = 0;
			m_dgts.GridColumnStyles[colVsY].Width = 0;
			m_dgts.GridColumnStyles[colDist].Width = 0;
			m_dgts.GridColumnStyles[colFh].Width = 0;
			m_dgts.GridColumnStyles[colScaled].Width = 0;
			dataGrid1.ResizeColumns();
			ShowPicture();

			if (!oldNoRefresh)
				bNoRefresh = false;
		}

		#endregion

		#region Table changed methods ...

		private void dtDataTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			System.Diagnostics.Debug.WriteLine("dtDataTable_RowChanged " + bNoRefresh.ToString());
			// Returns while the guard is set, so rows written by ShowTable or by this handler do
			// not loop back into ltm.
			if (bNoRefresh)
				return;

			DataRow row = e.Row;
			DataTable dt = sender as DataTable;

			float x = DtmMethodsBase.FloatParse(row[colVsX].ToString()), y = DtmMethodsBase.FloatParse(row[colVsY].ToString());
			int ptIdx = 0;
			bool changed = false;

			// A null Id marks a row the user just added; it becomes a new scaled point, and if
			// that point is now the last in ScaledTable, its X is passed to ChangeHeight.
			if (row["Id"] == System.DBNull.Value)
			{
				bool ptsChanged = ltm.AddScaledTablePoint(x, y);
				if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == x)
					ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, x);	// H bel 100%
				changed |= ptsChanged;
			}
			else
			{
				// For an existing row the Id indexes ScaledTable; volume and height are compared
				// and changed separately, volume first.
				ptIdx = (int)row["Id"];
				if (ltm.ScaledTable.Pts[ptIdx].Y != y)
				{
					ltm.ChangeScaledTablePointVolume(y, ptIdx);
					changed = true;
				}
				if (ltm.ScaledTable.Pts[ptIdx].X != x)
				{
					ltm.ChangeScaledTablePointHeight(x, ptIdx);
					if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == x)
						ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, x);	// H bel 100%

					changed = true;
				}
			}

			if (changed)
			{
				// The guard is set because the writes below raise RowChanged again.
				bool oldNoRefresh = bNoRefresh;
				bNoRefresh = true;
				ptIdx = 0;
				// The point is looked up again by X, and derived columns are rewritten only on an
				// exact AtXPt match; otherwise the row keeps its old values.
				LinTable.Matching match = ltm.ScaledTable.FindXPt(x, out ptIdx);
				if (match == LinTable.Matching.AtXPt)
				{
					float perc = ltm.PercentTable.Pts[ptIdx].X;
					row[colDist] = ltm.GetDisplayedDistance(perc);
					row[colFh] = ltm.GetDisplayedHeight(perc);
					row[colAbglPc] = ltm.GetDisplayedPercent(perc);
					row[colLinPc] = ltm.GetDisplayedLinPercent(perc);
					row[colScaled] = ltm.GetDisplayedScaled(perc);
					// Id kann sich verschoben haben
					ltm.ScaledTable.FindXPt(x, out ptIdx);
					row["Id"] = ptIdx;
				}

				// rest neu rechnen weil LinPc eventuell verändert wird...
				foreach (DataRow ro in dt.Rows)
				{
					// Rows are matched by their X value, not by Id, so a row whose X is not found
					// in ScaledTable keeps stale values and its old Id.
					ptIdx = 0;
					x = DtmMethodsBase.FloatParse(ro[colVsX].ToString());
					match = ltm.ScaledTable.FindXPt(x, out ptIdx);
					if (match == LinTable.Matching.AtXPt)
					{
						float perc = ltm.PercentTable.Pts[ptIdx].X;
						ro[colDist] = ltm.GetDisplayedDistance(perc);
						ro[colFh] = ltm.GetDisplayedHeight(perc);
						ro[colAbglPc] = ltm.GetDisplayedPercent(perc);
						ro[colLinPc] = ltm.GetDisplayedLinPercent(perc);
						ro[colScaled] = ltm.GetDisplayedScaled(perc);
						// Id kann sich verschoben haben
						ltm.ScaledTable.FindXPt(x, out ptIdx);
						ro["Id"] = ptIdx;
					}
				}
				if (!oldNoRefresh)
					bNoRefresh = false;
			}
			// The picture is redrawn even when nothing changed.
			ShowPicture();
		}

		private void dtDataTable_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e)
		{
			int ptIdx = 0;
			// The point to delete is found by the row's X value, not its Id; without an AtXPt
			// match ltm is left as it is and only the picture is redrawn.
			float x = DtmMethodsBase.FloatParse(e.Row[colVsX].ToString());
			LinTable.Matching match = ltm.ScaledTable.FindXPt(x, out ptIdx);
			if (match == LinTable.Matching.AtXPt)
			{
				ltm.DeleteTablePoint(ptIdx);
				// Rows behind the deleted point now refer to one index lower in ltm.ScaledTable.
				bool oldNoRefresh = bNoRefresh;
				bNoRefresh = true;
				foreach (DataRow rowLoop in ((DataTable)sender).Rows)
				{
					// Skips the row being deleted, rows already marked deleted and new rows
					// without Id; for example, deleting Id 2 out of 0 to 4 turns Ids 3 and 4 into
					// 2 and 3.
					if (rowLoop != e.Row && rowLoop.RowState != DataRowState.Deleted
						&& rowLoop["Id"] != System.DBNull.Value && (int)rowLoop["Id"] > ptIdx)
						rowLoop["Id"] = (int)rowLoop["Id"] - 1;
				}
				if (!oldNoRefresh)
					bNoRefresh = false;

				// Passes the current VesselH as the new height whenever Adj100Height exceeds it
				// after the delete.
				if (ltm.VesselH - ltm.Adj100Height < 0)	// behälterhöhe nachziehen, falls Auffüllhöhe > Behälterhöhe
					ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, ltm.VesselH);

			}
			ShowPicture();
		}
		#endregion

		#region ShowPicture method...
		private void ShowPicture()
		{
			// The curve is drawn from the PercentTable points, X against Y.
			double[] x = new double[ltm.PercentTable.Pts.Count];
			double[] y = new double[ltm.PercentTable.Pts.Count];
			for (int i = 0; i < ltm.PercentTable.Pts.Count; i++)
			{
				x[i] = ltm.PercentTable.Pts[i].X;
				y[i] = ltm.PercentTable.Pts[i].Y;
			}
			try
			{
				// Each adjustment distance is measured from MaxDistance and expressed as a percent
				// of VesselH; for example, MaxDistance 10, AdjDist0 8 and VesselH 4 give 50.
				float distPercent0 = (ltm.MaxDistance - ltm.AdjDist0) / ltm.VesselH * 100;
				float distPercent100 = (ltm.MaxDistance - ltm.AdjDist100) / ltm.VesselH * 100;
				string distTitle = "Lin %";
				string valueUnit = "%";

				// no axis scaling necessary, as this is a percent table!
                pictureBoxLtb.Image = LintabGraphFlex80.GetBitmap(x, y,
                    pictureBoxLtb.Width, pictureBoxLtb.Height, Color.White, false,
					distPercent0, distPercent100, valueUnit, distTitle);
			}
			catch (Exception)
			{
				// Any exception while drawing clears the image instead of propagating.
				pictureBoxLtb.Image = null;
			}
		}
		#endregion

		/// <summary>
		/// neues Verhalten: wird benötigt, wenn die Tabelle im Assi als Ergebnis OK gespeichert werden soll 
		/// refreshdata() wird nur angesprungen wenn das durch neu eingfügen, löschen oder ändern einer zeile passiert
		/// </summary>
		protected void RefreshData()
		{
			// Passes false so that the grid is repainted at the end.
			RefreshData(false);
		}

		private void buttonImport_Click(object sender, System.EventArgs e)
		{
			// When private dialogs are disabled, a message is shown and no file dialog opens.
			if (!arg.Context.PrivateDialogEnabled)
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return;
			}

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.CheckPathExists = true;
			dlg.ValidateNames = true;
			dlg.Filter = "Table (*.txt) | *.txt";
			dlg.AddExtension = true;
			dlg.DefaultExt = ".txt";
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					FileInfo fi = new FileInfo(dlg.FileName);
					FileStream fs = fi.OpenRead();
					StreamReader tr = new StreamReader(fs);
					int i = 0;
					// Room for 34 points; a 35th data line throws, which the catch below turns
					// into message 3341 while the current manager stays in place.
					double[] x = new double[34];
					double[] y = new double[34];
					string line;
					while ((line = tr.ReadLine()) != null)
					{
						// Semicolons and tabs become spaces and double spaces are collapsed until
						// none remain, so "1;;2" ends as "1 2"; blank lines and lines starting
						// with "*" are skipped.
						line = line.Replace(";", " ");
						line = line.Replace("\t", " ");
						string buf = line.Replace("  ", " ");
						while (buf != line)
						{
							line = buf;
							buf = line.Replace("  ", " ");
						}
						line = buf.Trim();
						if (line == "")
							continue;
						if (line.StartsWith("*"))
							continue;
						string[] parts = line.Split(' ');
						// A line without exactly two fields shows a message and stops reading; the
						// points read before it are still imported.
						if (parts.Length != 2)
						{
							arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3337"));
							break;
						}
						// An unparsable number throws and is handled by the catch below.
						x[i] = DtmMethodsBase.DoubleParse(parts[0]);
						y[i] = DtmMethodsBase.DoubleParse(parts[1]);
						i++;
					}

					tr.Close();

					LinTabManager newLtm = new LinTabManager();

					// Only the points read are copied, so unused zero slots are never appended;
					// the copy also stops at the first X of 100 or more.
					for (int j = 0; j < i; j++)
					{
						float xj = (float) x[j], yj = (float) y[j];
						newLtm.InitPercentTablePoint(xj, yj, j);
						if (xj >= 100)
							break;
					}
					// set upper and lower limits from original tank
					newLtm.AdjDist0 = ltm.AdjDist0;
					newLtm.AdjDist100 = ltm.AdjDist100;
					// Scale0 is set to 0 while the other settings are copied from the current
					// manager.
					newLtm.Scale0 = 0f;
					newLtm.Scale100 = ltm.Scale100;
					newLtm.ScalingFormat = ltm.ScalingFormat;
					newLtm.ScalingUnit = ltm.ScalingUnit;
					newLtm.SocketH = ltm.SocketH;
					newLtm.VesselH = ltm.VesselH;

					// Runs before the new manager is installed, so ShowTable works on its result.
					newLtm.CalculateToScaledTank();

					// The navigator receives the same instance, so the page and navigator stay in
					// step.
					ltm = newLtm;
					((LinearizationNavigator)navigator).Ltm = ltm;
					ShowTable(null);
					// After ShowTable rebuilds the rows under the guard, RefreshData writes them
					// back into the manager and repaints the grid.
					RefreshData();

				}
				catch
				{
					// Any failure before the new manager is installed leaves the old one in use.
					arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("3341"));
					return;
				}
			}
		}

		private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
		{
			// Keeps a 12-pixel margin between the grid and the bottom of panelEdit.
			this.dataGrid1.Height = panelEdit.Height - this.dataGrid1.Top - 12;
		}

		private void dataGrid1_Click(object sender, EventArgs e)
		{
			// Moves the current row to the row of the current cell when the two differ.
			int dgRow = dataGrid1.CurrentRowIndex;
			int dgCell = dataGrid1.CurrentCell.RowNumber;
			if (dgRow != dgCell)
				dataGrid1.CurrentRowIndex = dgCell;

			bRowChanged = true;
		}

		private void menuItemDeleteLine_Click(object sender, EventArgs e)
		{
			dataGrid1.DeleteCurrentLine();
		}

		private void dataGrid1_ShowContextMenu(object sender, Point pCurrentPosition)
		{
			// Opens the menu at the position supplied by the grid's event.
			contextMenu1.Show(dataGrid1, pCurrentPosition);

		}
		/// <summary>
		/// neues Verhalten: wird aufgerufen wenn Werte geändert wurden, es müssen aber auch hier alle werte neu gerechnet werden, 
		/// ansonsten wird die Zeile mit dem zweiten switch-Case bis (100%) nicht passend eingetragen.
		/// </summary>
		/// <param name="bCalledFromEvent"></param>
		protected void RefreshData(bool bCalledFromEvent)
		{
			System.Diagnostics.Debug.WriteLine("RefreshData " + bNoRefresh.ToString());
			// Returns while the guard is set, like dtDataTable_RowChanged.
			if (bNoRefresh)
				return;

			try
			{
				bool changed = false;

				DataTable tab = this.dataGrid1.DataTableSource;
				foreach (DataRow row in tab.Rows)
				{
					// Reads the "X" and "Y" columns by name as doubles and "Id" as int; a row with
					// a null Id or other value types throws and ends the pass.
					float x = (float) (double) row["X"], y = (float) (double) row["Y"];
					int ptIdx = (int) row["Id"];

					if (ltm.ScaledTable.Pts[ptIdx].Y != y)
					{
						ltm.ChangeScaledTablePointVolume(y, ptIdx);
						changed = true;
					}
					if (ltm.ScaledTable.Pts[ptIdx].X != x)
					{
						ltm.ChangeScaledTablePointHeight(x, ptIdx);
						changed = true;
					}
					// changed is reset after each row, so a row's derived columns are rewritten
					// only when its own point changed.
					if (changed)
					{
						changed = false;
						bool oldNoRefresh = bNoRefresh;
						bNoRefresh = true;
						float perc = ltm.PercentTable.Pts[ptIdx].X;
						row[colDist] = ltm.GetDisplayedDistance(perc);
						row[colFh] = ltm.GetDisplayedHeight(perc);
						row[colAbglPc] = ltm.GetDisplayedPercent(perc);
						row[colLinPc] = ltm.GetDisplayedLinPercent(perc);
						row[colScaled] = ltm.GetDisplayedScaled(perc);

						if (!oldNoRefresh)
							bNoRefresh = false;

					}
				}
				// Callers from an event skip the repaint.
				if (!bCalledFromEvent)
					this.dataGrid1.Refresh();
			}
			catch (Exception e)
			{
				// The exception ends the pass without any report; rows handled before it keep
				// their updates.
				string s = e.Message;
			}
		}
	}
}
#endregion
