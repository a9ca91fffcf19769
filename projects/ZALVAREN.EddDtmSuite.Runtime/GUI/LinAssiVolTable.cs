/*
 * Wizard page that builds a volume linearization table by filling a vessel step by step. Each
 * import adds or updates one height/volume point in the navigator's ltm. The grid and the curve
 * picture only mirror ltm. ShowTable rebuilds the grid from ltm, while grid edits flow back
 * through the RowChanged and RowDeleting handlers, which update ltm and then recompute the derived
 * columns. The shared bNoRefresh flag stops those handlers from reacting while the page writes
 * rows itself. When the device is reachable, an import also downloads the table, and
 * CallbackMessage receives measured distances and the end of the download.
 */
using System;
using System.Data;
using System.Drawing;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
public class LinAssiVolTable : AssistentPageBase
{
	#region Nested Classes
	#endregion
	#region Variablen
	private System.Windows.Forms.DataGridTableStyle m_dgts;
	/// <summary>
	/// Taken from the navigator in initPage; all table data lives here, and the grid is rebuilt
	/// from it.
	/// </summary>
	private ZALVAREN.EddDtmSuite.Runtime.GUI.LinTabManager ltm;
	/// <summary>
	/// True while the page writes grid rows itself, so that dtDataTable_RowChanged ignores those
	/// writes.
	/// </summary>
	private bool bNoRefresh = false;
	/// <summary>
	/// Copied from the navigator. Only mode 3 changes how ShowTable counts the rows.
	/// </summary>
	private int LinearizationMode = 0;

	#region Spalten
	/// <summary>
	/// Column indexes into the grid's data table. Columns 0 and 1 are the editable scaled height
	/// and volume; columns 2 to 6 hold derived values that ShowTable hides.
	/// </summary>
	int colVsX = 0;
	int colVsY = 1;
	int colDist = 2;
	int colFh = 3;
	int colAbglPc = 4;
	int colLinPc = 5;
	int colScaled = 6;
	#endregion

	/// <summary>
	/// Units and formats are filled in by LinAssiTableGrid.Bind in initPage; lengthFmt also formats
	/// the measured height.
	/// </summary>
	private string lengthUnit = "";
	private string lengthFmt = "0.00";
	private string scaleFmt = "0.000";
	private string volumeUnit = "";
	private string volumeFmt = "0.000";

	private System.ComponentModel.Container components = null;
	#endregion
	#region Windows-Steuerelemente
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
	private System.Windows.Forms.Button buttonImport;

	#endregion
	#region Komponenten-Designer-generierter Code
	private System.Windows.Forms.GroupBox groupBox1;
	private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelhdr;
	private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelNo1;
	private System.Windows.Forms.Label labelNo2Info2;
	private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxNewVolume;
	private System.Windows.Forms.Label LabelNo2;
	private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextActualHeight;
	private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxManualHeight;
	private System.Windows.Forms.RadioButton radioButtonActualValue;
	private System.Windows.Forms.RadioButton radioButtonManualValue;
	#endregion

	public LinAssiVolTable()
	{
		// Erforderlich für die Windows Form-Designerunterstützung
		InitializeComponent();
	}

	/// <summary>
	/// Die verwendeten Ressourcen bereinigen.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Vom Komponenten-Designer generierter Code
	/// <summary>
	/// Designer layout. The measured and the manual height boxes share location (24,184), and the
	/// radio buttons decide which of the two is visible.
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
		this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
		this.dataGrid1.NotDeletableValueMax = 0;
		this.dataGrid1.NotDeletableValueMin = 0;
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
		this.labelNo2Info2.Text = "Mit \"Stützwert übernehmen\" erfolgt die Speicherung im Gerät. Max.-Abgleich, Skali" +
			"erung und Behälterhöhe werden angepasst.";
		// 
		// sgTextActualHeight
		// 
		this.sgTextActualHeight.CurrentUnit = "";
		this.sgTextActualHeight.CurrentValue = null;
		this.sgTextActualHeight.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
		this.sgTextActualHeight.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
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
		this.sgTextBoxNewVolume.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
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
		this.sgTextBoxNewVolume.ValueChanged += new System.EventHandler(this.sgTextBoxNewVolume_ValueChanged);
		this.sgTextBoxNewVolume.ValueForeColor = System.Drawing.SystemColors.ControlText;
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
		this.sgTextBoxManualHeight.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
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
		this.sgTextBoxManualHeight.ValueChanged += new System.EventHandler(this.sgTextBoxManualHeight_ValueChanged);
		this.sgTextBoxManualHeight.ValueForeColor = System.Drawing.SystemColors.ControlText;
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
		// LinAssiVolTable
		// 
		this.Name = "LinAssiVolTable";
		this.Size = new System.Drawing.Size(696, 616);
		this.Resize += new System.EventHandler(this.LinearizationAssistentTankTablePage2_Resize);
        this.panelPicture.ResumeLayout(false);
		this.panelEdit.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
	}
	#endregion
	#region Eigenschaften

	#endregion
	#region Methoden
	/// <summary>
	/// Binds the table of the navigator's linearisation to the grid and shows it; a point is taken
	/// at the measured height unless the manual height is chosen.
	/// </summary>
	protected override bool initPage()
	{
		ltm = ((LinearizationNavigator)navigator).Ltm;
		LinearizationMode = ((LinearizationNavigator)navigator).LinearizationMode;
		// Bind prepares the grid from ltm, returns the table style that ShowTable uses to hide
		// columns, and hands over the two row handlers. That is why grid edits reach this page
		// only after initPage has run.
		m_dgts = LinAssiTableGrid.Bind(dataGrid1, viewSettings, arg, ltm, out lengthUnit, out volumeUnit, out lengthFmt, out volumeFmt,
			new DataRowChangeEventHandler(dtDataTable_RowChanged), new DataRowChangeEventHandler(dtDataTable_RowDeleting));
		sgTextBoxNewVolume.CurrentUnit = volumeUnit;
		sgTextBoxManualHeight.CurrentUnit = lengthUnit;
		sgTextActualHeight.CurrentUnit = lengthUnit;
		// Measured mode is chosen when communication is possible, manual entry otherwise. Setting
		// Checked raises the handlers that swap which height box is visible.
		radioButtonActualValue.Checked = arg.Context.CommunicationPossible;
		radioButtonManualValue.Checked = !arg.Context.CommunicationPossible;
		// The grid is filled only after the units have been set on the text boxes.
		ShowTable();
		return true;
	}

	/// <summary>
	/// Always passes. Moving forward is controlled through navigator.BlockStepForward instead,
	/// which buttonImport_Click clears.
	/// </summary>
	public override bool ValidatePage()
	{
		return true;
	}

	#region Kommunikation
	/// <summary>
	/// Receives communication results. Dynamic-value reads update the measured height box, and a
	/// finished linearization download hides the progress view.
	/// </summary>
	public override string CallbackMessage(string messageType, object messageData)
    {
        if (messageData is CommServiceResult)
        {
            CommServiceResult rc = messageData as CommServiceResult;

            if (rc.JobType == CommJob.JobTypes.dynamicValues.ToString())
            {
                // While the measured-height box is editable the read result is not applied, and
                // "0" is returned instead of "1".
                if (sgTextActualHeight.Readonly == false)
                {
                    return "0";
                }
                if (rc.Success == 1)
                {
                    // The value list is read only for a successful job; a failed read shows "---".
                    XmlElement ele = (rc.SpecificData as CsrDynValues).GetDynValues();

                    XmlElement valueElement = (XmlElement)ele.SelectSingleNode("DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");

                    if (valueElement != null)
                    {
                        P3Functions vFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);

                        float val = DtmMethodsBase.FloatParse(valueElement.GetAttribute("valueStrFm"));
                        int dispunit = vFunctions.FormatInfoDeviceUnit(arg);

                        // The device reports a distance from the sensor; the page shows height, so
                        // the value is subtracted from MaxDistance. Example: MaxDistance 10.00 and
                        // a reading of 7.50 show 2.50.
                        sgTextActualHeight.CurrentValue = (ltm.MaxDistance - val).ToString(lengthFmt);
                        // The unit shown is the unit string reported with the reading, which
                        // replaces the lengthUnit set in initPage.
                        sgTextActualHeight.CurrentUnit = valueElement.GetAttribute("unitStr");
                    }
                    else
                        sgTextActualHeight.CurrentValue = "---";
                }
                else
                    sgTextActualHeight.CurrentValue = "---";
            }

            // A finished write hides the progress view that StartDownload showed.
            if (rc.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString())
                this.hideCommunication();
        }
        return "1";
    }

	/// <summary>
	/// Builds a variable set from ltm with adjustment, scaling, vessel and table values, serializes
	/// it, sends it as a LinearizationAssiDownload action, and shows the progress view that
	/// CallbackMessage later hides.
	/// </summary>
	private void StartDownload()
	{
		P3Functions vFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);

		// The download set holds clones, so the page's own variables are only changed through the
		// two table arrays edited in place below.
		InstanceVariables instVar = new InstanceVariables(true);

		instVar.Variables.Add(this.arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").Clone());
		instVar.Variables.Add(this.arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").Clone());

		// The names of the scaling parameters are resolved by P3Functions for the current
		// arguments rather than being fixed.
		instVar.Variables.Add(this.arg.Variables.GetVariable(vFunctions.GetParNameMaxScale(this.arg)).Clone());

		instVar.Variables.Add(this.arg.Variables.GetVariable(vFunctions.GetParNameMinScale(this.arg)).Clone());
		instVar.Variables.Add(this.arg.Variables.GetVariable(vFunctions.GetParNameScalingUnit(this.arg)).Clone());
		instVar.Variables.Add(this.arg.Variables.GetVariable(vFunctions.GetParNameScalingFormat(this.arg)).Clone());
        instVar.Variables.Add(this.arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Clone());
		instVar.Variables.Add(this.arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Clone());

        // The intermediate height is sent only for FMCW device types.
        if (P3Functions.IsFmcw(this.arg.Context.DeviceTypeId))
		    instVar.Variables.Add(this.arg.Variables.GetVariable("LinarizationCurve_IntermediateHeight").Clone());


		InstanceVariableArray tableX = this.arg.Variables.GetVariable("LinTabX") as InstanceVariableArray;
		InstanceVariableArray tableY = this.arg.Variables.GetVariable("LinTabY") as InstanceVariableArray;

		InstanceVariable iVarNew;

		// The loop runs over every slot of the device arrays, not just over the points, so the
		// slots after the last point are overwritten as well.
		for (int i = 0; i < tableX.Variables.Count; i++)
		{
			iVarNew = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
			// Only the first Count-1 points are copied; every later slot, including the one for
			// the last point, is written as 100, so the table always closes at 100/100. Example: 3
			// points and 33 slots give slot 0 = 0, slot 1 = point 1, slots 2..32 = 100.
			if (i < ltm.PercentTable.Pts.Count - 1)
				iVarNew.ValueDbl = i == 0 ? 0.0d : ltm.PercentTable.Pts[i].X;
			else
				iVarNew.ValueDbl = 100.0d;
			iVarNew.Status = InstanceVariables.InstanceDataStatusTypes.validModified;

			iVarNew = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
			if (i < ltm.PercentTable.Pts.Count - 1)
                iVarNew.ValueDbl = i == 0 ? 0.0d : ltm.PercentTable.Pts[i].Y;
			else
				iVarNew.ValueDbl = 100.0d;
			iVarNew.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
		}

		// The arrays are cloned only after they have been filled, so the clones carry the new
		// table values.
		instVar.Variables.Add(tableX.Clone());
		instVar.Variables.Add(tableY.Clone());

		// The values are set on the clones after they are added; the originals keep their old
		// values.
		instVar.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl = ltm.AdjDist100;
		instVar.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl = ltm.AdjDist0;

		instVar.GetVariable(vFunctions.GetParNameMaxScale(this.arg)).ValueDbl = ltm.Scale100;
		instVar.GetVariable(vFunctions.GetParNameMinScale(this.arg)).ValueDbl = ltm.Scale0;
		instVar.GetVariable(vFunctions.GetParNameScalingUnit(this.arg)).ValueDbl = ltm.ScalingUnit;
		instVar.GetVariable(vFunctions.GetParNameScalingFormat(this.arg)).ValueDbl = ltm.ScalingFormat;
		instVar.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl = ltm.SocketH;
		instVar.GetVariable("LinarizationCurve_VesselHeight").ValueDbl = ltm.VesselH;

		LinearizationAssiDownloadData lDownData = new LinearizationAssiDownloadData();

		lDownData.Variables = instVar;

		string result = "";
		// The result string from the action is not inspected; completion is reported later through
		// CallbackMessage.
		this.onAction("LinearizationAssiDownload", lDownData.Serialize(), ref result);

		this.showCommunication(this.arg.Dictionary.Text("mira_sId_120206_104351"));
	}
	#endregion

	/// <summary>
	/// Rebuilds every grid row from ltm, one row per point, then hides the derived columns and
	/// redraws the curve.
	/// </summary>
	private void ShowTable()
	{
		// The caller's bNoRefresh is saved and restored at the end, so a nested call does not
		// clear a block the caller set. While it is set, the RowChanged events raised by Clear and
		// Rows.Add are ignored.
		bool noRefresh = bNoRefresh;

		bNoRefresh = true;

		// Anzahl der Punkte (maximal)
		int iPts = ltm.PercentTable.Pts.Count;

        // In mode 3 a table of two points whose second volume is 0 shows only its first row.
        if (iPts == 2 && LinearizationMode == 3
            && ltm.ScaledTable.Pts[1].Y == 0.0f)
            iPts = 1;

		// Datentabelle löschen
		DataTable dtDataTable = this.dataGrid1.DataTableSource;

		dtDataTable.Clear();

		DataRow drDataRow;

		// Columns 0 and 1 come from ScaledTable. The derived columns are computed from the same
		// point's percent height in PercentTable, so both tables must share their indexes.
		for (int i = 0; i < iPts; i++)
		{
			drDataRow = dtDataTable.NewRow();

			drDataRow[this.colVsX] = ltm.ScaledTable.Pts[i].X;
			drDataRow[this.colVsY] = ltm.ScaledTable.Pts[i].Y;

            float percentX = ltm.PercentTable.Pts[i].X;

            drDataRow[this.colDist] = ltm.GetDisplayedDistance(percentX);
            drDataRow[this.colFh] = ltm.GetDisplayedHeight(percentX);
            drDataRow[this.colAbglPc] = ltm.GetDisplayedPercent(percentX);
            drDataRow[this.colLinPc] = ltm.GetDisplayedLinPercent(percentX);
            drDataRow[this.colScaled] = ltm.GetDisplayedScaled(percentX);
			// Id stores the point's index, which RowChanged uses to map an edited row back to its
			// point.
			drDataRow["Id"] = i;
			dtDataTable.Rows.Add(drDataRow);
		}

		// Only the two scaled columns stay visible; Id and the derived columns keep their data but
		// get width 0.
		this.m_dgts.GridColumnStyles["Id"].Width = 0;
		this.m_dgts.GridColumnStyles[this.colDist].Width = 0;
		this.m_dgts.GridColumnStyles[this.colFh].Width = 0;
		this.m_dgts.GridColumnStyles[this.colAbglPc].Width = 0;
		this.m_dgts.GridColumnStyles[this.colLinPc].Width = 0;
		this.m_dgts.GridColumnStyles[this.colScaled].Width = 0;

		this.dataGrid1.ResizeColumns();

		this.ShowPicture();

		if (!noRefresh)
			bNoRefresh = false;
	}

	/// <summary>
	/// Applies a grid edit to ltm. A row without an Id becomes a new point, while an existing row
	/// changes the volume and/or height of its point. After that the derived cells of all rows are
	/// rewritten and the curve is redrawn.
	/// </summary>
	private void dtDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
	{
		Debug.WriteLine("dtDataTable_RowChanged " + bNoRefresh);

		if (!bNoRefresh)
		{
			float valueX;
			float valueY;

			DataRow row = e.Row;

			DataTable dataTable = sender as DataTable;

			// Both edited cells are read back as text and parsed with FloatParse, whatever their
			// column type.
			valueX = DtmMethodsBase.FloatParse(row[this.colVsX].ToString());
			valueY = DtmMethodsBase.FloatParse(row[this.colVsY].ToString());

			int pos = 0;

			bool changed = false;

			// A row without Id was typed into the grid and has no table point yet. Rows filled by
			// ShowTable always carry their index.
			if (row["Id"] == System.DBNull.Value)
			{
				// The table holds at most 33 points. Redrawing from ltm discards the typed row.
				if (ltm.ScaledTable.Pts.Count >= 33)
				{
					this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("ben_sId_5", "33"));

					// Tabelle neu schreiben (die letzte Zeile wird wieder gelöscht)
					this.ShowTable();
					return;
				}

				// AddScaledTablePoint reports whether a point was actually added, and only that
				// result marks the table as changed.
				bool newPt = ltm.AddScaledTablePoint(valueX, valueY);

                // The new point became the highest height, so the adjustment is moved to it.
                if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == valueX)
                    ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, valueX);

				changed |= newPt;
			}

			else
			{
				// Id holds the index written by the last rebuild or recompute.
				pos = (int)row["Id"];

				// The volume is changed before the height, while pos still refers to the point's
				// index before any reordering.
				if (ltm.ScaledTable.Pts[pos].Y != valueY)
				{
					ltm.ChangeScaledTablePointVolume(valueY, pos);
					changed = true;
				}

				if (ltm.ScaledTable.Pts[pos].X != valueX)
				{
					ltm.ChangeScaledTablePointHeight(valueX, pos);

                    if (ltm.ScaledTable.Pts[ltm.ScaledTable.Pts.Count - 1].X == valueX)
                        ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, valueX);

					changed = true;
				}
			}

			if (changed)
			{
				// Writing derived cells below raises RowChanged again; the flag stops that
				// re-entry.
				bool noRefresh = this.bNoRefresh;
				this.bNoRefresh = true;

				pos = 0;
                // Point indices can shift after an add or height change, so each row's Id is
                // looked up again by its height rather than trusted.
                LinTable.Matching found = ltm.ScaledTable.FindXPt(valueX, out pos);

                if (found == LinTable.Matching.AtXPt)
                {
                    float xPt = ltm.PercentTable.Pts[pos].X;

                    row[colDist] = ltm.GetDisplayedDistance(xPt);
                    row[colFh] = ltm.GetDisplayedHeight(xPt);
                    row[colAbglPc] = ltm.GetDisplayedPercent(xPt);
                    row[colLinPc] = ltm.GetDisplayedLinPercent(xPt);
                    row[colScaled] = ltm.GetDisplayedScaled(xPt);
                    ltm.ScaledTable.FindXPt(valueX, out pos);
                    row["Id"] = pos;
                }

				// Changing one point can alter the derived values of all others, so every row is
				// recomputed.
				foreach (DataRow dr in dataTable.Rows)
				{
					pos = 0;
					valueX = DtmMethodsBase.FloatParse(dr[colVsX].ToString());
                    found = ltm.ScaledTable.FindXPt(valueX, out pos);

					if (found == LinTable.Matching.AtXPt)
					{
                        float xPt = ltm.PercentTable.Pts[pos].X;
                        dr[colDist] = ltm.GetDisplayedDistance(xPt);
						dr[colFh] = ltm.GetDisplayedHeight(xPt);
						dr[colAbglPc] = ltm.GetDisplayedPercent(xPt);
						dr[colLinPc] = ltm.GetDisplayedLinPercent(xPt);
						dr[colScaled] = ltm.GetDisplayedScaled(xPt);
						ltm.ScaledTable.FindXPt(valueX, out pos);
						dr["Id"] = pos;
					}
				}

				if (!noRefresh)
					bNoRefresh = false;
			}

			// The curve is redrawn even when no value differed from ltm.
			this.ShowPicture();
		}
	}

	/// <summary>
	/// Only the table point whose height matches the deleted row is removed; with no match only the
	/// curve is redrawn.
	/// </summary>
	private void dtDataTable_RowDeleting(object sender, DataRowChangeEventArgs e)
	{
		int iPos = 0;

		float val = DtmMethodsBase.FloatParse(e.Row[this.colVsX].ToString());

		// The deleted row is matched to its point by the height in column 0.
		LinTable.Matching found = ltm.ScaledTable.FindXPt(val, out iPos);

		if (found == LinTable.Matching.AtXPt)
        {
			ltm.DeleteTablePoint(iPos);
			// Rows behind the deleted point now refer to one index lower in ltm.ScaledTable.
			bool oldNoRefresh = bNoRefresh;
			bNoRefresh = true;
			foreach (DataRow rowLoop in ((DataTable)sender).Rows)
			{
				if (rowLoop != e.Row && rowLoop.RowState != DataRowState.Deleted
					&& rowLoop["Id"] != System.DBNull.Value && (int)rowLoop["Id"] > iPos)
					rowLoop["Id"] = (int)rowLoop["Id"] - 1;
			}
			// The flag is cleared only when it was clear before the loop, so an outer block stays
			// in place.
			if (!oldNoRefresh)
				bNoRefresh = false;

            // Höhenkorrektur (wenn nötig)
            if (ltm.VesselH - ltm.Adj100Height < 0.0f)
                ltm.ChangeHeight(ltm.MaxDistance, ltm.Adj0Height, ltm.VesselH);
        }
		
		this.ShowPicture();
	}

    /// <summary>
    /// Draws the percent table as a curve in the picture box, at the box's current size.
    /// </summary>
    private void ShowPicture()
    {
        // X holds percent of height and Y percent of volume, one entry per point of PercentTable.
        double[] valuesX = new double[ltm.PercentTable.Pts.Count];
        double[] valuesY = new double[ltm.PercentTable.Pts.Count];
    
        for (int i = 0; i < ltm.PercentTable.Pts.Count; i++)
        {
            valuesX[i] = ltm.PercentTable.Pts[i].X;
            valuesY[i] = ltm.PercentTable.Pts[i].Y;
        }

        // A zero VesselH or a drawing error leaves the picture empty instead of raising.
        try
        {
            // Adjustment distances are turned into percent of vessel height for the curve's
            // markers. Example: MaxDistance 10, AdjDist0 10, VesselH 8 gives h0 = 0.
            float h0 = (ltm.MaxDistance - ltm.AdjDist0) / ltm.VesselH * 100.0f;
            float h10 = (ltm.MaxDistance - ltm.AdjDist100) / ltm.VesselH * 100.0f;

            string yLabelUnit = "V %";
            string xLabelUnit = "H %";

            if (this.arg.Dictionary != null)
            {
                // Takes the first letter of each dictionary text as the axis letter. An empty text
                // would make Substring throw, which the catch turns into no picture.
                xLabelUnit = this.arg.Dictionary.Text("78").Substring(0, 1) + " %";
                yLabelUnit = this.arg.Dictionary.Text("2610").Substring(0, 1) + " %";
            }

            // Each call creates a new bitmap that replaces the picture's image.
            pictureBoxLtb.Image = LintabGraphFlex80.GetBitmap(valuesX, valuesY, pictureBoxLtb.Width, pictureBoxLtb.Height,
                System.Drawing.Color.White, false, h0, h10, xLabelUnit, yLabelUnit);
        }
        catch (Exception)
        {
            pictureBoxLtb.Image = null;
        }
    }

	/// <summary>
	/// Takes a height and a volume from the text boxes, adds or updates that point in ltm, rebuilds
	/// the grid, downloads when the device is reachable, and allows the next wizard step.
	/// </summary>
	private void buttonImport_Click(object sender, System.EventArgs e)
	{
        // The measured box is parsed first and is replaced by the manual value only in manual
        // mode.
        float actualHeight = DtmMethodsBase.FloatParse(sgTextActualHeight.CurrentValue);

        if(radioButtonManualValue.Checked)
            actualHeight = DtmMethodsBase.FloatParse(sgTextBoxManualHeight.CurrentValue);

        float actualVolume = DtmMethodsBase.FloatParse(sgTextBoxNewVolume.CurrentValue);

        // The height reset is decided before the point is added, from the old 100 % height or an
        // empty scale.
        bool resetHeight = actualHeight > ltm.Adj100Height || ltm.Scale100 == 0.0f;

        int pos;

        LinTable.Matching found = ltm.ScaledTable.FindXPt(actualHeight, out pos);

        // An existing point at this height only gets its volume replaced, so no duplicate heights
        // arise.
        if (found == LinTable.Matching.AtXPt)
            ltm.ChangeScaledTablePointVolume(actualVolume, pos);
            else
        {
            // Same 33-point limit as for rows typed into the grid.
            if (ltm.ScaledTable.Pts.Count >= 33)
            {
                this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("ben_sId_5", "33"));
                return;
            }

            bool newPt = ltm.AddScaledTablePoint(actualHeight, actualVolume);

            // Only a point that was really added moves the adjustment; the 0 % height is then set
            // to 0.
            if (newPt && resetHeight)           // Es wurde höher gefüllt als gespeichert --> AdjDist0 aktualisieren
                ltm.ChangeHeight(ltm.MaxDistance, 0.0f, actualHeight);
        }

        // The grid is rebuilt before the download so the sent table matches what is shown.
        ShowTable();

        // Punkt ins Gerät downloaden
        if (arg.Context.CommunicationPossible)
            StartDownload();

        // Speicherung zulassen
        navigator.BlockStepForward = false;

        // Reports the change only after the table, the download and the step lock have all been
        // updated.
        this.onDataChanged();
    }

	private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
	{
		// Keeps the grid 12 pixels above the bottom edge of the edit panel.
		this.dataGrid1.Height = this.panelEdit.Height - dataGrid1.Top - 12;
	}

	/// <summary>
	/// After a confirmed question, replaces the whole table in ltm with a new one and redraws the
	/// grid.
	/// </summary>
	private void menuItemDeleteList_Click_1(object sender, System.EventArgs e)
	{
		if (arg.Context.SpecificFunctionContext.FdtMessageBox(arg.Dictionary.Text("lena_sId_121128_120222"),
			System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question,
			System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
		{
            // The new table is built from the current MaxDistance before the scaled view is
            // recalculated from it.
            ltm.CreateNewTable(ltm.MaxDistance);
            ltm.CalculateToScaledTank();

			ShowTable();
		}
	}

	/// <summary>
	/// Makes the clicked cell's row the current row when the two differ.
	/// </summary>
	private void dataGrid1_Click(object sender, System.EventArgs e)
	{
		int iOldRow = this.dataGrid1.CurrentRowIndex;
		int iNewRow = this.dataGrid1.CurrentCell.RowNumber;

		if (iOldRow != iNewRow)
			this.dataGrid1.CurrentRowIndex = iNewRow;
	}

	/// <summary>
	/// Löschen einer einzelnen Zeile aus der Tabelle
	/// </summary>
	private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
	{
		// When the row is deleted from the data table, dtDataTable_RowDeleting removes the
		// matching point from ltm.
		dataGrid1.DeleteCurrentLine();
	}

	/// <summary>
	/// Anzeigen des Kontextmenus
	/// </summary>
	/// <param name="pCurrentPosition">Koordinaten, wo sich die Maus befindet</param>
	private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition)
	{
		// The position is relative to the grid, so the menu opens at the mouse pointer.
		contextMenu1.Show(this.dataGrid1, pCurrentPosition);		
	}

	/// <summary>
	/// Runs on every change of this button, including when it is unchecked.
	/// </summary>
	private void radioButtonActualValue_CheckedChanged(object sender, System.EventArgs e)
	{
		this.sgTextBoxManualHeight.Visible = false;
		this.sgTextActualHeight.Visible = true;

	}

	/// <summary>
	/// Runs on every change of this button; showing the manual box hides the measured one.
	/// </summary>
	private void radioButtonManualValue_CheckedChanged(object sender, System.EventArgs e)
	{
		this.sgTextBoxManualHeight.Visible = true;
		this.sgTextActualHeight.Visible = false;
	}

	private void sgTextBoxNewVolume_ValueChanged(object sender, System.EventArgs e)
	{
		// Importing needs a volume, and in manual mode a height as well; measured mode does not
		// check the measured box.
		if (sgTextBoxNewVolume.CurrentValue == "" ||(sgTextBoxManualHeight.CurrentValue == "" && radioButtonManualValue.Checked))
			this.buttonImport.Enabled = false;
		else
			this.buttonImport.Enabled = true;
	}

	private void sgTextBoxManualHeight_ValueChanged(object sender, System.EventArgs e)
	{
		// Same rule as for the volume box, so both boxes decide the button the same way.
		if (sgTextBoxNewVolume.CurrentValue == "" || (sgTextBoxManualHeight.CurrentValue == "" && radioButtonManualValue.Checked))
			this.buttonImport.Enabled = false;
		else
			this.buttonImport.Enabled = true;
	}


    #endregion
}
}
