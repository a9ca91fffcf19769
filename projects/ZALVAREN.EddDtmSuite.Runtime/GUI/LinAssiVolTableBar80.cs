/*
 * An assistant page that builds a volume table point by point: each entered volume is stored
 * against a height that is either read from the device or typed in by hand. initPage takes the
 * table manager ltm from the navigator and binds it to the grid through LinAssiTableGrid.Bind,
 * which also wires the RowChanged and RowDeleting handlers. ShowTable fills the grid from ltm,
 * grid edits flow back into ltm through those handlers, and ShowPicture redraws the curve after
 * each change. buttonImport_Click adds or updates one point and, when communication is possible,
 * StartDownload packs the table with the adjustment and scaling values and hands them to onAction.
 * The bNoRefresh flag is the shared state that stops the handlers from recomputing while the page
 * itself writes rows.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public  class LinAssiVolTableBar80 : AssistentPageBase
	{

        #region Vars

        System.Windows.Forms.DataGridTableStyle m_dgts;
        /// <summary>
        /// Column indexes into the grid's DataTable: colVsX holds the height minus ltm.SocketH,
        /// colVsY the volume, and the others hold derived values that ShowTable hides by setting
        /// their width to zero.
        /// </summary>
        int colVsX = 0;
        int colVsY = 1;
        int colDist = 2;
        int colFh = 3;
        int colAbglPc = 4;
        int colLinPc = 5;
        int colScaled = 6;
        LinTabManagerBar ltm;

        /// <summary>
        /// While true, dtDataTable_RowChanged skips all recomputation, so rows the page writes
        /// itself are not fed back into ltm. Each writer saves the old value and clears it only if
        /// it was clear before, so nested writes keep it set.
        /// </summary>
        bool bNoRefresh;
        /// <summary>
        /// Copied from the navigator in initPage; ShowTable uses it only to detect the OnlineTable
        /// single-row case.
        /// </summary>
        ZALVAREN.EddDtmSuite.Runtime.GUI.LinearizationNavigatorBar80.LinTableMode LinearizationMode;

        /// <summary>
        /// Filled through the out parameters of LinAssiTableGrid.Bind in initPage; the units then
        /// label the height and volume boxes.
        /// </summary>
        string lengthUnit = "";
        string lengthFmt = "0.00";
        string scaleFmt = "0.000";
        string volumeUnit = "";
        string volumeFmt = "0.000";

		#endregion

		#region VariableDeclarations

		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelhdr;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelNo1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label LabelNo2;
		private System.Windows.Forms.Label labelNo2Info2;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxNewVolume;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextActualHeight;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxManualHeight;
		private System.Windows.Forms.RadioButton radioButtonManualValue;
		private System.Windows.Forms.RadioButton radioButtonActualValue;
        private System.ComponentModel.Container components = null;

		#endregion

		#region Common Methods

		/// <summary>
		/// Constructor
		/// </summary>
        public LinAssiVolTableBar80()
        {
			InitializeComponent();
        }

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

		private void InitializeComponent()
		{
			this.dataGrid1 = new DataGridWithVertScrollBar();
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
			this.buttonImport = new System.Windows.Forms.Button();
			this.sgLabelhdr = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.sgLabelNo1 = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelNo2Info2 = new System.Windows.Forms.Label();
			this.sgTextActualHeight = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgTextBoxNewVolume = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.LabelNo2 = new System.Windows.Forms.Label();
			this.sgTextBoxManualHeight = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.radioButtonActualValue = new System.Windows.Forms.RadioButton();
			this.radioButtonManualValue = new System.Windows.Forms.RadioButton();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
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
			this.panelEdit.Controls.Add(this.radioButtonActualValue);
			this.panelEdit.Controls.Add(this.radioButtonManualValue);
			this.panelEdit.Controls.Add(this.LabelNo2);
			this.panelEdit.Controls.Add(this.labelNo2Info2);
			this.panelEdit.Controls.Add(this.groupBox1);
			this.panelEdit.Controls.Add(this.sgLabelNo1);
			this.panelEdit.Controls.Add(this.sgLabelhdr);
			this.panelEdit.Controls.Add(this.buttonImport);
			this.panelEdit.Controls.Add(this.dataGrid1);
			this.panelEdit.Controls.Add(this.sgTextBoxNewVolume);
			this.panelEdit.Controls.Add(this.sgTextActualHeight);
			this.panelEdit.Controls.Add(this.sgTextBoxManualHeight);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(696, 384);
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
			this.dataGrid1.Location = new System.Drawing.Point(352, 80);
			this.dataGrid1.MaxRowsAllowed = -1;
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.NotDeletableValueMax = 0D;
			this.dataGrid1.NotDeletableValueMin = 0D;
			this.dataGrid1.RowHeaderColNr = -1;
			this.dataGrid1.Size = new System.Drawing.Size(312, 266);
			this.dataGrid1.TabIndex = 1;
			this.dataGrid1.ShowContextMenu += new DataGridWithVertScrollBar.ShowContextMenuEvent(this.dataGrid1_ShowContextMenu);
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
			// buttonImport
			// 
			this.buttonImport.Enabled = false;
			this.buttonImport.Location = new System.Drawing.Point(24, 256);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(272, 24);
			this.buttonImport.TabIndex = 10;
			this.buttonImport.Text = "Stützwert übernehmen";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// sgLabelhdr
			// 
			this.sgLabelhdr.HelpLink = null;
			this.sgLabelhdr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelhdr.Label = "Durchführung des Ausliterns:";
			this.sgLabelhdr.Location = new System.Drawing.Point(8, 16);
			this.sgLabelhdr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelhdr.MeasValueStatusSymbolInfo = "";
			this.sgLabelhdr.Name = "sgLabelhdr";
			this.sgLabelhdr.Size = new System.Drawing.Size(680, 24);
			this.sgLabelhdr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelhdr.TabIndex = 12;
			this.sgLabelhdr.ToolTip = null;
			this.sgLabelhdr.ToolTipStatus = null;
			// 
			// sgLabelNo1
			// 
			this.sgLabelNo1.HelpLink = null;
			this.sgLabelNo1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelNo1.Label = "1. Behälter komplett entleeren";
			this.sgLabelNo1.Location = new System.Drawing.Point(8, 40);
			this.sgLabelNo1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelNo1.MeasValueStatusSymbolInfo = "";
			this.sgLabelNo1.Name = "sgLabelNo1";
			this.sgLabelNo1.Size = new System.Drawing.Size(680, 24);
			this.sgLabelNo1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelNo1.TabIndex = 13;
			this.sgLabelNo1.ToolTip = null;
			this.sgLabelNo1.ToolTipStatus = null;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 64);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(680, 8);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			// 
			// labelNo2Info2
			// 
			this.labelNo2Info2.Location = new System.Drawing.Point(24, 288);
			this.labelNo2Info2.Name = "labelNo2Info2";
			this.labelNo2Info2.Size = new System.Drawing.Size(304, 64);
			this.labelNo2Info2.TabIndex = 17;
			this.labelNo2Info2.Text = "Mit \"Stützwert übernehmen\" erfolgt die Speicherung im Gerät. Max.-Abgleich, Skalierung und Behälterhöhe werden angepasst.";
			// 
			// sgTextActualHeight
			// 
			this.sgTextActualHeight.CurrentUnit = "";
			this.sgTextActualHeight.CurrentValue = null;
			this.sgTextActualHeight.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextActualHeight.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextActualHeight.FormatInfo = 0;
			this.sgTextActualHeight.HelpLink = null;
			this.sgTextActualHeight.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgTextActualHeight.Label = "messwert";
			this.sgTextActualHeight.Location = new System.Drawing.Point(24, 184);
			this.sgTextActualHeight.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextActualHeight.MeasValueStatusSymbolInfo = "";
			this.sgTextActualHeight.Name = "sgTextActualHeight";
			this.sgTextActualHeight.Readonly = true;
			this.sgTextActualHeight.Size = new System.Drawing.Size(320, 24);
			this.sgTextActualHeight.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextActualHeight.TabIndex = 18;
			this.sgTextActualHeight.ToolTip = null;
			this.sgTextActualHeight.ToolTipStatus = null;
			this.sgTextActualHeight.ValueForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// sgTextBoxNewVolume
			// 
			this.sgTextBoxNewVolume.CurrentUnit = "";
			this.sgTextBoxNewVolume.CurrentValue = null;
			this.sgTextBoxNewVolume.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxNewVolume.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgTextBoxNewVolume.FormatInfo = 0;
			this.sgTextBoxNewVolume.HelpLink = null;
			this.sgTextBoxNewVolume.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgTextBoxNewVolume.Label = "Volumen";
			this.sgTextBoxNewVolume.Location = new System.Drawing.Point(24, 216);
			this.sgTextBoxNewVolume.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxNewVolume.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxNewVolume.Name = "sgTextBoxNewVolume";
			this.sgTextBoxNewVolume.Readonly = false;
			this.sgTextBoxNewVolume.Size = new System.Drawing.Size(320, 24);
			this.sgTextBoxNewVolume.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxNewVolume.TabIndex = 19;
			this.sgTextBoxNewVolume.ToolTip = null;
			this.sgTextBoxNewVolume.ToolTipStatus = null;
			this.sgTextBoxNewVolume.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxNewVolume.ValueChanged += new System.EventHandler(this.sgTextBoxNewVolume_ValueChanged);
			// 
			// LabelNo2
			// 
			this.LabelNo2.Location = new System.Drawing.Point(8, 80);
			this.LabelNo2.Name = "LabelNo2";
			this.LabelNo2.Size = new System.Drawing.Size(336, 40);
			this.LabelNo2.TabIndex = 20;
			this.LabelNo2.Text = "2. Stufenweises einfüllen einer bekannten Produktmenge";
			// 
			// sgTextBoxManualHeight
			// 
			this.sgTextBoxManualHeight.CurrentUnit = "";
			this.sgTextBoxManualHeight.CurrentValue = null;
			this.sgTextBoxManualHeight.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxManualHeight.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgTextBoxManualHeight.FormatInfo = 0;
			this.sgTextBoxManualHeight.HelpLink = null;
			this.sgTextBoxManualHeight.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgTextBoxManualHeight.Label = "manuell";
			this.sgTextBoxManualHeight.Location = new System.Drawing.Point(24, 184);
			this.sgTextBoxManualHeight.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxManualHeight.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxManualHeight.Name = "sgTextBoxManualHeight";
			this.sgTextBoxManualHeight.Readonly = false;
			this.sgTextBoxManualHeight.Size = new System.Drawing.Size(320, 24);
			this.sgTextBoxManualHeight.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxManualHeight.TabIndex = 18;
			this.sgTextBoxManualHeight.ToolTip = null;
			this.sgTextBoxManualHeight.ToolTipStatus = null;
			this.sgTextBoxManualHeight.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxManualHeight.ValueChanged += new System.EventHandler(this.sgTextBoxManualHeight_ValueChanged);
			// 
			// radioButtonActualValue
			// 
			this.radioButtonActualValue.Checked = true;
			this.radioButtonActualValue.Location = new System.Drawing.Point(32, 120);
			this.radioButtonActualValue.Name = "radioButtonActualValue";
			this.radioButtonActualValue.Size = new System.Drawing.Size(296, 24);
			this.radioButtonActualValue.TabIndex = 22;
			this.radioButtonActualValue.TabStop = true;
			this.radioButtonActualValue.Text = "gemessen";
			this.radioButtonActualValue.CheckedChanged += new System.EventHandler(this.radioButtonActualValue_CheckedChanged);
			// 
			// radioButtonManualValue
			// 
			this.radioButtonManualValue.Location = new System.Drawing.Point(32, 144);
			this.radioButtonManualValue.Name = "radioButtonManualValue";
			this.radioButtonManualValue.Size = new System.Drawing.Size(296, 24);
			this.radioButtonManualValue.TabIndex = 22;
			this.radioButtonManualValue.Text = "manuelle Eingabe";
			this.radioButtonManualValue.CheckedChanged += new System.EventHandler(this.radioButtonManualValue_CheckedChanged);
			// 
			// LinAssiVolTableBar80
			// 
			this.Name = "LinAssiVolTableBar80";
			this.Size = new System.Drawing.Size(696, 616);
			this.Resize += new System.EventHandler(this.LinearizationAssistentTankTablePage2_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
		}

		/// <summary>
		/// Binds the table of the navigator's linearisation to the grid and shows it; a point is taken at the measured height unless the manual height is chosen.
		/// </summary>
		protected override bool initPage()
		{
			// ltm must be set before Bind, because Bind receives it and ShowTable reads it;
			// ShowTable therefore runs last.
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			LinearizationMode = ((LinearizationNavigatorBar80)navigator).LinearizationMode;
			m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
				new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
			sgTextBoxNewVolume.CurrentUnit = volumeUnit;
			sgTextBoxManualHeight.CurrentUnit = lengthUnit;
			sgTextActualHeight.CurrentUnit = lengthUnit;
			// Measured height is the default only while communication is possible; setting Checked
			// raises CheckedChanged, which shows the matching height box.
			radioButtonActualValue.Checked = arg.Context.CommunicationPossible;
			radioButtonManualValue.Checked = !arg.Context.CommunicationPossible;
			ShowTable();
			return true;
		}

		public override bool ValidatePage()
		{
			// Leaving the page is never blocked; points are stored only through the import button
			// or grid edits.
			return true;
		}

		#endregion

		#region Controls

		DataGridWithVertScrollBar dataGrid1;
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
		private System.Windows.Forms.Button buttonImport;

		#endregion
		
		#region Events

#endregion

		/// <summary>
		/// Latitem: bNoRefresh problem
		/// 
		/// for some reason dtDataTable_RowChanged (rausgezogen) wird mehrfach aufgerufen, blockiert aber
		/// bei bNoRefresh=true. Das Problem ist allerdings, dass direkt nach dem delete bNoRefresh=false
		/// gesetzt wird und dadurch weder die Picture- noch die Datagrid-Darstellung angepasst wird. 
		/// Aber selbst wenn  man die Datenbanktabellen hinter der Datagrid-Darstellung lÃ¶scht, so zeigt 
		/// das Datagrid weiterhin den letzten Stand an. AuÃerdem fehlt dann die DataRowDeleted Bestimmung.
		/// Daher bNoRefresh vor dem Delete=false belassen und Datatable neu erstellen bevor das Delete 
		/// ausgefÃ¼hrt wird, danach zurÃ¼cksetzen.
		/// 
		/// </summary>
		void ShowTable()
		{
			// Saved so that a caller that already set bNoRefresh still has it set after this
			// method returns.
			bool bOldNoRefresh = bNoRefresh;

			// Clear and Rows.Add raise RowChanged; with the flag set, those events only reach a
			// no-op branch.
			bNoRefresh = true;

			int nTblCnt = ltm.PercentTable.Pts.Count;
			// Two percent points in OnlineTable mode where the second scaled point has volume 0
			// are shown as one row. For example, points (0, 0) and (5, 0) display only the first.
			if (nTblCnt == 2 && LinearizationMode == LinearizationNavigatorBar80.LinTableMode.OnlineTable && ltm.ScaledTable.Pts[1].Y == 0)
			{
				nTblCnt = 1;
			}


			DataTable dtDataTable =  dataGrid1.DataTableSource;
			dtDataTable.Clear();
       
            for (int i = 0; i < nTblCnt; i++)
            {
                DataRow row = dtDataTable.NewRow();
                // The grid shows height above the socket. For example, X 1.5 with SocketH 0.2 is
                // displayed as 1.3; every handler adds SocketH back when it reads this column.
                row[colVsX] = ltm.ScaledTable.Pts[i].X - ltm.SocketH;
                row[colVsY] = ltm.ScaledTable.Pts[i].Y;
                // The derived columns read PercentTable at the same index i as ScaledTable, so
                // both tables are indexed in step.
                float fHeight = ltm.PercentTable.Pts[i].X;
                row[colFh] = ltm.GetDisplayedHeight(fHeight); 
                row[colAbglPc] = ltm.GetDisplayedPercent(fHeight); 
                row[colLinPc] = ltm.GetDisplayedLinPercent(fHeight); 
                row[colScaled] = ltm.GetDisplayedScaled(fHeight);
                
                // Id is the ScaledTable index of the row; a DBNull Id later marks a row the user
                // added through the grid.
                row["Id"]=i;
                dtDataTable.Rows.Add(row);
            }

			// Only the height and volume columns keep a visible width.
			m_dgts.GridColumnStyles["Id"].Width = 0;
			m_dgts.GridColumnStyles[colDist].Width = 0;
			m_dgts.GridColumnStyles[colFh].Width = 0;
			m_dgts.GridColumnStyles[colAbglPc].Width = 0;
			m_dgts.GridColumnStyles[colLinPc].Width = 0;
			m_dgts.GridColumnStyles[colScaled].Width = 0;

            dataGrid1.ResizeColumns();

            ShowPicture();

            if (!bOldNoRefresh)
    			bNoRefresh = false;
		}


		/// <summary>
		/// bNoRefresh == false bedeutet mathematische Berechnungen, bNoRefresh == true soll es bedeuten,
		/// dass nur eine Tabellen-Anzeige aufgrund von gegebenen Ausgangsdaten gemacht wird. In diesem
		/// Modus macht es keinen Sinn, auf Datagrid-InhaltsÃ¤nderung zu reagieren, also dürfen Koordinaten-
		/// wandlungen auch nicht aufgerufen werden. Aber der Grafik-Update soll trotzdem durchgefÃ¼hrt werden.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void dtDataTable_RowChanged(object sender, DataRowChangeEventArgs e )
        {
            Debug.WriteLine("dtDataTable_RowChanged " + bNoRefresh);
            // Only user edits get past this check; page-driven writes only fall through.
            if (bNoRefresh == false)
			{
				float fH, fV;
				DataRow row = e.Row;
				DataTable dt = sender as DataTable;

				// Converts the displayed height back to an absolute height by adding SocketH, the
				// reverse of ShowTable.
				fH = DtmMethodsBase.FloatParse(row[colVsX].ToString())+ ltm.SocketH;
				fV = DtmMethodsBase.FloatParse(row[colVsY].ToString());
				int index = 0;
				bool bChanged = false;

				// A row without an Id came from the grid's new-row line, not from ShowTable.
				if (row["Id"] == System.DBNull.Value)
				{
					// neu		
					if (ltm.ScaledTable.Pts.Count >= 33) // max. 33 entries
					{
						// The table holds at most 33 points; ShowTable then rebuilds the grid from
						// ltm, which drops the rejected row.
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text ("userC_sId_5","33"));
						ShowTable();
						return;
					}
					bool bRet = ltm.AddScaledTablePoint(fH, fV);
					// When the new point ends up as the last point, the adjustment height is moved
					// to its height through ChangeAdjHeight.
					if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == fH)
					{
						ltm.ChangeAdjHeight(0f, fH);
					}
					bChanged |= bRet;
				}
				else
				{
					index = (int)row["Id"];
					// Volume and height are compared separately, so an edit to either one reaches
					// ltm; a height edit that lands on the last point also moves the adjustment
					// height.
					if (ltm.ScaledTable.Pts[index].Y != fV)
					{
						ltm.ChangeScaledTablePointVolume(fV, index);
						bChanged = true;
					}
					if (ltm.ScaledTable.Pts[index].X != fH)
					{
						ltm.ChangeScaledTablePointHeight(fH, index);
						if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == fH)
						{
							ltm.ChangeAdjHeight(0f, fH);
						}
						bChanged = true;
					}
				}
				
				// A change can reorder or reindex points, so the derived columns and the Id of the
				// edited row and of every other row are rebuilt from ltm.
				if (bChanged)
				{
					// nachziehen "edit Table"
					bool bOldNoRefresh = bNoRefresh;

					bNoRefresh = true;
				
					index = 0;
					// Only an exact height match (AtXPt) updates a row; rows whose height is not
					// found keep their old values.
					LinTable.Matching m = ltm.ScaledTable.FindXPt(fH, out index);
					if (m == LinTable.Matching.AtXPt)
					{
						float fPc = ltm.PercentTable.Pts[index].X;
						row[colFh] = ltm.GetDisplayedHeight(fPc); 
						row[colAbglPc] = ltm.GetDisplayedPercent(fPc); 
						row[colLinPc] = ltm.GetDisplayedLinPercent(fPc); 
						row[colScaled] = ltm.GetDisplayedScaled(fPc); 

						ltm.ScaledTable.FindXPt(fH, out index);
						row["Id"] = index;
					}


					// Writing these rows raises RowChanged again, and the flag set above stops
					// that from recursing into ltm.
					foreach (DataRow rowLoop in dt.Rows)
					{
						// alle anderen Reihen durch
						index = 0;
						fH = DtmMethodsBase.FloatParse(rowLoop[colVsX].ToString()) + ltm.SocketH;
						m = ltm.ScaledTable.FindXPt(fH, out index);
						if (m == LinTable.Matching.AtXPt)
						{
							float fPc = ltm.PercentTable.Pts[index].X;
							rowLoop[colFh] = ltm.GetDisplayedHeight(fPc); 
							rowLoop[colAbglPc] = ltm.GetDisplayedPercent(fPc); 
							rowLoop[colLinPc] = ltm.GetDisplayedLinPercent(fPc); 
							rowLoop[colScaled] = ltm.GetDisplayedScaled(fPc); 
							ltm.ScaledTable.FindXPt(fH, out index);
							rowLoop["Id"] = index;
						}
					}

					if (!bOldNoRefresh)
						bNoRefresh = false;
				}
			
				// The picture is redrawn after every user edit, even when nothing changed.
				ShowPicture();
			}
        }

		private void dtDataTable_RowDeleting(object sender, DataRowChangeEventArgs e)
		{
			int index = 0;
			// The point to remove is found by the row's absolute height; a row with no matching
			// point only triggers a redraw.
			float fH = DtmMethodsBase.FloatParse(e.Row[colVsX].ToString()) + ltm.SocketH;
	
			LinTable.Matching m = ltm.ScaledTable.FindXPt(fH, out index);
			if (m == LinTable.Matching.AtXPt)
			{
				ltm.DeleteTablePoint(index); 
				// Rows behind the deleted point now refer to one index lower in ltm.ScaledTable.
				bool bOldNoRefresh = bNoRefresh;
				bNoRefresh = true;
				// Ids above the removed index are shifted down so that each row still points at
				// the same ScaledTable point. For example, deleting index 2 turns Ids 3 and 4 into
				// 2 and 3. The dying row and rows already in Deleted state are skipped.
				foreach (DataRow rowLoop in ((DataTable)sender).Rows)
				{
					if (rowLoop != e.Row && rowLoop.RowState != DataRowState.Deleted
						&& rowLoop["Id"] != System.DBNull.Value && (int)rowLoop["Id"] > index)
					{
						rowLoop["Id"] = (int)rowLoop["Id"] - 1;
					}
				}
				if (!bOldNoRefresh)
					bNoRefresh = false;
				// If the vessel height is now below the 100% adjustment height and more than one
				// point remains, the adjustment moves to the last remaining point's height.
				if ((ltm.VesselH - ltm.Adj100FromVesselBottom) < 0 && ltm.ScaledTable.Pts.Count > 1)
				{
					ltm.ChangeAdjHeight(0, ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X);
				}
			}
			ShowPicture();
		}

        void ShowPicture()
        {
            // The curve is plotted from the percent table: X values as heights and Y values as
            // volumes.
            double[] xy = new double[ltm.PercentTable.Pts.Count];
            double[] yy = new double[ltm.PercentTable.Pts.Count];

            for (int i = 0; i < ltm.PercentTable.Pts.Count; i++)
            {
                xy[i] = ltm.PercentTable.Pts[i].X;
                yy[i] = ltm.PercentTable.Pts[i].Y;
            }

            try
            {
                // The adjustment heights are expressed as a percent of the vessel height. For
                // example, Adj0 0.5, Adj100 4.5 and VesselH 5 give 10 and 90.
                float fMin = ltm.Adj0FromVesselBottom / ltm.VesselH * 100;
                float fMax = ltm.Adj100FromVesselBottom / ltm.VesselH * 100;

                string sV = "H %";  // Begrenzung fÃ¼r V - wegen Exception im Ãbersetzungsfeld
                string sH = "V %";
                // Axis labels use the first character of two dictionary texts plus " %"; the
                // defaults apply only when there is no dictionary.
                if (arg.Dictionary != null)
                {
                    sH = arg.Dictionary.Text("78").Substring(0,1) + " %";
                    sV = arg.Dictionary.Text("2610").Substring(0,1) + " %";
                }
                System.Drawing.Bitmap bmImage = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.LintabGraphFlex80.GetBitmap
                                                                                (xy, yy,
                                                                                pictureBoxLtb.Width,
                                                                                pictureBoxLtb.Height,
                                                                                Color.White,
                                                                                false,
                                                                                fMin, fMax,
                                                                                sH, sV
                                                                                );


                this.pictureBoxLtb.Image = bmImage;
            }
            catch (Exception)
            {
                // Any failure, such as Substring on an empty dictionary text or a failed bitmap
                // build, leaves the picture empty instead of throwing.
                this.pictureBoxLtb.Image = null;
            }
        }

        private void buttonImport_Click(object sender, System.EventArgs e)
        {
			// add or get existing
			float fHeight = DtmMethodsBase.FloatParse(sgTextActualHeight.CurrentValue) + ltm.SocketH;
			// The manual box is read only in manual mode; in both cases SocketH is added to get
			// the absolute height.
			if (radioButtonManualValue.Checked)
				fHeight = DtmMethodsBase.FloatParse(sgTextBoxManualHeight.CurrentValue)  + ltm.SocketH;

			float fVolume = DtmMethodsBase.FloatParse(sgTextBoxNewVolume.CurrentValue);

			// Decided before the table changes: the point counts as first when it lies above the
			// current 100% adjustment or when Scale100 is zero, and the adjustment height then
			// moves to it after the add.
			bool bFirstPoint = (fHeight > ltm.Adj100FromVesselBottom) || (ltm.Scale100 == 0);
			int index = 0;
			
			// A point at exactly the same height only has its volume overwritten, so the 33-point
			// cap applies only to new heights.
			LinTable.Matching m = ltm.ScaledTable.FindXPt(fHeight, out index);
			if (m == LinTable.Matching.AtXPt)
			{
				ltm.ChangeScaledTablePointVolume(fVolume, index);
			}
			else
			{

				if (ltm.ScaledTable.Pts.Count >= 33) // max. 33 entries
				{
					arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text ("userC_sId_5","33"));
					return;
				}
				if (ltm.AddScaledTablePoint(fHeight, fVolume))
				{
					if (bFirstPoint)
					{
						ltm.ChangeAdjHeight(0f, fHeight);
					}
				}
        
			}

			ShowTable();

			// Without communication, the point stays in ltm only and nothing is sent to the
			// device.
			if (arg.Context.CommunicationPossible)
				StartDownload();

			// After an import, the navigator lets the user step forward and the page reports a
			// data change.
			navigator.BlockStepForward = false;
            onDataChanged();
        }

		private void StartDownload()
		{
			// fn supplies the parameter names for the adjustment and scaling variables; each is
			// cloned from arg.Variables into iv.
			P3BarFunctions fn = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

			ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables iv = new InstanceVariables(true);

			iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameMaxPhysicalValue()).Clone());
			iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameMinPhysicalValue()).Clone());

            iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameMaxScale(arg)).Clone());
            iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameMinScale(arg)).Clone());
            iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameScalingUnit(arg)).Clone());
            iv.Variables.Add(arg.Variables.GetVariable(fn.GetParNameScalingFormat(arg)).Clone());

			// socket height - invisible but stored
            iv.Variables.Add(arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Clone());
            
            // LinarizationCurve_VesselHeight - invisible but stored
			iv.Variables.Add(arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Clone());

			// any case - the linearisation curve values
			ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray x = arg.Variables.GetVariable("LinTabX") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
            ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray y = arg.Variables.GetVariable("LinTabY") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
			ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable iv1;

			// LinTabX and LinTabY are written in place in arg.Variables and then cloned. Index 0
			// gets 0, indexes before the last percent point get that point's value, and all later
			// slots get 100. For example, with 4 points and 6 slots: 0, p1, p2, 100, 100, 100.
			for (int i = 0; i < x.Variables.Count; i++)
			{
				iv1 = x.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(x.ID, i));
				if (i < (ltm.PercentTable.Pts.Count - 1))
				{
					iv1.ValueDbl = i == 0 ? 0 : ltm.PercentTable.Pts[i].X;
					iv1.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				}
				else
				{
					iv1.ValueDbl = 100;
					iv1.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				}

				iv1 = y.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(y.ID, i));
				if (i < (ltm.PercentTable.Pts.Count - 1))
				{
					iv1.ValueDbl = i == 0 ? 0 : ltm.PercentTable.Pts[i].Y;
					iv1.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				}
				else
				{
					iv1.ValueDbl = 100;
					iv1.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				}
			}

            iv.Variables.Add(x.Clone());
            iv.Variables.Add(y.Clone());

			// Values are set on the clones in iv, taken from ltm's adjustment, scaling, socket and
			// vessel heights.
			iv.GetVariable(fn.GetParNameMaxPhysicalValue()).ValueDbl = ltm.AdjHeight100;
			iv.GetVariable(fn.GetParNameMinPhysicalValue()).ValueDbl = ltm.AdjHeight0;

				iv.GetVariable(fn.GetParNameMaxScale(arg)).ValueDbl = ltm.Scale100;
				iv.GetVariable(fn.GetParNameMinScale(arg)).ValueDbl = ltm.Scale0;
				iv.GetVariable(fn.GetParNameScalingUnit(arg)).ValueDbl = ltm.ScalingUnit;
				iv.GetVariable(fn.GetParNameScalingFormat(arg)).ValueDbl = ltm.ScalingFormat;

			iv.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl = ltm.SocketH;
			iv.GetVariable("LinarizationCurve_VesselHeight").ValueDbl = ltm.VesselH;

			LinearizationAssiDownloadData dd = new LinearizationAssiDownloadData();
			dd.Variables = iv;
			string sMessage = "";
	        // The variables go out as one serialized LinearizationAssiDownload action; the
	        // communication indicator shown here is hidden by CallbackMessage when the download
	        // job reports back.
	        onAction("LinearizationAssiDownload", dd.Serialize(), ref sMessage);
			showCommunication(arg.Dictionary.Text("userB_sId_120206_104351"));
 		}

        private void LinearizationAssistentTankTablePage2_Resize(object sender, EventArgs e)
        {
            // vertical law
            dataGrid1.Height = panelEdit.Height - dataGrid1.Top - 12;
        }

		private void menuItemDeleteList_Click_1(object sender, System.EventArgs e)
		{
			// On Yes, a new table is created for the current vessel height, the scaled table is
			// recalculated and the grid is rebuilt; nothing is sent to the device here.
			if (arg.Context.SpecificFunctionContext.FdtMessageBox(arg.Dictionary.Text("userA_sId_121128_120222"), 
				System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question,
				System.Windows.Forms.MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				ltm.CreateNewTable(ltm.VesselH);
				ltm.CalculateToScaledTank();
				ShowTable();
			}
		}

		private void dataGrid1_Click(object sender, System.EventArgs e)
		{
			int nHit = this.dataGrid1.CurrentRowIndex;
			int nTbl = this.dataGrid1.CurrentCell.RowNumber;
			if (nHit != nTbl)
			{
				this.dataGrid1.CurrentRowIndex = nTbl;
			}
		}

		private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
		{
			// Deleting the grid row raises RowDeleting, which removes the matching point from ltm.
			dataGrid1.DeleteCurrentLine();
		}

        private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition)
        {
			contextMenu1.Show(dataGrid1, pCurrentPosition);
        }

		private void radioButtonActualValue_CheckedChanged(object sender, EventArgs e)
		{
			// Both height boxes share one location, so only the box for the selected source is
			// shown.
			sgTextBoxManualHeight.Visible = false;
			sgTextActualHeight.Visible = true;
		}

		private void radioButtonManualValue_CheckedChanged(object sender, EventArgs e)
		{
			sgTextBoxManualHeight.Visible = true;
			sgTextActualHeight.Visible = false;
		}

		private void sgTextBoxNewVolume_ValueChanged(object sender, EventArgs e)
		{
			// Import is enabled only when a volume is entered and, in manual mode, a manual height
			// too; in measured mode the height box is not checked. The same rule is repeated in
			// the manual-height handler.
			if (sgTextBoxNewVolume.CurrentValue == "" || (sgTextBoxManualHeight.CurrentValue == "" && radioButtonManualValue.Checked))
				buttonImport.Enabled=false;
			else
				buttonImport.Enabled=true;
		}

		private void sgTextBoxManualHeight_ValueChanged(object sender, EventArgs e)
		{
			if (sgTextBoxNewVolume.CurrentValue == "" || (sgTextBoxManualHeight.CurrentValue == "" && radioButtonManualValue.Checked))
				buttonImport.Enabled=false;
			else
				buttonImport.Enabled=true;
		}



        public override System.String CallbackMessage(System.String messageType, System.Object messageData)
        {
			// Any message data that is not a CommServiceResult is answered with "1" and otherwise
			// ignored.
			if (messageData is CommServiceResult)
			{
				P3BarFunctions fn = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
				CommServiceResult csr = messageData as CommServiceResult;
				
				// Job has been finished, there was a sensor value read job 
				if (csr.JobType == CommJob.JobTypes.dynamicValues.ToString())
				{
					// When the measured-height box is editable, the dynamic values are not used
					// and "0" is returned.
					if (sgTextActualHeight.Readonly == false)
					{
						return "0";
					}
					if (csr.Success == 1)
					{
						System.Xml.XmlElement xe = (csr.SpecificData as CsrDynValues).GetDynValues();
					
						System.String xpath = System.String.Empty;
						// The device unit decides which of the two dynamic values is read as the
						// height.
						if (fn.IsDistanceUnit(arg))
							xpath = @"DynVal[@name=""PhysicalPressureAndHeightValues_Value2""]";
						else
							xpath = @"DynVal[@name=""PhysicalPressureAndHeightValues_Value1""]";

						System.Xml.XmlElement xeVal = (System.Xml.XmlElement)xe.SelectSingleNode(xpath);
						if (xeVal != null)
						{
							// The value is formatted with the device-unit format info and shown
							// with the unit from the response.
							float fValue = DtmMethodsBase.FloatParse(xeVal.GetAttribute("valueStrFm"));
							int nFmtInfoIndex = fn.FormatInfoDeviceUnit(arg);

							sgTextActualHeight.CurrentValue = fn.GetFormatedValue(fValue, nFmtInfoIndex);
							sgTextActualHeight.CurrentUnit = xeVal.GetAttribute("unitStr");
						}
						else
							sgTextActualHeight.CurrentValue = "---";

					}
					else
						sgTextActualHeight.CurrentValue = "---";
				}
				
				// The download result only hides the indicator shown by StartDownload.
				if (csr.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString())
					hideCommunication();
			}
            return "1";
        }
	}
}
