/*
 * A wizard page lets the user pick a saved device-data file, loads it as InstanceVariables,
 * compares it with the current data and shows the result per parameter in a list view, with a
 * status icon and message. Files that do not read as InstanceVariables are converted through
 * ImportInstanceDataV1 into a freshly loaded variable set. The loaded data, the file name and new
 * import options are stored on the ImportAssiNavigator, which also supplies the import mode.
 * buttonOpen_Click must run a successful comparison before ValidatePage passes, because
 * ValidatePage only goes on while the isOk field is true. For the two selective modes,
 * ValidatePage then builds the list of variable names and performs the import.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using System.ComponentModel;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Summary description for ImportControlFileSelection.
	/// </summary>
	public class ImportControlFileSelection : AssistentPageBase
	{
		#region members
		/// <summary>
		/// Set from CheckImportData after a file is compared and forced to false by the later
		/// platform checks in buttonOpen_Click; ValidatePage stops with an info box while it is
		/// false.
		/// </summary>
		private bool isOk = false;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnImport;
		private System.Windows.Forms.ColumnHeader columnCurrent;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.ColumnHeader columnPar;
		private System.Windows.Forms.PictureBox pictureBoxState;
		private System.Windows.Forms.PictureBox pictureArea;
		private System.Windows.Forms.Label labelPicHdr;
		private System.Windows.Forms.Label labelPicInfo1;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNotePic;
		private System.Windows.Forms.Label labelPicInfo2;
		private System.ComponentModel.IContainer components;
		#endregion

		#region constructor
		public ImportControlFileSelection()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
			// A new page therefore fails ValidatePage until a file has been loaded and compared.
			this.isOk = false;
			
		}
		#endregion

		#region dispose
		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container, which owns imageList1, is released only on an explicit
			// Dispose, not from the finalizer path.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
         base.Dispose(disposing);
		}
		#endregion

		#region component designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImportControlFileSelection));
            this.buttonOpen = new System.Windows.Forms.Button();
            this.openFile = new System.Windows.Forms.OpenFileDialog();
            this.lv = new System.Windows.Forms.ListView();
            this.columnPar = new System.Windows.Forms.ColumnHeader();
            this.columnImport = new System.Windows.Forms.ColumnHeader();
            this.columnCurrent = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labelFile = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureBoxState = new System.Windows.Forms.PictureBox();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.labelPicHdr = new System.Windows.Forms.Label();
            this.labelPicInfo1 = new System.Windows.Forms.Label();
            this.sgNotePic = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.labelPicInfo2 = new System.Windows.Forms.Label();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.labelPicInfo2);
            this.panelPicture.Controls.Add(this.sgNotePic);
            this.panelPicture.Controls.Add(this.labelPicInfo1);
            this.panelPicture.Controls.Add(this.labelPicHdr);
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(592, 152);
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            this.panelPicture.Controls.SetChildIndex(this.labelPicHdr, 0);
            this.panelPicture.Controls.SetChildIndex(this.labelPicInfo1, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNotePic, 0);
            this.panelPicture.Controls.SetChildIndex(this.labelPicInfo2, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.labelInfo);
            this.panelEdit.Controls.Add(this.labelFile);
            this.panelEdit.Controls.Add(this.lv);
            this.panelEdit.Controls.Add(this.buttonOpen);
            this.panelEdit.Controls.Add(this.pictureBoxState);
            this.panelEdit.Location = new System.Drawing.Point(0, 184);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 259);
            this.panelEdit.Resize += new System.EventHandler(this.panelEdit_Resize);
            this.panelEdit.Paint += new System.Windows.Forms.PaintEventHandler(this.panelEdit_Paint);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // buttonOpen
            // 
            this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOpen.Location = new System.Drawing.Point(480, 12);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(102, 24);
            this.buttonOpen.TabIndex = 0;
            this.buttonOpen.Text = "Auswahl";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // lv
            // 
            this.lv.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lv.BackColor = System.Drawing.SystemColors.Control;
            this.lv.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                 this.columnPar,
                                                                                 this.columnImport,
                                                                                 this.columnCurrent});
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv.Location = new System.Drawing.Point(12, 46);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(570, 164);
            this.lv.SmallImageList = this.imageList1;
            this.lv.StateImageList = this.imageList1;
            this.lv.TabIndex = 2;
            this.lv.View = System.Windows.Forms.View.Details;
            // 
            // columnPar
            // 
            this.columnPar.Text = "Parameter";
            this.columnPar.Width = 140;
            // 
            // columnImport
            // 
            this.columnImport.Text = "Import Datei";
            this.columnImport.Width = 140;
            // 
            // columnCurrent
            // 
            this.columnCurrent.Text = "Aktuelle Daten";
            this.columnCurrent.Width = 140;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelFile
            // 
            this.labelFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFile.BackColor = System.Drawing.SystemColors.Control;
            this.labelFile.ImageList = this.imageList1;
            this.labelFile.Location = new System.Drawing.Point(31, 12);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(443, 24);
            this.labelFile.TabIndex = 3;
            this.labelFile.Text = "---";
            this.labelFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(48, 216);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(528, 42);
            this.labelInfo.TabIndex = 4;
            // 
            // pictureBoxState
            // 
            this.pictureBoxState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxState.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxState.Image")));
            this.pictureBoxState.Location = new System.Drawing.Point(24, 216);
            this.pictureBoxState.Name = "pictureBoxState";
            this.pictureBoxState.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxState.TabIndex = 8;
            this.pictureBoxState.TabStop = false;
            this.pictureBoxState.Visible = false;
            // 
            // pictureArea
            // 
            this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureArea.Location = new System.Drawing.Point(0, 0);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(592, 152);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 4;
            this.pictureArea.TabStop = false;
            // 
            // labelPicHdr
            // 
            this.labelPicHdr.Location = new System.Drawing.Point(12, 17);
            this.labelPicHdr.Name = "labelPicHdr";
            this.labelPicHdr.Size = new System.Drawing.Size(532, 17);
            this.labelPicHdr.TabIndex = 5;
            this.labelPicHdr.Text = "Daten des Geräts wiederherstellen";
            // 
            // labelPicInfo1
            // 
            this.labelPicInfo1.Location = new System.Drawing.Point(31, 42);
            this.labelPicInfo1.Name = "labelPicInfo1";
            this.labelPicInfo1.Size = new System.Drawing.Size(554, 55);
            this.labelPicInfo1.TabIndex = 6;
            this.labelPicInfo1.Text = "label2";
            // 
            // sgNotePic
            // 
            this.sgNotePic.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNotePic.HelpLink = null;
            this.sgNotePic.Indent = 0;
            this.sgNotePic.Label = null;
            this.sgNotePic.Location = new System.Drawing.Point(31, 104);
            this.sgNotePic.MeasValueStatus = 0;
            this.sgNotePic.MeasValueStatusSymbolInfo = "";
            this.sgNotePic.Name = "sgNotePic";
            this.sgNotePic.Size = new System.Drawing.Size(558, 33);
            this.sgNotePic.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNotePic.TabIndex = 7;
            this.sgNotePic.ToolTip = null;
            this.sgNotePic.ToolTipStatus = null;
            // 
            // labelPicInfo2
            // 
            this.labelPicInfo2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPicInfo2.Location = new System.Drawing.Point(31, 127);
            this.labelPicInfo2.Name = "labelPicInfo2";
            this.labelPicInfo2.Size = new System.Drawing.Size(519, 23);
            this.labelPicInfo2.TabIndex = 8;
            this.labelPicInfo2.Text = "label3";
            // 
            // ImportControlFileSelection
            // 
            this.Name = "ImportControlFileSelection";
            this.Size = new System.Drawing.Size(592, 443);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region validate page
		/// <summary>
		/// Passes only after a successful comparison; in the selective import modes it also
		/// performs the import, so returning true means the data was already applied.
		/// </summary>
		public override bool ValidatePage()
		{
			// The local copy shadows the field, so the selective branch below can replace the
			// result without changing the page state.
			bool isOk = this.isOk;
			if(!isOk)
			{
				this.arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("4418"));
				return isOk;
			}

			// create import variables
			ArrayList variableNames  = new ArrayList();

			// Only the two selective modes build a variable list here; AllNotProtectedData and
			// CloneToSlave leave isOk unchanged and import nothing on this page.
			switch((navigator as ImportAssiNavigator).ImportSelection)
			{

				case DtmMethodsBase.ImportMode.SelectiveImportAll:
				case DtmMethodsBase.ImportMode.SelectiveImportRelevant:
					foreach (Runtime.DeviceDescription.Parameter par in arg.ParameterList.Items)
					{
						// The else below belongs to the inner mode test, so parameters marked
						// NotImportable are skipped in both selective modes.
						if (par.ImportOption !=Parameter.ImportableStates.NotImportable)
                            if ((navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.SelectiveImportRelevant)
                            {     // Skip auslassen, wo relevanter Import und vom ASO auf not importable erwünscht 
                                // In the relevant-only mode, tag, address and message parameters
                                // are left out by name. For example, an importable "HartAddress"
                                // is imported under SelectiveImportAll but skipped here.
                                if (par.Name == "DeviceTag") continue;
                                if (par.Name == "HartAddress") continue;
                                if (par.Name == "HartLongTag") continue;
                                if (par.Name == "HartMessage") continue;
                                if (par.Name == "HartMessageBin") continue;
                                if (par.Name == "PA_PB_DeviceAddress_Data") continue;
                                if (par.Name == "PA_FB1_TagDescriptor_Text")continue;
                                if (par.Name == "PA_FB2_TagDescriptor_Text") continue;
                                if (par.Name == "PA_FB3_TagDescriptor_Text") continue;
                                variableNames.Add(par.Name);
                            }
                            else // für SelectiveImportAll alle Parameter mit Skipabfragen verwenden.
						        variableNames.Add(par.Name);
					}
					// If no parameter qualifies, nothing is imported and the page fails with an
					// info box.
					isOk = variableNames.Count > 0;
					if (isOk)
					{
						(navigator as ImportAssiNavigator).ImportOptions.ImportModeSelection = (navigator as ImportAssiNavigator).ImportSelection;
						(navigator as ImportAssiNavigator).ImportOptions.ImportVariables = variableNames;
						// The function set is chosen by the context's namespace; the chosen mode
						// and names are stored in the options before ImportData reads them.
						DtmMethodsBase func = DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
						func.ImportData((navigator as ImportAssiNavigator).ImportData, arg, (navigator as ImportAssiNavigator).ImportOptions);
					}
					else
						arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("Jonas_sId_527"));
					break;

				case DtmMethodsBase.ImportMode.AllNotProtectedData:
					break;
				case DtmMethodsBase.ImportMode.CloneToSlave:
					break;
			}

			return isOk;
		}
		#endregion

		#region open import dtm file
		/// <summary>
		/// Shows the file dialog, loads the chosen file (old format as fallback), compares it with
		/// the device data, fills the list view and sets isOk plus the status icon and message.
		/// </summary>
		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			string extension="";
			// Without private dialogs enabled, only an exclamation box is shown and nothing is
			// loaded.
			if (this.arg.Context.PrivateDialogEnabled == false)
			{
				this.arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return ;
			}

			/// Ticket #13032, #13208: export file can be an older version for the same device
			/// extentions are: dtm2, dtm3
			/// need a way to check plausibility before happens

			//Save alter Geraete haben die Dateiendung 2
			//Alle mit 2 enden ebenfalls berücksichtigen
			//Replace 2 durch nichts (evtl. weiter Straften angebracht??)
			extension = "*."+this.arg.Context.ExportFileExtension;

			//19.12.2011 Trz#239057 Korrektur Import Sicherungsdateien
			//Versions sind nicht mehr als Größer interpretierar "4.10.0" , "4.11.0", dadurch Sortierungsproblem
			StringCollection P3Extensions = new StringCollection();
			// The extension and device-type lists of each tier are parallel: the extension at
			// index i belongs to the device type at index i, so their order must match.
			StringCollection P2Extensions = new StringCollection();
			StringCollection P1Extensions = new StringCollection();
			ArrayList P3DeviceType = new ArrayList();
			ArrayList P2DeviceType = new ArrayList();
			ArrayList P1DeviceType = new ArrayList();

			//V3 erste
			P3Extensions.AddRange(VendorSpecifics.FileExtensions.ImportP3FileExtensions);
			P2Extensions.AddRange(VendorSpecifics.FileExtensions.ImportP2FileExtensions);
			P1Extensions.AddRange(VendorSpecifics.FileExtensions.ImportP1FileExtensions);
			P3DeviceType.AddRange(VendorSpecifics.FileExtensions.ImportP3FileDeviceType);
			P2DeviceType.AddRange(VendorSpecifics.FileExtensions.ImportP2FileDeviceType);
			P1DeviceType.AddRange(VendorSpecifics.FileExtensions.ImportP1FileDeviceType);

			// Die Reihenfolge muss unabhängig von der Konfigfile gleich bleiben, sonst funktioniert die Zuordnung schiefläuft

			int devtypeId = -1;
			int j = -1; //Nur zum Absuchen
			int k = -1; //Nur zum Absuchen

			try
			{
				// The tier lookup runs only when every extension list has as many entries as its
				// device-type list; otherwise the suffix rule below is used.
				if (P3Extensions.Count == P3DeviceType.Count &&
					P2Extensions.Count == P2DeviceType.Count &&
					P1Extensions.Count == P1DeviceType.Count)
				{
					devtypeId = -1;
					j = -1;
					k = -1;

					//erste Anzuzeigen P3 Variante
					if ((j = P3Extensions.IndexOf("."+this.arg.Context.ExportFileExtension)) >= 0)
					{
						// Example: if the context extension is found at P3 index 0 with device
						// type 5, every P2 extension of type 5 is appended, and every P1 extension
						// of type 5 after that.
						devtypeId = (int)P3DeviceType[j];
						k=-1;
						// IndexOf with a start index of k+1 moves forward past the last match,
						// collecting every entry with that device type until it returns -1.
						while((k=P2DeviceType.IndexOf(devtypeId,k+1))>=0)
							extension += "; *"+P2Extensions[k];
					}
						//1.zweite P2 Varianten
					else if ((j = P2Extensions.IndexOf("."+this.arg.Context.ExportFileExtension)) >= 0)
						devtypeId = (int)P2DeviceType[j];

					//2. alle P1 anfügen
					k=-1;
					// If the extension matched neither tier, devtypeId stays -1, so only P1
					// entries whose device type is -1 are added.
					while((k=P1DeviceType.IndexOf(devtypeId,k+1))>=0)
						extension += "; *"+P1Extensions[k];
				}
					//Backup: da ist alles richtig eingstellt in FdtConfiguration.xml
				else
				{
					// Suffix rule: for example, "*.dat3" becomes "*.dat3; *.dat2; *.dat" and
					// "*.dat2" becomes "*.dat2; *.dat". Replace changes every occurrence of the
					// digit in the pattern.
					if (extension.EndsWith("2"))
						extension += "; "+extension.Replace("2","");
					else if (extension.EndsWith("3"))
						extension += "; "+extension.Replace("3","2") + "; "+extension.Replace("3","");
				}
			}
			catch
			{
			}

			// Existence is not checked by the dialog itself, so openFile_FileOk can resolve a name
			// typed without an extension.
			openFile.CheckFileExists = false;
			openFile.DefaultExt = this.arg.Context.ExportFileExtension;
			openFile.FileName = extension;
			openFile.Filter = "DTM-Datafile|"+extension;

			// Removing before adding keeps one handler attached however often the button is
			// clicked.
			openFile.FileOk -= new CancelEventHandler(openFile_FileOk);
			openFile.FileOk += new CancelEventHandler(openFile_FileOk);

			DialogResult result = openFile.ShowDialog();
			// Cancelling leaves the previous file, list and isOk unchanged.
			if (result == DialogResult.Cancel)
			{
				return;
			}

			string importFileName = "";
			try
			{
				importFileName = openFile.FileName;
			}
			catch
			{}

			// An empty name ends the method before any state on the navigator changes.
			if ((importFileName == null)|| (importFileName == ""))
				return;

			this.labelFile.Text = this.arg.Dictionary.Text("29953") +": " + importFileName;

            //potential invalid xml file, if old DTM v1 format

            // TrzE251274 DeserializeNullExceptions verhindern
            (navigator as ImportAssiNavigator).ImportFileName = importFileName;
            // A null result is treated as a file in the older format and handled below.
            InstanceVariables instVariables = GenericSerialization.ReadObjectFromXml(openFile.FileName, typeof(InstanceVariables)) as InstanceVariables;

			if(instVariables == null)
			{
				try
				{
					System.Diagnostics.Trace.WriteLine("Import old DTM-Datafile");
					
					// The old-format reader supplies the device type; the new variable set is then
					// built from parameter definitions and filled from the old file.
					ImportInstanceDataV1 _old_dtv = new ImportInstanceDataV1();
					_old_dtv.OpenImportFileV1(openFile.FileName);

					// read new DTM
					instVariables = new InstanceVariables(true);
					
					// try to find the file type corresponding to the old DTM file
					DtmContext _new_context = DtmContext.DeSerialize(this.arg.Context.Serialize());
					// The context is copied by a serialize/deserialize round trip, so these
					// overrides do not change the page's own context.
					_new_context.DeviceTypeId = _old_dtv.DeviceTypeId;
					_new_context.FunctionNameSpace = "plics";
               _new_context.Plattform = "P2";
					_new_context.FunctionCall = DtmMethodsBase.GetFunctionsByNamespace(_new_context.FunctionNameSpace);
					Parameters _new_prs = Runtime.VariableHandling.LoadParameterData(_new_context.DeviceTypeId, _new_context);
					Runtime.VariableHandling.LoadDevData(_new_prs, true, _new_context, ref instVariables, this.arg.Dictionary);
									  
					// move data from old DTM in new DTM
					_old_dtv.ImportXmlV1(ref instVariables, _new_context);
				}
				catch
				{
					// Any failure during conversion ends the method with an exclamation box, and
					// isOk keeps its previous value.
					this.arg.Context.SpecificFunctionContext.FdtExclamationBox( this.arg.Dictionary.Text("3337") );
					return;
				}
			}

			// A file without a SubDeviceType value is rejected; its ValueStr is also read further
			// down to find the file's platform.
			if (instVariables.GetVariable("SubDeviceType") == null || instVariables.GetVariable("SubDeviceType").ValueStr == null)
			{
				this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("3337"));
				return;
			}

			(navigator as ImportAssiNavigator).ImportData = instVariables;
			(navigator as ImportAssiNavigator).ImportOptions = new Runtime.DtmLibrary.DtmMethodsBase.ImportDataOptions();

			// compare variables
			DtmMethodsBase func = DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
			DtmMethodsBase.ImportCheckItem[] listItems = new DtmMethodsBase.ImportCheckItem[0];
			// CheckImportData decides isOk and fills listItems with one entry per compared
			// variable.
			this.isOk = func.CheckImportData(this.arg, (navigator as ImportAssiNavigator).ImportSelection, instVariables, ref listItems);

			// show compare result
			this.lv.Visible=true;
			lv.Items.Clear();
			
			// The state indexes imageList1: 0 for no message, 1 for a warning and 2 for an error;
			// item icons use the same indices.
			int bigMessageState = 0;	// no message
			string bigMessage = this.arg.Dictionary.Text("jonas_sId_171");			// no message

			// copy list items to variable list view
			foreach (Runtime.DtmLibrary.DtmMethodsBase.ImportCheckItem item in listItems)
			{
				// Column order matches the headers: label, value from the file, current value.
				System.Windows.Forms.ListViewItem viewItem = new System.Windows.Forms.ListViewItem(item.Label);	// variable name
				viewItem.SubItems.Add(item.ImportValue);

				lv.Items.Add(viewItem);

				viewItem.SubItems.Add(item.CurrentValue);												// variable value
				// Only relevant items affect color and state. An incompatible item always sets the
				// error state and message; a possible incompatibility sets a warning only while no
				// message is set. So with [maybe, not] the error wins, and with [not, maybe] it
				// stays.
				if(item.IsRelevant)
				{
					// color by compatibility
					if (item.Compatibility == Runtime.DtmLibrary.DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible)
					{
						bigMessageState = 2;	// error
						viewItem.ForeColor = Color.Red;
						viewItem.ImageIndex = 2;
						bigMessage = this.arg.Dictionary.Text("jonas_sId_170");
					}

					if (item.Compatibility == Runtime.DtmLibrary.DtmMethodsBase.ImportCheckItem.CompatibilityState.MayBeCompatible)
					{
						viewItem.ImageIndex = 1;

						if (bigMessageState == 0)
						{
							bigMessageState = 1;	// warning
							bigMessage = item.Message;
						}
					}
				}
				
			}

			/// attention (27971)
			Runtime.DtmLibrary.ZalvarenSubDeviceId subId = new Runtime.DtmLibrary.ZalvarenSubDeviceId(this.arg.Context.DeviceTypeId);
			// These checks read the current device variables, not the file. The else belongs to
			// the platform test: P3 devices block on ApplicationLocked and all others on
			// ServiceFlag, in both cases only for the three measuring types and when no error has
			// been found yet.
			if (bigMessageState != 2 && (subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.puls ||
													subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.son ||
													subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.flex)) // issue 58352: for oildiff20121112
				if (this.arg.Context.Plattform == "P3")
				{
					if (this.arg.Variables.GetVariable("ApplicationLocked").ValueInt != 0)
					{
						isOk = false;
						bigMessageState = 2;
						bigMessage = this.arg.Dictionary.Text("peter_sId_317");
					}
				}
				else if (this.arg.Variables.GetVariable("ServiceFlag").ValueInt != 0)
				{
					isOk = false;
					bigMessageState = 2;
					bigMessage = this.arg.Dictionary.Text("peter_sId_318");
				}

			// Daten nach einem neuen WiederherstellModus (Geraetetagging unverändert gelassen) vom Geraet uploaden 
			// Anzeige, Auswahl nicht moeglich: Fehlermeldung 
			//    Der ausgewählte Import ist aufgrund dess Versatzes von DTM und eigentlichem Geraet nicht möglich.
			//    Zum Aktualisieren der Daten aus dem Gerät, verwenden Sie bitte den Modus "Daten aus Sicherung ohne Tag lesen". 

			if (this.arg.Context.Plattform == "P3" )
				if (instVariables.UploadState == (int)InstanceVariables.UploadStateInfo.standardUpload ||
					instVariables.UploadState == (int)InstanceVariables.UploadStateInfo.partialUpload)
					if ((navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.SelectiveImportAll ||
					    (navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.SelectiveImportRelevant)
					{
						isOk = false;
						bigMessageState = 2;
						bigMessage = this.arg.Dictionary.Text("Jonas_sId_120321_115953");
					}


			// error nachricht wird manchmal überschrieben !!!
			this.labelInfo.Text=bigMessage;
			this.pictureBoxState.Visible=true;
			// The icon is taken from imageList1 by the state number.
			this.pictureBoxState.Image=this.imageList1.Images[bigMessageState];

			// These checks on non-P3 platforms only show message boxes and leave isOk as it is.
			if (this.arg.Context.Plattform != "P3" )
			{
				if (subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.puls
					&& instVariables.GetVariable("ServiceFlag") != null
					&& instVariables.GetVariable("ServiceFlagRd") != null)
					if (instVariables.GetVariable("ServiceFlag").ValueInt != 0
						|| instVariables.GetVariable("ServiceFlagRd").ValueInt != 0)
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("4414"));

				if (subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.son
					&& instVariables.GetVariable("ServiceFlag") != null
					&& instVariables.GetVariable("ServiceFlag").ValueInt != 0)
					this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("4414"));

				// For this measuring type, the probe type is imported only when the file's
				// CalSensorTypeSel was fully loaded.
				if (subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.cap)
				{
					InstanceVariable tmpVar = instVariables.GetVariable("CalSensorTypeSel");
					if (tmpVar != null && tmpVar.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
						(navigator as ImportAssiNavigator).ImportOptions.ImportProbeType = true;
				}				
			}
			// The platform here comes from the file's SubDeviceType, while the checks above used
			// the current context.
			Runtime.DtmLibrary.ZalvarenSubDeviceId importSubId = new Runtime.DtmLibrary.ZalvarenSubDeviceId(instVariables.GetVariable("SubDeviceType").ValueStr);

			// These checks warn about files from P3 devices but do not change isOk or the status
			// message.
			if (importSubId.Plattform == "P3")
			{
				//WHG aus Issue#18721, S.a. ApplicationLocked Vergabe 
				//Falls applockte PA Geraete geprüft wurden, dann ist die Geräteauswahl nicht relevant

				// aus Trk#18721: wenn die Sicherungsdatei aus einem PA Geraet stammt, kann der Import fehlerhaft verlaufen, 
				// weil der Parameter ApplicationLocked Initialisierungsproblem unterliegt, solange es nicht aus dem Gerät gelesen wird.
				if (subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.barRel ||
					subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.puls ||
					subId.MeasType == Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.flex)//issue 58352: for oildiff20121112
					if (instVariables.GetVariable("ApplicationLocked").ValueInt != 0
						&& (navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.AllNotProtectedData)
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("4414"));

				//im Gerätedaten wiederherstellen Modus Ticket 126529: Funktion endet ohne Meldung mit Fehler !!!
				// vom Gerät gelesenen Daten in eine andere Geräteart Warnung
				//    Aus diesem Gerät gelesene Daten können nur zu einem Gerät vom Typ ..............(taging) importiert werden. Mit einem anderen Geräterahmen ist der Import nicht möglich.
				// wenn noch nicht alle OnDemand Daten geladen sind zulässig 
				//  Sind die OnDemand-Daten aus dem Gerät gelesen, muss die Funktion neu gestartet werden, bevor man das Backup vom Gerät in eine andere Geräteart, importieren kann. 


	
				if (instVariables.UploadState == (int)InstanceVariables.UploadStateInfo.standardUpload ||
					instVariables.UploadState == (int)InstanceVariables.UploadStateInfo.partialUpload)
					if ((navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.SelectiveImportAll ||
					    (navigator as ImportAssiNavigator).ImportSelection == DtmMethodsBase.ImportMode.SelectiveImportRelevant)
							this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("Jonas_sId_120321_115630"));
			}
		}
		#endregion

		#region open file dialog will check existance
        /// <summary>
        /// When the typed name does not exist, each extension of the active filter is tried on the
        /// same stem, and the first existing file is accepted.
        /// </summary>
        private void openFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (sender is OpenFileDialog)
			{
				OpenFileDialog dlg = sender as OpenFileDialog;

				// check directly valid filename
				string fileName = dlg.FileName ;
				if (fileName == "")
					e.Cancel = true;
				else if (!File.Exists(fileName))
				{
					// check if a file name without extension
					string fileWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
					string path = Path.GetDirectoryName(fileName);
					string filter = dlg.Filter;

					// split the filter into its parts
					string[] filterArray = filter.Split(new char[] { '|' });
					// FilterIndex is 1-based and the filter alternates label and pattern. Example:
					// "DTM-Datafile|*.a; *.b" with index 1 selects element 1, "*.a; *.b".
					string filterExtensions = filterArray[((dlg.FilterIndex * 2) - 1)];
					
					// any possible filter ok?
					foreach (string examineExtension in filterExtensions.Split(new char[] { ';' }))
					{
						// Path.GetExtension takes only the extension from a pattern such as "
						// *.b", giving ".b", so the space after each ';' does no harm.
						string extension = Path.GetExtension(examineExtension);
						string checkFile = Path.Combine(path, fileWithoutExtension + extension);
						if (File.Exists((checkFile)))
						{
							// Replacing FileName with the found file and returning without
							// cancelling lets the dialog close with that file.
							dlg.FileName = checkFile;
							return;
						}
					}

					// if no file found, throw message
					this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("111", fileName)+ "\n"+arg.Dictionary.Text("2402"));
					// Cancelling keeps the dialog open after the message, so the user can choose
					// again.
					e.Cancel = true;
				}
			}
		}
		#endregion

		#region resize dialog
		/// <summary>
		/// Each column gets a third of the list width, but at least 110. For example, a width of
		/// 570 gives 190 per column, and 300 gives 100, which is raised to 110.
		/// </summary>
		private void panelEdit_Resize(object sender, System.EventArgs e)
		{
			int width = this.lv.Width / 3;
			if (width < 110)
				width = 110;

			this.lv.Columns[0].Width = width;
			this.lv.Columns[1].Width = width;
			this.lv.Columns[2].Width = width;

			// The panel is fitted to the parent's client width, capped at
			// SpecialPage.FieldsMaxWidth.
			int comboBoxWidth = this.panelEdit.Parent.ClientSize.Width;
			if (comboBoxWidth > ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.SpecialPage.FieldsMaxWidth)
				comboBoxWidth = ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.SpecialPage.FieldsMaxWidth;

			// Setting Width raises Resize again; the equality test makes the second pass end
			// without another change.
			if (this.panelEdit.Width != comboBoxWidth)
				this.panelEdit.Width = comboBoxWidth;
	
		}
		#endregion

		#region private methods
		/// <summary>
		/// Draws the base class's help line from the end of the file label's text to the open
		/// button, at the bottom edge of the label.
		/// </summary>
		private void panelEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Windows.Forms.Label labelFile = this.labelFile;
			System.Windows.Forms.Button buttonOpen = this.buttonOpen;
			Graphics gfx = Graphics.FromHwnd(labelFile.Handle);

			// The text width is measured with the label's own font, so the line starts where the
			// shown path ends and moves when the label text changes.
			int xStart = labelFile.Left + (int)gfx.MeasureString(labelFile.Text, labelFile.Font).Width;
			int xEnd = buttonOpen.Left;
			int y = labelFile.Bottom;

			base.DrawHorizontalHelpLine(sender, e, xStart, xEnd, y);
		}
		#endregion
	}
}
