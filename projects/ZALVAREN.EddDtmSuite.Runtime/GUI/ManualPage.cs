/*
 * Wizard page of a hardware exchange that lets the user review and edit device parameters before
 * they are sent to the device. The navigator's online XML is loaded twice: domOld keeps the values
 * as read, and edits are written into domNew as value, state "2" and source "user" attributes. In
 * expert mode fillGrid lists old and new values side by side in gridPar, and rowCombo holds one
 * rowInfo per grid row; otherwise fillSgControls binds only the serial number, name and type
 * parameters to three input controls. initPage must run first, since it loads both documents and
 * chooses the view; importing a file replaces the navigator data and runs initPage again.
 * StartAsynchronousAction sends domNew as a HwExchange action, and CallbackMessage finishes the
 * step when the exchange job reports success.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Klassedefinition
	/// </summary>
	public class ManualPage : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
		#region Klassenvariable
		internal static int marginLeft = 30;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgSnr;
		/// <summary>
		/// Parameters as read from the navigator; the old-value column of the grid is filled from
		/// this document.
		/// </summary>
		private	FdtXmlDocument	domOld;
		/// <summary>
		/// Working copy that edits are written into; it is what gets exported to a file and sent to
		/// the exchange action.
		/// </summary>
		private	FdtXmlDocument	domNew;
		/// <summary>
		/// Name of the attribute that holds a parameter's or list item's display text.
		/// </summary>
		private string  txtId;
		/// <summary>
		/// Number of order text lines that fillGrid reads from the Bestelltexte.E116 parameters;
		/// gridTxt always gets this many data rows.
		/// </summary>
		private	int  maxDetails;
		private int  colValueOld;
		private int  colValueNew;
		/// <summary>
		/// One entry per gridPar row at the same index, so entry 0 is null for the header row; the
		/// grid event handlers look up each row's rowInfo here.
		/// </summary>
		private ArrayList rowCombo;

        /// <summary>
        /// Device attribute messprinzip from the last fill, passed to the device node selection
        /// when a file is imported.
        /// </summary>
        private string measTypeId;

        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgType;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgName;

		private System.Windows.Forms.Panel panelManu;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelTab;
		private C1.Win.C1FlexGrid.C1FlexGrid gridPar;
		private C1.Win.C1FlexGrid.C1FlexGrid gridTxt;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuImport;
		private System.Windows.Forms.MenuItem menuExport;
		private System.Windows.Forms.Label labelManu;
		private System.ComponentModel.Container components = null;
		#endregion Klassenvariable

		#region Konstruktoren/Destruktoren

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


		public ManualPage()
		{
			InitializeComponent();
			// German texts unless initPage picks English; grid columns: name, old value, new value;
			// order text rows as the exchange job reads them.
			domOld = new FdtXmlDocument();
			domNew = new FdtXmlDocument();
			rowCombo = new ArrayList();
			txtId = "textDE";
			colValueOld = 1;
			colValueNew = 2;
			maxDetails = 20;
		}

		/// <summary>
		/// Designer layout. The German labels and menu texts set here are replaced by dictionary
		/// texts in initPage, gridTxt and pictureBox1 start hidden, and pictureBox1 only supplies
		/// the change marker image for gridPar's owner drawing.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZALVAREN.EddDtmSuite.Runtime.GUI.ManualPage));
			this.sgSnr = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgType = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgName = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.panelManu = new System.Windows.Forms.Panel();
			this.panelTab = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.gridPar = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.gridTxt = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuImport = new System.Windows.Forms.MenuItem();
			this.menuExport = new System.Windows.Forms.MenuItem();
			this.labelManu = new System.Windows.Forms.Label();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelManu.SuspendLayout();
			this.panelTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridPar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTxt)).BeginInit();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 32);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.panelManu);
			this.panelEdit.Controls.Add(this.pictureBox1);
			this.panelEdit.Controls.Add(this.panelTab);
			this.panelEdit.Location = new System.Drawing.Point(0, 64);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 320);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// sgSnr
			// 
			this.sgSnr.CurrentUnit = "";
			this.sgSnr.CurrentValue = null;
			this.sgSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgSnr.FormatInfo = 0;
			this.sgSnr.HelpLink = null;
			this.sgSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgSnr.Label = "Seriennummer";
			this.sgSnr.Location = new System.Drawing.Point(8, 120);
			this.sgSnr.Name = "sgSnr";
			this.sgSnr.Readonly = false;
			this.sgSnr.Size = new System.Drawing.Size(552, 24);
			this.sgSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgSnr.TabIndex = 0;
			this.sgSnr.ToolTip = null;
			this.sgSnr.ToolTipStatus = null;
			this.sgSnr.ValueChanged += new System.EventHandler(this.sgSnr_ValueChanged);
			// 
			// sgType
			// 
			this.sgType.CurrentValue = null;
			this.sgType.CurrentValueId = -1;
			this.sgType.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgType.HelpLink = null;
			this.sgType.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgType.Label = "Gerätetyp";
			this.sgType.Location = new System.Drawing.Point(8, 88);
			this.sgType.Name = "sgType";
			this.sgType.Size = new System.Drawing.Size(552, 24);
			this.sgType.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgType.TabIndex = 1;
			this.sgType.ToolTip = null;
			this.sgType.ToolTipStatus = null;
			this.sgType.ValueChanged += new System.EventHandler(this.sgType_ValueChanged);
			// 
			// sgName
			// 
			this.sgName.CurrentUnit = "";
			this.sgName.CurrentValue = null;
			this.sgName.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgName.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgName.FormatInfo = 21;
			this.sgName.HelpLink = null;
			this.sgName.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgName.Label = "Name";
			this.sgName.Location = new System.Drawing.Point(8, 152);
			this.sgName.Name = "sgName";
			this.sgName.Readonly = false;
			this.sgName.Size = new System.Drawing.Size(552, 24);
			this.sgName.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgName.TabIndex = 2;
			this.sgName.ToolTip = null;
			this.sgName.ToolTipStatus = null;
			this.sgName.ValueChanged += new System.EventHandler(this.sgName_ValueChanged);
			// 
			// panelManu
			// 
			this.panelManu.Controls.Add(this.labelManu);
			this.panelManu.Controls.Add(this.sgName);
			this.panelManu.Controls.Add(this.sgSnr);
			this.panelManu.Controls.Add(this.sgType);
			this.panelManu.Location = new System.Drawing.Point(0, 24);
			this.panelManu.Name = "panelManu";
			this.panelManu.Size = new System.Drawing.Size(584, 208);
			this.panelManu.TabIndex = 3;
			// 
			// panelTab
			// 
			this.panelTab.Controls.Add(this.splitter1);
			this.panelTab.Controls.Add(this.gridPar);
			this.panelTab.Controls.Add(this.gridTxt);
			this.panelTab.Location = new System.Drawing.Point(0, 0);
			this.panelTab.Name = "panelTab";
			this.panelTab.Size = new System.Drawing.Size(568, 296);
			this.panelTab.TabIndex = 4;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 212);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(568, 4);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// gridPar
			// 
			this.gridPar.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.gridPar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridPar.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
			this.gridPar.Location = new System.Drawing.Point(0, 0);
			this.gridPar.Name = "gridPar";
			this.gridPar.Rows.DefaultSize = 17;
			this.gridPar.Size = new System.Drawing.Size(568, 216);
			this.gridPar.TabIndex = 0;
			this.gridPar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridPar_MouseDown);
			this.gridPar.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridPar_AfterEdit);
			this.gridPar.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridPar_BeforeEdit);
			this.gridPar.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.gridPar_OwnerDrawCell);
			// 
			// gridTxt
			// 
			this.gridTxt.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.gridTxt.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gridTxt.Location = new System.Drawing.Point(0, 216);
			this.gridTxt.Name = "gridTxt";
			this.gridTxt.Rows.DefaultSize = 17;
			this.gridTxt.Size = new System.Drawing.Size(568, 80);
			this.gridTxt.TabIndex = 2;
			this.gridTxt.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(512, 304);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuImport,
																						 this.menuExport});
			// 
			// menuImport
			// 
			this.menuImport.Index = 0;
			this.menuImport.Text = "Datei Import";
			this.menuImport.Click += new System.EventHandler(this.menuImport_Click);
			// 
			// menuExport
			// 
			this.menuExport.Index = 1;
			this.menuExport.Text = "Datei Export";
			this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
			// 
			// labelManu
			// 
			this.labelManu.Location = new System.Drawing.Point(16, 16);
			this.labelManu.Name = "labelManu";
			this.labelManu.Size = new System.Drawing.Size(544, 64);
			this.labelManu.TabIndex = 3;
			this.labelManu.Text = "label1";
			// 
			// ManualPage
			// 
			this.Name = "ManualPage";
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelManu.ResumeLayout(false);
			this.panelTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridPar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTxt)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion Konstruktoren/Destruktoren

		#region Overrides

		/// <summary>
		/// Asks the user to confirm leaving the page, and No keeps the wizard on this page. The
		/// question text differs when the navigator shows the device label.
		/// </summary>
		public override bool ValidatePage()
		{
            string m0 = arg.Dictionary.Text("userA_sId_346");
            if ((navigator as HwExNavigator).IsDeviceLabelVisible())
                m0 = arg.Dictionary.Text("userB_sId_140428_100747");

			if( arg.Context.SpecificFunctionContext.FdtQuestionBox(m0, MessageBoxButtons.YesNo) == DialogResult.No ) 
				return false;

			// readData returns true without reading anything, so a Yes answer always validates the
			// page.
			return readData();
		}
	

		//initialisiert die Dialoginhalte aus den Daten
		protected override bool initPage ()
		{
			panelHeader.Visible = true;
			panelPicture.Visible = false;

			panelHeader.BackColor = SystemColors.Control; 

            if ((navigator as HwExNavigator).IsDeviceLabelVisible())
            {
                labelHeader.Text = arg.Dictionary.Text("userB_sId_140428_093929");
                labelManu.Text = arg.Dictionary.Text("userB_sId_140428_100421");
            }
            else
            {
                labelHeader.Text = arg.Dictionary.Text("userA_sId_302");
		        labelManu.Text = arg.Dictionary.Text("userA_sId_369");
            }

            sgSnr.Label = arg.Dictionary.Text("1099");
            sgName.Label = arg.Dictionary.Text("28");
            sgType.Label = arg.Dictionary.Text("31360");

			menuImport.Text = arg.Dictionary.Text("userA_sId_90");
			menuExport.Text = arg.Dictionary.Text("userA_sId_91");

			// Locale 1031 is German; any other UI language reads the English text attribute of
			// parameters and list items.
			if(arg.Dictionary.CurrentLanguage.LocaleId != 1031)
				txtId = "textEN";

            // Both documents start from the same online data; each call, including the one after
            // an import, reloads them and drops earlier edits.
            domOld.LoadXml((navigator as HwExNavigator).OnlineXmlData);
            domNew.LoadXml((navigator as HwExNavigator).OnlineXmlData);

            //prüfe on also Geräte existiert
            if (domNew.Document.DocumentElement == null)
            {
                // No root element means the online data holds no device, so the page is disabled
                // and initPage returns false.
                this.panelHeader.Enabled = false;
                this.panelEdit.Enabled = false;
                this.gridPar.Visible = false; 
                this.gridTxt.Visible = false; 
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("8031"));
                return false;
            }

            // Default serial number from the variable set; fillSgControls overwrites it when an
            // E41 parameter exists.
            sgSnr.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;


			// Keeps only the header rows; showPanels refills the grid rows afterwards.
			gridPar.Rows.Count = 1;
			gridTxt.Rows.Count = 1;

			gridPar.Cols.Count = 3;
			gridPar.Cols[0].Width = 200;
			gridPar.Cols[1].Width = 150;
			gridPar.Cols[2].Width = 150;
			gridPar.Cols[1].TextAlign	= C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
			gridPar.Cols[2].TextAlign	= C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
			gridPar[0, 0] = arg.Dictionary.Text("4208");
			gridPar[0, 1] = arg.Dictionary.Text("userA_sId_312"); 
			gridPar[0, 2] = arg.Dictionary.Text("userA_sId_313"); 
			gridPar.ExtendLastCol = true;

			gridTxt.Cols.Fixed = 2;
			gridTxt.Cols.Count = 2;
			gridTxt.Cols[0].Width = 300;
			gridTxt.Cols[1].Width = 200;
			gridTxt[0, 0] = arg.Dictionary.Text("4755");
			gridTxt[0, 1] = arg.Dictionary.Text("4756");
            gridTxt.ExtendLastCol = true;

            showPanels();

			return true;
		}
		#endregion Overrides

		/// <summary>
		/// Hands the whole domNew XML to the HwExchange action, and reports the action as started
		/// only when the action writes "1" into ErrorOutput. The completion arrives later through
		/// CallbackMessage.
		/// </summary>
		public override bool StartAsynchronousAction()
		{
			string ErrorOutput = ""; 
			
			base.onAction("HwExchange", domNew.Document.OuterXml, ref ErrorOutput );

			if (ErrorOutput == "1")
				return true;

			return false;
		}

		public override string CallbackMessage(string messageType, object messageData)
		{
			// Handles only CommServiceResult messages from the two hardware exchange jobs; every
			// other message is ignored.
			if( typeof(ZALVAREN.EddDtmSuite.Runtime.CommServiceResult).IsInstanceOfType(messageData) )
			{
				ZALVAREN.EddDtmSuite.Runtime.CommServiceResult objResult = messageData as ZALVAREN.EddDtmSuite.Runtime.CommServiceResult;
				if( objResult.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.hardwareExchangeP2.ToString() || objResult.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.hardwareExchangeP3.ToString())
				{
					if( objResult.Success == 1 )
					{
						// On success the user may step back again and the wizard is told the
						// action finished. On failure only a message is shown, and the action is
						// not marked finished.
						navigator.BlockStepBack = false;
						onAsyncActionFinished (true);
					}
					else
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("userA_sId_248"));
				}
			}
			// Returns "1" whatever the message was.
			return "1";
		}
		/// <summary>
		/// Chooses the view from the navigator mode: expert mode fills and shows the parameter
		/// grid, and any other mode fills and shows the three input controls. Returns early when
		/// there is no device data.
		/// </summary>
		void showPanels()
		{
            if (domNew.Document.DocumentElement == null)
                return;

            if ((navigator as HwExNavigator).Mode == HwExNavigator.Modes.expert)
            {
                if ((navigator as HwExNavigator).IsDeviceLabelVisible())
                    labelHeader.Text = arg.Dictionary.Text("userB_sId_140428_095824");
                else
                labelHeader.Text = arg.Dictionary.Text("userA_sId_370");

                fillGrid();
                panelManu.Visible = false;
                panelTab.Dock = DockStyle.Fill;
                panelTab.Visible = true;
            }
            else
            {
                if ((navigator as HwExNavigator).IsDeviceLabelVisible())
                    labelHeader.Text = arg.Dictionary.Text("userB_sId_140428_093929");
                else
                labelHeader.Text = arg.Dictionary.Text("userA_sId_302");

                fillSgControls();
                panelTab.Visible = false;
                panelTab.Dock = DockStyle.None;
                panelManu.Visible = true;
            }
		}

		bool readData()
		{
			bool erg = true;
			
			return erg;
		}

        /// <summary>
        /// Binds the serial number, name and type controls to the first domNew parameters whose ids
        /// contain .E41., .E9. and .E29.I(0). Each bound control keeps a rowInfo in its Tag, which
        /// the ValueChanged handlers use to write changes back into domNew.
        /// </summary>
        void fillSgControls()
        {
            FdtXmlElement xeDevice = domNew.SelectSingleElement("x:ServiceDTM/x:Devices/x:Device");
            measTypeId = xeDevice.GetAttribute("messprinzip");
            FdtXmlElement xe;
            rowInfo rowData;

            //Snr
            xe = findSpecParameter(".E41.", xeDevice);
            // Without an E41 parameter the serial control stays visible with the variable value
            // from initPage and gets no new Tag, so on a first fill sgSnr_ValueChanged writes
            // nothing.
            if (xe != null)
            {
                rowData = new rowInfo(xe, txtId);
                sgSnr.Enabled = rowData.Enabled;
                sgSnr.CurrentValue = xe.GetAttribute("value");
                sgSnr.Tag = rowData;
            }

            //Name
            xe = findSpecParameter(".E9.", xeDevice);
            if(xe != null)
            {
                rowData = new rowInfo(xe, txtId);
                sgName.Enabled = rowData.Enabled;
                sgName.CurrentValue = xe.GetAttribute("value");
                sgName.Tag = rowData;
            }
            else
                sgName.Visible = false;

            //Type
            xe = findSpecParameter(".E29.I(0)", xeDevice);
            sgType.Clear();
            if (xe != null)
            {
                rowData = new rowInfo(xe, txtId);
                sgType.Enabled = rowData.Enabled;
                // Each list item becomes an entry keyed by its listData number and labelled with
                // its text in the current language.
                foreach (FdtXmlElement xeChild in xe.SelectElements("x:List/x:ListItem"))
                    sgType.Add(DtmMethodsBase.IntParse(xeChild.GetAttribute("listData")), xeChild.GetAttribute(txtId));

                // The parameter value is the listData of the selected item, e.g. value "2" selects
                // the entry that was added with key 2.
                int ri = DtmMethodsBase.IntParse(xe.GetAttribute("value"));
                sgType.CurrentValueId = ri;
                sgType.Tag = rowData;
            }
            else
                sgType.Visible = false;
        }

        /// <summary>
        /// Matches a substring of the id, not the whole id, so ".E9." matches any parameter id that
        /// contains it. Returns the first match in document order, or null.
        /// </summary>
        FdtXmlElement findSpecParameter(string idPart,  FdtXmlElement xeDevice)
        {
            foreach (FdtXmlElement xeChild in xeDevice.SelectElements("x:Parameter"))
            {
                if (xeChild.GetAttribute("id").IndexOf(idPart) >= 0)
                    return xeChild;
            }
            return null;
        }

		/// <summary>
		/// Builds gridPar from domOld's parameters, pairs each with the domNew parameter of the
		/// same id, and rebuilds rowCombo in step with the rows. Order text parameters are skipped
		/// here and assembled into gridTxt afterwards.
		/// </summary>
		void fillGrid()
		{
			rowCombo.Clear();
			rowCombo.Add(null); // dummy for column title row

			// insert data top down in grid
			int rowNr    = 0;
			FdtXmlElement xeOld;
			FdtXmlElement xeNew;
            
            xeOld = domOld.SelectSingleElement("x:ServiceDTM/x:Devices/x:Device");
            
            gridPar.Rows.Count = 1;
            measTypeId = xeOld.GetAttribute("messprinzip");

			foreach (FdtXmlElement xeChild in xeOld.SelectElements("x:Parameter"))
			{
				string txt = getText(xeChild, txtId);
				string id  = xeChild.GetAttribute("id");

				if(id.IndexOf(".E116.") >= 0) // Bestelltexte
					continue;

				gridPar.Rows.Count += 1;
				rowNr++;
                // Built from the old element first and replaced below when domNew has a parameter
                // with the same id. Without such a match the row keeps the old element.
                rowInfo rowData = new rowInfo(xeChild, txtId);

                // A leading "* " marks parameters whose source is default.
                if (xeChild.GetAttribute("source") == "default")
                    gridPar[rowNr, 0] = "* " + txt;
                else
                    gridPar[rowNr, 0] = txt;

				// Types other than ascii, integer, float and list leave the old-value cell empty.
				switch (xeChild.GetAttribute("type"))
				{
					case "ascii":
						gridPar[rowNr, colValueOld] = xeChild.GetAttribute("value");    
						break;
					case "integer":
						gridPar[rowNr, colValueOld] = xeChild.GetAttribute("value");   
						break;
					case "float":
						gridPar[rowNr, colValueOld] = xeChild.GetAttribute("value");   
						break;
					case "list":
                        gridPar[rowNr, colValueOld] = getListText(xeChild, xeChild.GetAttribute("value"));
						break;
					default:
						break;
				}

                // Looked up by the exact id, unlike findSpecParameter.
                xeNew = domNew.SelectSingleElement("x:ServiceDTM/x:Devices/x:Device/x:Parameter[@id=\"" + id + "\"]");
                if (xeNew != null)
                {
                    rowData = new rowInfo(xeNew, txtId);
                    // A parameter with list items gets its own cell style named by its id, so its
                    // new-value cell is edited through a dropdown of "listData - text" entries.
                    if (rowData.ComboList != "")
                    {
                        CellStyle cs = gridPar.Styles.Add(id);

                        cs.ComboList = getComboListText(xeChild, txtId);

                        CellRange cr = gridPar.GetCellRange(rowNr, colValueNew, rowNr, colValueNew);
                        cr.Style = gridPar.Styles[id];
                    }

                    switch (xeNew.GetAttribute("type"))
                    {
                        case "ascii":
                            gridPar[rowNr, colValueNew] = xeNew.GetAttribute("value");
                            break;
                        case "integer":
                            gridPar[rowNr, colValueNew] = xeNew.GetAttribute("value");
                            break;
                        case "float":
                            gridPar[rowNr, colValueNew] = xeNew.GetAttribute("value");
                            break;
                        case "list":
                            gridPar[rowNr, colValueNew] = getListText(xeNew, xeNew.GetAttribute("value"));
                            break;
                        default:
                            break;
                    }
                }

                // Added for every shown row, which keeps each rowCombo index equal to its grid row
                // number.
                rowCombo.Add(rowData);
			}

			// insert new/fill leftover texts
			rowNr = 0;
			gridTxt.Rows.Count = 1;
			ArrayList[] lines = new ArrayList[2];
			lines[0] = new ArrayList();
			lines[1] = new ArrayList();
			// Each order text line nr has two columns, and each column is stored as up to ten
			// segments with ids Bestelltexte.E116.I(nr;col;j). Segments are joined up to the first
			// missing one, e.g. "AB" and "CD" with j=2 absent give "ABCD"; a missing first segment
			// gives "".
			for (int nr = 0; nr < maxDetails; nr++)
			{
				for (int col = 0; col < 2; col++)
				{
					string val = "";
					for (int j = 0; j < 10; j++)
					{
                        string id = string.Format("Bestelltexte.E116.I({0};{1};{2})", nr, col, j);
						xeNew = domNew.SelectSingleElement(string.Format("x:ServiceDTM/x:Devices/x:Device/x:Parameter[@id=\"{0}\"]", id));
						if(xeNew == null)
							break;
						val += xeNew.GetAttribute("value");
					}
					lines[col].Add(val);
				}
			}

			// lines[0] always holds maxDetails entries, so gridTxt ends with 21 rows including the
			// header, even when every text is empty.
			for (int i = 0; i < lines[0].Count; i++)
			{
				gridTxt.Rows.Count += 1;
				gridTxt[i + 1, 0] = lines[0][i].ToString();
				gridTxt[i + 1, 1] = lines[1][i].ToString();
			}
		}

		/// <summary>
		/// Joins all list items as "listData - text" separated by "|", the format the grid uses for
		/// combo lists; e.g. items 0 and 1 give "0 - A|1 - B", and no items give "".
		/// </summary>
		static string getComboListText(FdtXmlElement xe, string txtId)
		{
			string erg = "";
			foreach (FdtXmlElement xChild in xe.SelectElements("x:List/x:ListItem"))
				erg += (erg == "" ? "" : "|")  + xChild.GetAttribute("listData") + " - " + getText(xChild, txtId);
			return erg;
		}

		/// <summary>
		/// Shows a list value as its "listData - text" item; a value with no matching item is shown
		/// unchanged.
		/// </summary>
		string getListText(FdtXmlElement xe, string val)
		{
			string erg = "";

			FdtXmlElement xChild = xe.SelectSingleElement(string.Format("x:List/x:ListItem[@listData=\"{0}\"]", val));
			if(xChild != null)
				erg = xChild.GetAttribute("listData") + " - " + getText(xChild, txtId);
			else
				erg = val;
			return erg;
		}

        /// <summary>
        /// Returns "" when the element has no attribute named txtId.
        /// </summary>
        static string getText(FdtXmlElement xe, string txtId)
        {
		    if(xe.Element.Attributes.GetNamedItem(txtId) != null)
			    return xe.GetAttribute(txtId);
		    return "";
        }

        /// <summary>
        /// The DTM selects the device node for measTypeId and the navigator's device version in the
        /// loaded service file, and nothing changes if that fails. Otherwise the file replaces the
        /// navigator's online data, and initPage rebuilds both documents and the view from it,
        /// which drops edits not yet exported.
        /// </summary>
        void importFile(FdtXmlDocument loadedDoc)
        {
            DtmMethodsBase dtm = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            if (!dtm.SelectServiceDtmDeviceNode(measTypeId, loadedDoc.Document, loadedDoc.NamespaceManager,  (navigator as HwExNavigator).DeviceVersion, arg.Context, arg.Dictionary))
                return;

            (navigator as HwExNavigator).OnlineXmlData = loadedDoc.Document.OuterXml;

            initPage();
        }
		#region Edit
		/// <summary>
		/// Cancels every edit except in the new-value column of a row whose rowInfo is enabled.
		/// </summary>
		private void gridPar_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			e.Cancel = true;
			if (e.Col == colValueNew) 
			{
				rowInfo rowData = rowCombo[e.Row] as rowInfo;
				if (rowData.Enabled)
					e.Cancel = false;
			}
		}

		/// <summary>
		/// Normalises the edited text by parameter type, then writes it to the row's element only
		/// when it differs from the stored value, and marks it as a user change.
		/// </summary>
		private void gridPar_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			string val = gridPar[e.Row, e.Col].ToString().Trim();
			rowInfo rowData = rowCombo[e.Row] as rowInfo;

			//das Ende (aus ComboBox ins Feld übernehmen) wegschneiden beim Speichern 
			switch (rowData.XeNew.GetAttribute("type"))
			{
				case "ascii":
					break;
				case "integer":
					// Numeric input is passed through the parse helpers so that the cell and the
					// XML hold the parsed form.
					val = DtmMethodsBase.IntParse(val).ToString();
					gridPar[e.Row, e.Col] = val;
					break;
				case "float":
					val = DtmMethodsBase.DoubleParse(val).ToString();
					gridPar[e.Row, e.Col] = val;
					break;
				case "list":
					// A list cell shows "listData - text" (see getListText and getComboListText).
					// Only the part before the first '-' is kept as the value, so "3 - Radar" is
					// stored as "3".
					int pos;
					if( (pos = val.IndexOf("-")) > 0)
                        val = val.Substring(0, pos).Trim();
					break;
			}

			if (rowData.XeNew.GetAttribute("value").Trim() != val)
			{
				rowData.XeNew.SetAttribute("value", val); 
				rowData.XeNew.SetAttribute("state", "2");
                rowData.XeNew.SetAttribute("source", "user");
				
				rowData.Changed = true;

				// A changed parameter may no longer match the order texts; if order texts are
				// present and not already replaced, the user is asked whether to drop them.
				if ((string)gridTxt[1, 0] != "" && (string)gridTxt[1, 0] != "Not available")
				{
                    string m0 = arg.Dictionary.Text("userA_sId_350");
                    if ((navigator as HwExNavigator).IsDeviceLabelVisible())
                        m0 = arg.Dictionary.Text("userB_sId_140428_102713");

                    if (arg.Context.SpecificFunctionContext.FdtQuestionBox(m0, MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						FdtXmlElement xeDevice = domNew.SelectSingleElement("x:ServiceDTM/x:Devices/x:Device");
						foreach (FdtXmlElement xChild in xeDevice.SelectElements("x:Parameter"))
						{
							string id = xChild.GetAttribute("id");
							// Ids start with Bestelltexte, so the .E116. part is found at a
							// position above 0.
							if (id.IndexOf(".E116.") > 0)
								xChild.SetAttribute("value", "");
						}

                        // After all order text values are emptied, the first segment is set to
                        // "Not available", which the check above recognizes on later edits.
                        string id2 = "Bestelltexte.E116.I(0;0;0)";
                        FdtXmlElement xeNew = domNew.SelectSingleElement(string.Format("x:ServiceDTM/x:Devices/x:Device/x:Parameter[@id=\"{0}\"]", id2));
                        xeNew.SetAttribute("value", "Not available");

						for (int row = 1; row < gridTxt.Rows.Count; row++) 
						{
							gridTxt[row, 0] = "";
							gridTxt[row, 1] = "";
						}
						gridTxt[1, 0] = "Not available";
					}
				}
			}
		}

		/// <summary>
		/// Draws the change marker image in the new-value cell of rows whose rowInfo is Changed;
		/// the header row and rows without a rowCombo entry are skipped.
		/// </summary>
		private void gridPar_OwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
		{
			if( e.Row == 0 )
				return;

			if( e.Col == colValueNew ) 
			{
				if (e.Row >= rowCombo.Count)
					return;
				rowInfo r = rowCombo[e.Row] as rowInfo;
				if (r.Changed)
					e.Image = pictureBox1.Image;
				else 
					e.Image = null;
			}
		}

		/// <summary>
		/// Links a grid row or an input control to its XML parameter element and holds that row's
		/// edit state.
		/// </summary>
		class rowInfo
		{
			public FdtXmlElement XeNew;
			public bool Enabled;
			public string ComboList;
			public bool Changed;

            /// <summary>
            /// Enabled is true unless a readOnly attribute exists with a value other than "0".
            /// Changed starts true for parameters that already carry state "2", so earlier edits
            /// keep their marker.
            /// </summary>
            public rowInfo(FdtXmlElement xePar, string txtId)
			{
				this.XeNew = null;
				this.Enabled = true;
				this.ComboList = "";
				this.Changed = false;
                XeNew = xePar;
                ComboList = getComboListText(xePar, txtId);
                if (xePar.Element.Attributes.GetNamedItem("readOnly") != null)
                    Enabled = (xePar.GetAttribute("readOnly") == "0");
                if (xePar.Element.Attributes.GetNamedItem("state") != null)
                    Changed = (xePar.GetAttribute("state") == "2");
            }
		}
		#endregion Edit

        #region FdtEvents

        /// <summary>
        /// Writes the control's value into its parameter with the same state "2" and source "user"
        /// marking that a grid edit uses. This handler stores the trimmed text.
        /// </summary>
        private void sgName_ValueChanged(object sender, EventArgs e)
        {
            rowInfo rowData = sgName.Tag as rowInfo;
            FdtXmlElement xe = rowData.XeNew;
            if (xe != null)
            {
                string val = sgName.CurrentValue.Trim();
                xe.SetAttribute("value", val);
                sgName.State = State.ValidModified;
                rowData.Changed = true;

                rowData.XeNew.SetAttribute("state", "2");
                rowData.XeNew.SetAttribute("source", "user");
            }
        }

        private void sgSnr_ValueChanged(object sender, EventArgs e)
        {
            rowInfo rowData = sgSnr.Tag as rowInfo;
            if (rowData == null)
                return;
            FdtXmlElement xe = rowData.XeNew;
            if (xe != null)
            {
                // The serial number is stored as the text of the parsed integer.
                int val = DtmMethodsBase.IntParse(sgSnr.CurrentValue);
                xe.SetAttribute("value", val.ToString());
                sgSnr.State = State.ValidModified;
                rowData.Changed = true;

                rowData.XeNew.SetAttribute("state", "2");
                rowData.XeNew.SetAttribute("source", "user");
            }
        }

        private void sgType_ValueChanged(object sender, EventArgs e)
        {
            rowInfo rowData = sgType.Tag as rowInfo;
            FdtXmlElement xe = rowData.XeNew;
            if (xe != null)
            {
                // The key of the selected entry is the list item's listData, so it is stored
                // directly as the value.
                int val = sgType.CurrentValueId;
                xe.SetAttribute("value", val.ToString());
                sgType.State = State.ValidModified;
                rowData.Changed = true;

                rowData.XeNew.SetAttribute("state", "2");
                rowData.XeNew.SetAttribute("source", "user");
            }
        }


        #endregion FdtEvents

		#region ImportExport

		/// <summary>
		/// A right click on the parameter grid opens the import/export menu.
		/// </summary>
		private void gridPar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Right)
				contextMenu1.Show(this, new Point(e.X, e.Y));
		}

		private void menuImport_Click(object sender, System.EventArgs e)
		{
			// Both file actions need the context to allow private dialogs; otherwise only a
			// message is shown.
			if(!arg.Context.PrivateDialogEnabled)
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return;
			}

			FdtXmlDocument loadedDoc = new FdtXmlDocument();

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "ZALVAREN Service|*.xml";
			dlg.FileName = "*.xml";

			DialogResult res = dlg.ShowDialog();
			if (res == DialogResult.Cancel) 
				return;
	
			if (dlg.FileName != "") 
			{
				try
				{
					// Any load error, e.g. malformed XML, is reported with the file name and ends
					// the import.
					loadedDoc.Load (dlg.FileName);
				}
				catch
				{
					arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("111", dlg.FileName));
					return;
				}
				
				// Only a document with a ServiceDTM root element is passed on to importFile.
				if (loadedDoc.Document.DocumentElement == null)
					arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("111", dlg.FileName));
				else if( loadedDoc.Document.DocumentElement.Name != "ServiceDTM" )
					arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("5302"));
				else 
					importFile(loadedDoc);
			}

		}

		private void menuExport_Click(object sender, System.EventArgs e)
		{
			if(!arg.Context.PrivateDialogEnabled)
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return;
			}

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "ZALVAREN Service|*.xml";
			
			DialogResult res = dlg.ShowDialog();
			if (res == DialogResult.Cancel) 
				return;
	
			if (dlg.FileName != "") 
			{
				try
				{
					// Saves domNew, so the file holds the current edits; save errors are reported
					// with the file name.
					domNew.Document.Save (dlg.FileName);
				}
				catch
				{
					arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("118", dlg.FileName));
				}
			}
		}
		#endregion ImportExport
	}
}
