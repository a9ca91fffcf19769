/*
 * Lets the user pick a DTM data file, loads it as instance variables, checks it against the
 * current device and, when the wizard step is validated, imports it. The open button runs the file
 * dialog, whose FileOk handler fills in a missing extension. The click handler then reads the
 * file, falling back to an older XML layout, lists the check results and sets isOk. ValidatePage
 * refuses until both isOk and importData are set, then chooses import options by measuring type
 * and imports. StartAsynchronousAction sends the current variables as a "Download" action, and
 * CallbackMessage completes the step when the download job reports success.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

//-------------------------------------------------------------------------------------
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Zusammenfassung für DtmFilePage.
    /// </summary>
    public class DtmFilePage : AssistentPageBase
    {
        /// <summary>
        /// Holds the result of CheckImportData for the last chosen file. It is reset to false when
        /// the older-format read fails.
        /// </summary>
        private bool isOk;
        /// <summary>
        /// Created anew for each chosen file, so flags from an earlier file do not carry over. The
        /// click handler may already set ImportProbeType before ValidatePage sets the rest.
        /// </summary>
        private DtmMethodsBase.ImportDataOptions importOptions;
        /// <summary>
        /// Stays null until a file has been read, and is set back to null when reading fails, which
        /// makes ValidatePage refuse.
        /// </summary>
        private InstanceVariables importData;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.OpenFileDialog openFile;
        private System.Windows.Forms.ListView lv;
        private System.Windows.Forms.ColumnHeader columnPar;
        private System.Windows.Forms.ColumnHeader columnImport;
        private System.Windows.Forms.ColumnHeader columnCurrent;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.PictureBox pictureBoxError;
        private System.Windows.Forms.PictureBox pictureBoxOk;
        private System.ComponentModel.IContainer components;

        public DtmFilePage()
        {
            InitializeComponent(); 
            isOk = false;
            importData = null;
        }

        /// <summary>
        /// components owns imageList1, so disposing it also frees the images.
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DtmFilePage));
            this.buttonOpen = new System.Windows.Forms.Button();
            this.openFile = new System.Windows.Forms.OpenFileDialog();
            this.lv = new System.Windows.Forms.ListView();
            this.columnPar = new System.Windows.Forms.ColumnHeader();
            this.columnImport = new System.Windows.Forms.ColumnHeader();
            this.columnCurrent = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labelFile = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.pictureBoxOk = new System.Windows.Forms.PictureBox();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(600, 152);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.pictureBoxError);
            this.panelEdit.Controls.Add(this.labelInfo);
            this.panelEdit.Controls.Add(this.labelFile);
            this.panelEdit.Controls.Add(this.lv);
            this.panelEdit.Controls.Add(this.buttonOpen);
            this.panelEdit.Controls.Add(this.pictureBoxOk);
            this.panelEdit.Location = new System.Drawing.Point(0, 184);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(600, 240);
            this.panelEdit.Paint += new System.Windows.Forms.PaintEventHandler(this.panelEdit_Paint);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(600, 32);
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // buttonOpen
            // 
            this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOpen.Location = new System.Drawing.Point(468, 12);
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
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv.Location = new System.Drawing.Point(24, 56);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(576, 132);
            this.lv.TabIndex = 2;
            this.lv.View = System.Windows.Forms.View.Details;
            // 
            // columnPar
            // 
            this.columnPar.Text = "Parameter";
            this.columnPar.Width = 138;
            // 
            // columnImport
            // 
            this.columnImport.Text = "Import Datei";
            this.columnImport.Width = 222;
            // 
            // columnCurrent
            // 
            this.columnCurrent.Text = "Aktuelle Daten";
            this.columnCurrent.Width = 209;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelFile
            // 
            this.labelFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFile.Location = new System.Drawing.Point(24, 12);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(432, 24);
            this.labelFile.TabIndex = 3;
            this.labelFile.Text = "---";
            this.labelFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(56, 200);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(528, 24);
            this.labelInfo.TabIndex = 4;
            // 
            // pictureBoxError
            // 
            this.pictureBoxError.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxError.Image")));
            this.pictureBoxError.Location = new System.Drawing.Point(24, 192);
            this.pictureBoxError.Name = "pictureBoxError";
            this.pictureBoxError.Size = new System.Drawing.Size(18, 18);
            this.pictureBoxError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxError.TabIndex = 6;
            this.pictureBoxError.TabStop = false;
            this.pictureBoxError.Visible = false;
            // 
            // pictureBoxOk
            // 
            this.pictureBoxOk.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOk.Image")));
            this.pictureBoxOk.Location = new System.Drawing.Point(24, 192);
            this.pictureBoxOk.Name = "pictureBoxOk";
            this.pictureBoxOk.Size = new System.Drawing.Size(18, 24);
            this.pictureBoxOk.TabIndex = 7;
            this.pictureBoxOk.TabStop = false;
            this.pictureBoxOk.Visible = false;
            // 
            // DtmFilePage
            // 
            this.Name = "DtmFilePage";
            this.Size = new System.Drawing.Size(600, 424);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        //--------------------------------------------------------------------------------------------
        public override bool ValidatePage()
        {
            // A file counts only when its check passed and its data is still loaded. Otherwise a
            // message is shown and the wizard stays on this page.
            bool valid = isOk;
            if (importData == null) valid = false;
            if (valid == false)
            {
                arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("4418"));
                return valid;
            }

            // The measuring type of the current device, not of the file, decides which groups of
            // parameters are imported.
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            if ((id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac) || (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac))
	        {
		        importOptions.ImportTag = true;
                importOptions.ImportMstTag = true;
                importOptions.ImportHostname = true;
	        }
	        else
	        {
		        importOptions.ImportFalseEcho = true;
		        importOptions.ImportTag = true;
		        importOptions.ImportSpecialParameters = true;
		        importOptions.ImportLabParameters = false;
		        // On a P3 device, false echo and special parameters are taken only when the file's
		        // own "SubDeviceType" also names a P3 platform. For example, a P3 device with a
		        // file from another platform imports tag data only.
		        if (id.Plattform == "P3")
		        {
				    ZalvarenSubDeviceId importId = new ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
			        if (importId.Plattform != "P3")
			        {
				        importOptions.ImportSpecialParameters = false;
				        importOptions.ImportFalseEcho = false;
			        }
		        }
	        }
            //-------------------------------------------------------------------------------
            DtmMethodsBase fn = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace); 
            // The check in the click handler used preferDeviceData, but the actual import prefers
            // the file's values.
            importOptions.ImportModeSelection = DtmMethodsBase.ImportMode.preferImportFile;
            fn.ImportData(importData, arg, importOptions); 
            //-------------------------------------------------------------------------------

            return true;
        }
        //--------------------------------------------------------------------------------------------
        public override bool StartAsynchronousAction()
        {
            // The host writes "1" into erg when it accepts the download, and only then does the
            // page report the action as started.
            string erg = "";
            DownloadRequestInfo inf = new DownloadRequestInfo();
            // All current variables go into the request, including those just imported in
            // ValidatePage.
            inf.InstanceDataXml = arg.Variables.Serialize();
            onAction("Download", inf.Serialize(), ref erg);
            return (erg == "1");
        }
        //--------------------------------------------------------------------------------------------
        public override string CallbackMessage(string messageType, object messageData)
        {
            // Messages of any other kind are ignored, and "1" is returned in every case.
            if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;
                if (result.JobType == CommJob.JobTypes.downloadGui.ToString()
                    || result.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    // Only a success value of exactly 1 ends the asynchronous action. Any other
                    // value shows a message and leaves the step unfinished.
                    if (result.Success == 1)
                        onAsyncActionFinished(true);
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev1_sId_248"));
                }
            }
            return "1";
        }
        //--------------------------------------------------------------------------------------------
        private void buttonOpen_Click(object sender, System.EventArgs e)
        {
            // When the host does not allow private dialogs, a message is shown and no file dialog
            // opens.
            if (arg.Context.PrivateDialogEnabled == false)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
                return;
            }
            // Older file versions are offered as well. For an extension "dtm3" the pattern becomes
            // "*.dtm3; *.dtm2; *.dtm", and for "dtm2" it becomes "*.dtm2; *.dtm".
            string baseExt = "*." + arg.Context.ExportFileExtension;
            if (baseExt.EndsWith("2"))
                baseExt = baseExt + "; " + baseExt.Replace("2", "");
            else if (baseExt.EndsWith("3"))
                baseExt = baseExt + "; " + baseExt.Replace("3", "2") + "; "
                                            + baseExt.Replace("3", "");
            // Existence is not checked by the dialog, so openFile_FileOk can still resolve a name
            // typed without an extension.
            openFile.CheckFileExists = false;
            openFile.DefaultExt = arg.Context.ExportFileExtension;
            openFile.FileName = baseExt;
            openFile.Filter = "DTM-Datafile|" + baseExt;
            // Removing the handler before adding it keeps repeated clicks from attaching it more
            // than once.
            openFile.FileOk -= new System.ComponentModel.CancelEventHandler(openFile_FileOk);
            openFile.FileOk += new System.ComponentModel.CancelEventHandler(openFile_FileOk);
            DialogResult dr = openFile.ShowDialog();
            if (dr == DialogResult.Cancel)
                return; 
            // A null or empty name ends the handler without touching the label, importData or
            // isOk.
            string filename = "";
            try
            {
                filename = openFile.FileName;
            }
            catch { }
            if (filename == null)
                return; 
            if (filename == "")
                return;
            labelFile.Text = arg.Dictionary.Text("29953") + ": " + filename;

            //-------------------------------------------------------------------------------
            importData = GenericSerialization.ReadObjectFromXml(openFile.FileName, 
                typeof(InstanceVariables)) as InstanceVariables;
           
            // Compatibility with old import files which are still xml but use a different 
            // serialization scheme. 
            if (importData == null)         
            {
                // Older files are rebuilt in a separate context, so changes to the device type,
                // namespace and platform do not reach arg.Context.
                try
                {
                    System.Diagnostics.Trace.WriteLine("Import old DTM-Datafile");
                    ImportInstanceDataV1 import = new ImportInstanceDataV1();
                    import.OpenImportFileV1(openFile.FileName);
                    importData = new InstanceVariables(true);
                    DtmContext cntx = DtmContext.DeSerialize(arg.Context.Serialize()); 
                    cntx.DeviceTypeId = import.DeviceTypeId;
                    // Files in the old layout are always treated as "plics" namespace and "P2"
                    // platform, whatever the current device is.
                    cntx.FunctionNameSpace = "plics";
                    cntx.Plattform = "P2";
                    cntx.FunctionCall = DtmMethodsBase.GetFunctionsByNamespace(cntx.FunctionNameSpace); 
                    // Parameter data for the file's device type first fills importData, and
                    // ImportXmlV1 then reads the file's values into it.
                    DeviceDescription.Parameters param = VariableHandling.LoadParameterData(cntx.DeviceTypeId, cntx);
                    VariableHandling.LoadDevData(param, true, cntx, ref importData, arg.Dictionary);
                    import.ImportXmlV1(ref importData, cntx);
                }
                catch 
                { 
                    // Any exception in the legacy path clears the state, so ValidatePage will
                    // refuse.
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("3337"));
                    isOk = false;
                    importData = null;
                    return;
                }
            }

            //-------------------------------------------------------------------------------
            importOptions = new DtmMethodsBase.ImportDataOptions();
            DtmMethodsBase fn = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            // The array starts empty, so if the check adds nothing the list simply stays empty.
            DtmMethodsBase.ImportCheckItem[] mandatoryParameters = new DtmMethodsBase.ImportCheckItem[0];
            isOk = fn.CheckImportData(arg, DtmMethodsBase.ImportMode.preferDeviceData, importData, 
                    ref mandatoryParameters);
            //-------------------------------------------------------------------------------
            string notCompatibleItems = "";
            // The list is rebuilt for each chosen file. Columns are label, file value and, only
            // for incompatible items, a marker text.
            lv.Items.Clear();
            foreach (DtmMethodsBase.ImportCheckItem ici in mandatoryParameters)
            {
                ListViewItem lvi = new ListViewItem(ici.Label);
                lvi.SubItems.Add(ici.ImportValue);
                lv.Items.Add(lvi);
                // Items that are not relevant are listed but never flagged.
                if (ici.IsRelevant)
                {
                    if (ici.Compatibility == DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible)
                    {
                        notCompatibleItems = notCompatibleItems + "\n - " + ici.Label;
                        lvi.SubItems.Add(arg.Dictionary.Text("dev2_sId_121113_103058"));
                        lvi.ForeColor = Color.Red;
                    }
                    // Warnings each raise a message box but do not count as incompatible, so they
                    // do not block the step.
                    if (ici.Compatibility == DtmMethodsBase.ImportCheckItem.CompatibilityState.Warning)
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(ici.Message);
                }
            }
            // The error and OK icons share one spot, and exactly one of them is made visible.
            if (notCompatibleItems != "")
            {
                labelInfo.Text = arg.Dictionary.Text("dev1_sId_170");
                pictureBoxError.Visible = true;
                pictureBoxOk.Visible = false;
            }
            else
            {
                labelInfo.Text = arg.Dictionary.Text("dev1_sId_171");
                pictureBoxError.Visible = false;
                pictureBoxOk.Visible = true;
            }

            //-------------------------------------------------------------------------------
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // For puls devices both service flags must exist in the file, and a warning appears if
            // either is non-zero.
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls
                && importData.GetVariable("ServiceFlag") != null
                && importData.GetVariable("ServiceFlagRd") != null)
                if (importData.GetVariable("ServiceFlag").ValueInt != 0
                    || importData.GetVariable("ServiceFlagRd").ValueInt != 0)
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4414"));
            // For son devices only ServiceFlag is checked.
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son
                && importData.GetVariable("ServiceFlag") != null
                && importData.GetVariable("ServiceFlag").ValueInt != 0)
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4414"));
            // The probe type is imported only when its variable was fully loaded from the file.
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap)
            {
                InstanceVariable var = importData.GetVariable("CalSensorTypeSel");
                if (var != null && var.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    importOptions.ImportProbeType = true; 
            }

            //-------------------------------------------------------------------------------
            if (notCompatibleItems == "")
            {
                // Forward navigation is unblocked only when no relevant item is incompatible.
                navigator.BlockStepForward = false;
                onDataChanged();
            }
        }
        //--------------------------------------------------------------------------------------------
        private void openFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is OpenFileDialog)
            {
                OpenFileDialog o = sender as OpenFileDialog;
                string filename = o.FileName;

                // An empty name keeps the dialog open.
                if (filename == "")
                {
                    e.Cancel = true;
                    return;
                }
                // If the chosen name does not exist, each extension of the current filter is tried
                // on the same directory and base name.
                if (System.IO.File.Exists(filename) == false)
                {
                    string testname = System.IO.Path.GetFileNameWithoutExtension(filename); 
                    string testpath = System.IO.Path.GetDirectoryName(filename);
                    string[] filter = o.Filter.Split('|');
                    // For the filter "DTM-Datafile|*.dtm2; *.dtm", Split gives two parts.
                    // FilterIndex 1 maps to index 1, which is the pattern list.
                    string part = filter[o.FilterIndex * 2 - 1];
                    // Attention !!!!!!!!!!!!!
                    // FileDialog.FilterIndex is NOT ZERO BASED !!! 
                    foreach (string ext in part.Split(';'))
                    {
                        // GetExtension on " *.dtm" yields ".dtm", so the space after the semicolon
                        // does not matter.
                        string ext1 = System.IO.Path.GetExtension(ext); 
                        string test1 = System.IO.Path.Combine(testpath, testname + ext1);    
                        if (System.IO.File.Exists(test1))
                        {
                            // The first existing match replaces the dialog's file name, and the
                            // dialog closes with it.
                            o.FileName = test1;
                            return;
                        }
                    }
                    // If no extension matches, a message is shown and the dialog stays open.
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(
                        arg.Dictionary.Text("111", filename)+ "\n" + arg.Dictionary.Text("2402"));
                    e.Cancel = true;
                }
            }
        }
        //--------------------------------------------------------------------------------------------
        private void panelEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // A help line is drawn at the bottom of labelFile, from the end of its text to the
            // left edge of the open button.
            System.Windows.Forms.Label label1 = labelFile;
            System.Windows.Forms.Button buttonHelp = buttonOpen;
            Graphics gr = Graphics.FromHwnd(label1.Handle);
            // The text width is measured with the label's own font on the label's handle, so the
            // line starts where the file name ends.
            int dx = label1.Left + (int)(gr.MeasureString(label1.Text, label1.Font).Width);
            int dx1 = buttonHelp.Left;
            int yline = label1.Bottom;
            DrawHorizontalHelpLine(sender, e, dx, dx1, yline);
        }
    }
}
